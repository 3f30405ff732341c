/*
 * Defines a projectile that cannot explode until its release timer fires after it is dropped.
 * ResolveDrop starts that timer. When it elapses, players are added to the collision set and
 * exploding is armed, and from then on landing triggers a size 30 explosion. Explode plays a sound
 * chosen by size and passes the push force and radius to each player's explosion check.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using BelraDor.Platforms;
using BelraDor.Player;

namespace PickupObjects
{
    [TorqueXmlSchemaType]
    class ExplodingProjectile : ProjectileObject
    {
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            // Only platform contacts use the actor collision response; players and enemies collide
            // but get no resolve delegate here.
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType))
            {
                resolve = ResolveActorCollision; return;
            }

            resolve = null;
        }

        public override void ResolveDrop(ActorComponent HolderObject)
        {
            base.ResolveDrop(HolderObject);

            _startReleaseTimer();
        }

        public override void ObjectCollected(T2DSceneObject i_Collector)
        {
            base.ObjectCollected(i_Collector);
        }

        public override void LandedOnGround()
        {
            if (_isHeld ) return;
            base.LandedOnGround();

            // _canExplode stays false from _setupAttributes until ReleaseTimer_Elapsed, so landing
            // before the timer fires only runs the base landing.
            if (_canExplode)
            {
                Explode(30);
            }

        }

        public override void Explode(uint explodeSize)
        {
            base.Explode(explodeSize);

            if (explodeSize <= 40)
            {
                Packages.SoundFXMgr.PlaySound("groundExplosion 1");
            }
            else
            {
                Packages.SoundFXMgr.PlaySound("Castle_Explosion 4");
            }

            List<TorqueObject> c_PlayerList = BelraDor.Game.Instance.Players;
            foreach (MBBaseController player in c_PlayerList)
            {
                player.CheckExplosion(_actor, _pushForce, (float)_explodeRadius);
            }

        }

        protected override void ReleaseTimer_Elapsed()
        {
            base.ReleaseTimer_Elapsed();
            _actor.Collision.CollidesWith += PlatformerData.PlayerObjectType;
            // _canExplodeOnPlayer is set together with _canExplode, so both are armed at the same
            // moment; neither is reset within this class.
            _canExplode = true;
            _canExplodeOnPlayer = true;
           
        }

        private void _setupAttributes()
        {
            _jumpDown = false;
            // Multiplies air acceleration by five and divides ground deceleration by three, so 2
            // becomes 10 and 3 becomes 1.
            _airAccel *= 5;
            _groundDecel /= 3.0f;
            _canRoll = false;
            _allowRespawn = true;
            _explodeRadius = 40;
            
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

            // Uses the same object type as ExplodeTossObject, so code that tests
            // ExplodeTossObjectType matches both.
            owner.SetObjectType(PlatformerData.ExplodeTossObjectType, true);
            SceneObject.CollisionsEnabled = true;
            SceneObject.Physics.ProcessCollisionsAtRest = true;
            SceneObject.Collision.CollidesWith += PlatformerData.PlayerObjectType;
            SceneObject.Collision.CollidesWith += PlatformerData.EnemyObjectType;
            _setupAttributes();

            return true;
        }
    }
}
