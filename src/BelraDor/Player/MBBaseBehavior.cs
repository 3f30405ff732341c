/*
 * Static helpers that turn an MBBasePlayer into the base class type. SetAttributes fills in the
 * default combat, holding, combo and respawn values and hooks DoSpecial up as the special-move
 * handler. It then applies physics, collision and animation setup, in that order, ending in the
 * idle state.
 */
using System;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using MBAnimation;
using Packages;
using Microsoft.Xna.Framework.Graphics;

namespace BelraDor.Player
{
    public class MBBaseBehavior
    {
        /// <summary>
        /// The special move only drops a held object and disables further specials. When nothing is
        /// held, the call does nothing.
        /// </summary>
        public static void DoSpecial(MBBasePlayer curPlayer, T2DSceneObject otherObject)
        {
            if (curPlayer.HoldingObject)
            {
                curPlayer.DropObject();
                curPlayer.CanDoSpecial = false;
            }            
        }

        /**
         * Sets default values for the player once the instance has been created.
         */
        public static void SetAttributes(MBBasePlayer curPlayer)
        {
            curPlayer.PlayerType = (int)ClassType._BASE;
            
            //Instance Attribute(s)
            curPlayer.Actor.Size = new Vector2(50, 25);
            curPlayer.IsAttacking = false;
            curPlayer.CanAttack = false;
            curPlayer.GotAttacked = false;
            curPlayer.AttackRange = 15;   
            curPlayer.AllowJumpDown = true;
            
            curPlayer.ComboTime = 24;
            curPlayer.HoldingObject = false;
            curPlayer.HoldingPlayer = false;
            curPlayer.CanDoSpecial = false;
            curPlayer.ScaleRunAnimBySpeed = true;
            curPlayer.AttackNumber = 0;
            curPlayer.ComboCount = 0;
            curPlayer.MaxCombo = 4;
            curPlayer.HeavyObjectPenalty = 1.4f;
            curPlayer.AllowRespawn = true;
            curPlayer.Strength = 2;
            curPlayer.HitAnimationList.Add("hit0");
            curPlayer.HitAnimationList.Add("hit1");
            curPlayer.HitAnimationList.Add("hit2");
            curPlayer.HitAnimationList.Add("hit3");

            // The player later calls this delegate, so the drop behaviour above is bound per
            // player here.
            curPlayer.SpecialMoveHandler = new MBBasePlayer.SpecialMoveFunction(DoSpecial);

            // Animation assignment comes before FSM.SetState because the state is set on
            // curPlayer.AnimationManager, which AssignAnimation supplies.
            curPlayer.ResetCollisionObjects();
            setPlayerPhysics(curPlayer);
            AnimationMgr.AssignAnimation(curPlayer);
            FSM.Instance.SetState(curPlayer.AnimationManager, "idle");
        }

        /// <summary>
        /// Fixed movement constants for this class type. For example, JumpForce 140 stays under the
        /// 200 cap in MaxVelocity.
        /// </summary>
        protected static void setPlayerPhysics(MBBasePlayer curPlayer)
        {
            //Physics modifiers
            curPlayer.Gravity = 3.7f;
            curPlayer.MaxMoveSpeed = 65.0f;
            curPlayer.GroundAccel = 3.0f;
            curPlayer.GroundDecel = 5.0f;
            curPlayer.AirAccel = 2.0f;
            curPlayer.AirDecel = 0.5f;
            curPlayer.ClimbUpSpeed = 25.0f;
            curPlayer.ClimbDownSpeed = 45.0f;
            curPlayer.JumpForce = 140.0f;
            curPlayer.MaxVelocity = new Vector2(200, 200);
        }

        /// <summary>
        /// Installs the player's own CollisionPoly as the collision image of its scene object.
        /// SetAttributes does not call this.
        /// </summary>
        protected static void setCollisionBox(MBBasePlayer curPlayer)
        {
            curPlayer.SceneObject.Collision.InstallImage(curPlayer.CollisionPoly);
        }
    }
}
