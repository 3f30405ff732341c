/*
 * Keeps every enemy this controller owns walking: the constructor registers it for ticks, and each
 * tick moves grounded enemies the way they face. Derived controllers can also use the shared
 * explosion-range test.
 */
using System;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

using Microsoft.Xna.Framework;

namespace BelraDor.Enemy
{
    public class MBBaseEnemyController : ActorAIController, ITickObject
    {
        protected Int32 _cur_time;
        protected Int32 _prev_time;

        public MBBaseEnemyController()
        {
            ProcessList.Instance.AddTickCallback(this, this);
            _cur_time = 0;
        }
        
        #region ITickObject Members
        public void ProcessTick(Move move, float elapsed)
        {
            // The foreach cast needs every mover to be an MBBaseEnemy, and any other type throws
            // InvalidCastException.
            foreach (MBBaseEnemy enemy in Movers)
            {
                if (enemy.OnGround)
                {
                    if (enemy.GoRight)
                    {
                        enemy.MoveRight();
                    }
                    else
                    {
                        enemy.MoveLeft();
                    }
                }
            }
        }
        #endregion

        protected bool CheckLoopExplosion(float distObjectToStart, float distObjectToEnd, float explodeRange, ref float verticalForce) {
            float CombinedDist = distObjectToStart + distObjectToEnd;
            if (CombinedDist < explodeRange)
            {
                // Closer objects get a larger force: range 100 and combined distance 49 give 100 /
                // 50 = 2. The +1 keeps the divisor at least 1 when both distances are 0.
                verticalForce = explodeRange/(CombinedDist + 1);
                return true;
            }
            return false;

        }
    }
}
