/*
 * Configures a player as the heavy class. SetAttributes resets the combat and holding flags and
 * sets the ranges, combo limits and strength. It installs a special move that kicks and clears the
 * collision objects. It then applies the heavy physics values, assigns animations and finally puts
 * the animation state machine into idle, so attributes and physics are in place before animations
 * are chosen.
 */
using Microsoft.Xna.Framework;

using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Util;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Materials;

using Packages;
using BelraDor.GUI;

namespace BelraDor.Player
{
    public class MBHeavyBehavior
    {
        /// <summary>
        /// Special move handler: the other object is ignored and the player always kicks.
        /// </summary>
        public static void DoSpecial(MBBasePlayer curPlayer, T2DSceneObject otherObject)
        {
            curPlayer.KickPlayer();
        }

        public static void SetAttributes(MBBasePlayer curPlayer)
        {
            curPlayer.PlayerType = (int)ClassType._HEAVY;
            curPlayer.IsAttacking = false;
            curPlayer.AllowGlide = false;
            curPlayer.CanAttack = false;
            curPlayer.GotAttacked = false;
            curPlayer.AttackRange = 17;
            curPlayer.GrabRange = 13;
            curPlayer.AllowJumpDown = true;
            curPlayer.ComboTime = 24;
            curPlayer.HoldingObject = false;
            curPlayer.HoldingPlayer = false;
            curPlayer.CanDoSpecial = false;
            curPlayer.ScaleRunAnimBySpeed = true;
            

            curPlayer.AttackNumber = 0;
            curPlayer.ComboCount = 0;
            curPlayer.MaxCombo = 4;
            curPlayer.HeavyObjectPenalty = 1.0f;
            curPlayer.AllowRespawn = true;

            curPlayer.Strength = 4.0f;

            curPlayer.SpecialMoveHandler = new MBBasePlayer.SpecialMoveFunction(DoSpecial);

            curPlayer.ResetCollisionObjects();

            setPlayerPhysics(curPlayer);
            AnimationMgr.AssignAnimation(curPlayer);

            // Entered last, after the animations have been assigned.
            FSM.Instance.SetState(curPlayer.AnimationManager, "idle");
        }

        protected static void setPlayerPhysics(MBBasePlayer curPlayer)
        {
            curPlayer.Gravity = 3.50f;
            curPlayer.MaxMoveSpeed = 52.0f;
            curPlayer.GroundAccel = 3.0f;
            curPlayer.GroundDecel = 5.0f;
            curPlayer.AirAccel = 2.0f;
            curPlayer.AirDecel = 0.50f;

            curPlayer.ClimbUpSpeed = 25.0f;
            curPlayer.ClimbDownSpeed = 45.0f;

            curPlayer.JumpForce = 90.0f;
            // Caps velocity at 200 on each axis.
            curPlayer.MaxVelocity = new Vector2(200.0f, 200.0f);
        }

        protected static void setCollisionBox(MBBasePlayer curPlayer)
        {
            // Needs at least one collision image, and the first must be a T2DPolyImage; otherwise
            // the as-cast gives null and reading CollisionPoly throws. That first image is then
            // removed.
            ReadOnlyArray<T2DCollisionImage> worldImages = curPlayer.SceneObject.Collision.Images;
            Vector2[] tempPoints;

            tempPoints = (worldImages[0] as T2DPolyImage).CollisionPoly;
            curPlayer.SceneObject.Collision.RemoveImage(curPlayer.SceneObject.Collision.Images[0]);
        }

    }
}
