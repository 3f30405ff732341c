/*
 * Makes a held pickup fly when it is released. ResolveDrop reads the holder's horizontal and
 * vertical thresholds and turns them into a launch velocity, gravity and inherited velocity, then
 * marks the object as off the ground. Registration flags the owner as a tossed object, multiplies
 * air acceleration by five and divides ground deceleration by three.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Core.Xml;


using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using BelraDor.Player;



namespace PickupObjects
{
    [TorqueXmlSchemaType]
    class ProjectileObject : PickupObject
    {
        #region public overrides
        /// <summary>
        /// Adds the projectile moevement when dropped
        /// </summary>
        /// <param name="HolderObject"></param>
        public override void ResolveDrop(ActorComponent HolderObject)
        {
            base.ResolveDrop(HolderObject);

            float horzThreshold = 0; float vertThreshold = 0;
            // A holder without an MBBasePlayer leaves both thresholds at zero, which gives a plain
            // drop.
            MBBasePlayer actorController = HolderObject.Actor.Components.FindComponent<MBBasePlayer>();
            if (actorController != null)
            {
                horzThreshold = actorController.HorizontalThreshold;
                vertThreshold = actorController.VerticalThreshold;
            }

            // A holder that is not moving horizontally releases the object with no horizontal
            // push, even if its threshold is nonzero.
            if (HolderObject.MoveSpeed.X == 0)
                horzThreshold = 0;

            _moveSpeed = Vector2.Zero;

            // We should probably have a velocity in the direction we're dropping, and a gravity    
            // multiplier in the opposite direction.  But... for weeks of prototyping, that hasn't    
            // been necessary.
            _actor.Physics.VelocityX = 100.0f * horzThreshold;

            // With no vertical threshold the object gets a small vertical velocity of -20 and
            // gravity 1. Otherwise both scale up: a threshold of 1 gives -200 and gravity 2.5.
            if (vertThreshold == 0)
            {
                _actor.Physics.VelocityY = -20;
                _gravity = 1f;
            }
            else
            {
                _actor.Physics.VelocityY = -200 * vertThreshold;
                _gravity = 2.5f;
            }

            // Completely bizarre, unrealistic, a little arbitrary, but fun.    
            _inheritedVelocity = Vector2.Zero;
            // Thresholds of 0.5 horizontal and 1 vertical yield an inherited velocity of (1500,
            // 3000), alongside a VelocityX of 50.
            _inheritedVelocity.X += 3000 * horzThreshold;
            _inheritedVelocity.Y += 3000 * vertThreshold;

            // Clearing the ground flag means the object starts its release off the ground.
            _onGround = false;
        }
        #endregion

        private void _setupAttributes()
        {
            _jumpDown = false;
            _canRoll = true;
            _airAccel *= 5.0f;
            _groundDecel /= 3.0f;
        }
        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);

            owner.SetObjectType(PlatformerData.TossObjectType, true);
            _setupAttributes();

            return true;
        }
    }
}
