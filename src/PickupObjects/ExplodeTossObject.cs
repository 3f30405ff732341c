/*
 * Defines a throwable bomb that rolls along floating platforms and explodes on the floor once a
 * holder has dropped it. ResolveDrop arms both behaviours, and LandedOnGround picks rolling,
 * exploding or stopping by the platform type underneath. Explode plays a sound and has every
 * player check the blast. Registration adds collisions with both platform types and then sets the
 * movement and blast values.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using BelraDor.Platforms;
using BelraDor.Player;

namespace PickupObjects
{
    [TorqueXmlSchemaType]
    class ExplodeTossObject : TossObject
    {
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            // Only platform contacts get the actor collision response; setting resolve to null
            // leaves every other contact unresolved.
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType))
            {
                resolve = ResolveActorCollision; return;
            }

            resolve = null;
        }

        public override void ResolveDrop(ActorComponent HolderObject)
        {
            base.ResolveDrop(HolderObject);

            // Both flags start false in _setupAttributes, so the bomb neither rolls nor explodes
            // on landing until a holder has dropped it.
            _canExplode = true;
            _canRoll = true;
        }

        public override void ObjectCollected(T2DSceneObject i_Collector)
        {
            base.ObjectCollected(i_Collector);
            _isRolling = false;
        }

        public override void LandedOnGround()
        {
            if (_isHeld) return;
            base.LandedOnGround();

            // The floating check comes first, so a dropped bomb on a floating platform rolls in
            // the direction it was thrown instead of exploding.
            if (_groundObjectComponent as FloatingPlatform != null && _canRoll)
            {
                if (_tossedRight) MoveRight();
                else MoveLeft();

                _isRolling = true;
                return;
            }

            if (_groundObjectComponent as FloorPlatform != null && _canExplode)
            {
                Explode(30);
                _isRolling = false;
                return;
            }

            HorizontalStop();
            _moveLeft = false;
            _moveRight = false;
            _moveSpeed = Vector2.Zero;

            _isRolling = false;
        }

        public override void Explode(uint explodeSize)
        {
            base.Explode(explodeSize);

            // Size 30 from LandedOnGround always takes this branch; the blast reach passed to
            // players is _explodeRadius, not explodeSize.
            if (explodeSize <= 40)
            {
                Packages.SoundFXMgr.PlaySound("groundExplosion 1");
            }
            else
            {
                Packages.SoundFXMgr.PlaySound("Castle_Explosion 4");
            }

            List<TorqueObject> c_PlayerList = BelraDor.Game.Instance.Players;
            
            // Each entry in the players list is cast to MBBaseController; an entry of a different
            // type throws InvalidCastException.
            foreach (MBBaseController player in c_PlayerList)
            {
                player.CheckExplosion(_actor, _pushForce, (float)_explodeRadius);
            }

        }

        private void _setupAttributes()
        {
            _jumpDown = false;
            _canRoll = false;
            _allowRespawn = true;
            _explodeRadius = 40;
            _maxMoveSpeed = 9.0f;
            _airAccel /= 2;

            // Reduces gravity to two thirds, so 30 becomes 20, and _originalGravity below stores
            // the reduced value.
            _gravity /= 1.5f;

            _maxVelocity = new Vector2(100.0f, 100.0f);

            _originalGravity = _gravity;
            _originalSize = _actor.Size;
            _pushForce = 3.0f;

            _canExplode = false;
            _hasTimer = true;

            _explodeTime = 5000;


        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);

            owner.SetObjectType(PlatformerData.ExplodeTossObjectType, true);
            SceneObject.CollisionsEnabled = true;
            SceneObject.Physics.ProcessCollisionsAtRest = true;
            SceneObject.Collision.CollidesWith += PlatformerData.FloatingPlatformObjectType;
            SceneObject.Collision.CollidesWith += PlatformerData.FloorPlatformObjectType;
            
            _setupAttributes();

            return true;
        }
    }
}
