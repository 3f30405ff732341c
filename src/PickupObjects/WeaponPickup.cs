/*
 * Toss object used as a weapon pickup. It hides once collected and reappears on drop, ignores
 * landing while held, and on dismount is warped 10 up in Y. Registration tags it as a toss object
 * and enables collisions, including at rest, with floor and floating platforms. It then sets the
 * weapon attributes.
 */
namespace PickupObjects
{
    using GarageGames.Torque.Core;
    using GarageGames.Torque.PlatformerFramework;
    using GarageGames.Torque.Util;
    using Microsoft.Xna.Framework;

    [TorqueXmlSchemaType]
    class WeaponPickup : TossObject
    {
        protected int _weaponType;

        public override void ResolveDrop(ActorComponent HolderObject)
        {
            // Made visible before the base drop handling runs.
            _actor.Visible = true;
            base.ResolveDrop(HolderObject);
        }

        public override void ObjectCollected(GarageGames.Torque.T2D.T2DSceneObject i_Collector)
        {
            base.ObjectCollected(i_Collector);
            
            _actor.Visible = false;
        }

        public override void LandedOnGround()
        {
            // Landing events while held are ignored, so the base landing behaviour never runs on a
            // carried weapon.
            if (_isHeld)
            {
                return;
            }
            base.LandedOnGround();
        }


        public int WeaponType
        {
            get { return _weaponType;}
            set { _weaponType = value; }
        }

        private void _setupAttributes()
        {
            _isWeapon = true;
            _jumpDown = false;
            _canRoll = false;
        }

        protected override void _dismountObject()
        {
            base.SceneObject.Dismount();
            // Lifted 10 units up on dismount so it clears the holder; position is
            // warped, not moved.
            base.SceneObject.WarpToPosition(new Vector2(base.SceneObject.Position.X, base.SceneObject.Position.Y - 10), 0f);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);
            owner.SetObjectType(PlatformerData.TossObjectType, true);
            base.SceneObject.CollisionsEnabled = true;
            base.SceneObject.Physics.ProcessCollisionsAtRest = true;
            base.SceneObject.Collision.CollidesWith += PlatformerData.FloatingPlatformObjectType;
            base.SceneObject.Collision.CollidesWith += PlatformerData.FloorPlatformObjectType;
            // Called after base registration, so these attribute values override anything set
            // earlier during registration.
            _setupAttributes();
            return true;
        }
    }
}
