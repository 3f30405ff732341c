/*
 * Spawns enemies on timers at random X positions across the arena, avoiding ranges registered
 * around blocks. SpawnOn starts a spawn timer and a second timer that shortens the spawn interval.
 * Each spawn clones the object named robotEnemy, places it at the arena's minimum height and
 * registers it, up to a count of 15. This class only raises the count; CurrentEnemyCounter exposes
 * it for writing. Instance returns the most recently constructed manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Packages;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using ArenaPlatform;

namespace enemy
{
    /// <summary>
    /// A closed horizontal range in which enemies may not spawn; setBounds stores the values as
    /// given without ordering them.
    /// </summary>
    public struct BaseCoord
    {
        public float min, max;

        public void setBounds(float b_min, float b_max)
        {
            min = b_min;
            max = b_max;
        }
    }

    class EnemyManager
    {
        private static int MAX_ENEMY_COUNT = 15;
        public int currentenemycount = 0;
        protected MBTimer SpawnTimer, AdvanceSpawnTimer;
        private static EnemyManager _enemyManager;
        private T2DSceneObject _enemyTemplate;
        private Random random;
        protected List<BaseCoord> boundList;

        protected List<T2DSceneObject> _objectZone; //keep track of blocks in world
        //Setup a list of only enemies
        public List<BelraDor.Enemy.MBBaseEnemy> EnemyList;

        public EnemyManager()
        {
            _enemyManager = this;
            random = new Random();
            _setupTimer();
            boundList = new List<BaseCoord>();
            EnemyList = new List<BelraDor.Enemy.MBBaseEnemy>();
        }

        public static EnemyManager Instance
        {
            get { return _enemyManager; }
        }

        public List<T2DSceneObject> ObjectZone
        {
            get { return _objectZone; }
            set { _objectZone = value; }
        }


        public int CurrentEnemyCounter
        {
            get { return currentenemycount; }
            set { currentenemycount = value; }
        }
        public void SpawnOn()
        {
            SpawnTimer.StartTimer();
            AdvanceSpawnTimer.StartTimer();
        }

        public void SpawnOff()
        {
            SpawnTimer.StopTimer();
            AdvanceSpawnTimer.StopTimer();
        }

        public void SetSpawnInterval(int interval)
        {
            SpawnTimer.TimeInterval = interval;
        }

        protected void spawnEnemy()
        {
            // At 15 the call does nothing, so spawn timer ticks are skipped until the count drops
            // below the cap.
            if (currentenemycount < MAX_ENEMY_COUNT)
            {
                currentenemycount += 1;

                // The template is looked up by name on every spawn and then cloned, so the named
                // object itself serves only as the source.
                _enemyTemplate = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("robotEnemy");

                T2DSceneObject newEnemy = _enemyTemplate.Clone() as T2DSceneObject;

                newEnemy.Position = _getEnemyPosition();

                TorqueObjectDatabase.Instance.Register(newEnemy);
            }
        }

        protected Vector2 _getEnemyPosition()
        {
            // Lerp with a random factor in [0, 1) picks X from ArenaStart up to ArenaEnd; Y is
            // always ArenaMinHeight.
            Vector2 retVector = new Vector2(MathHelper.Lerp(Arena.ArenaStart, Arena.ArenaEnd, (float)random.NextDouble()), Arena.ArenaMinHeight); //Not TOO random but it should work...

            // Only X is redrawn, until it lies outside every blocked range registered through
            // SetupBounds.
            while (!_checkBounds(retVector))
            {
                retVector.X = MathHelper.Lerp(Arena.ArenaStart, Arena.ArenaEnd, (float)random.NextDouble());

            }

            return retVector;
        }

        protected bool _checkBounds(Vector2 curPos)
        {
            //ATTN: This loop will stop the enemies from getting stuck on the blocks
            foreach (BaseCoord bounds in boundList)
            {                
                // Both ends are inclusive: with a range of 40 to 160, an X of 40 or 160 is
                // rejected.
                if ((curPos.X >= bounds.min) && (curPos.X <= bounds.max))
                {                                                                                           
                   return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Blocks the object's width plus 50 on each side of its centre: position 100 and width 20
        /// block X from 40 to 160.
        /// </summary>
        public void SetupBounds(T2DSceneObject curObject)
        {
            BaseCoord newBounds = new BaseCoord();            
            float margin = 50;
            
            
            float minBounds = (curObject.Position.X - curObject.Size.X / 2) - margin;
            float maxBounds = (curObject.Position.X + curObject.Size.X / 2) + margin;

            newBounds.setBounds(minBounds, maxBounds);

            boundList.Add(newBounds);

        }

        protected void _setupTimer()
        {
            SpawnTimer = new MBTimer();
            // Starts at one spawn every 3000 timer units, shortened every 10000 units by
            // advanceSpawnRate.
            SpawnTimer.TimeInterval = 3000;
            SpawnTimer.ElapsedHandler = new MBTimer.TimerElapsedFunction(spawnEnemy);

            AdvanceSpawnTimer = new MBTimer();
            AdvanceSpawnTimer.TimeInterval = 10000;
            AdvanceSpawnTimer.ElapsedHandler = new MBTimer.TimerElapsedFunction(advanceSpawnRate);
        }

        protected void advanceSpawnRate()
        {
            // Steps 3000 to 2500, 2000, 1500 and then 1000; at 1000 the next call stops the
            // advance timer, so 1000 stays as the final interval. A value set by SetSpawnInterval
            // follows the same rule, so 1200 drops to 700 and the next call stops.
            if (SpawnTimer.TimeInterval > 1000)
            {
                SpawnTimer.TimeInterval -= 500;
            }
            else
            {
                AdvanceSpawnTimer.StopTimer();
            }
        }

        public void NukeAllEnemies()
        {
            T2DSceneObject temp = new T2DSceneObject();            
        }
    }
}
