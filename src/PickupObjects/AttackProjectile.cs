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
    /// <summary>
    /// Thrown weapon that cannot hit players until its release timer runs out, which stops it
    /// hitting the thrower straight after the throw.
    /// </summary>
    [TorqueXmlSchemaType]
    class AttackProjectile : ProjectileObject
    {
        /// <summary>
        /// Modification to collisions so that Cleavers resolve collisions with platforms only
        /// </summary>
        /// <param name="ourObject"></param>
        /// <param name="theirObject"></param>
        /// <param name="info"></param>
        /// <param name="resolve"></param>
        /// <param name="physicsMaterial"></param>
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject,
                    T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            // Only platform objects get a collision resolve; for every other object resolve is
            // cleared, so the physics step does not resolve against them.
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType))
            {
                resolve = new T2DResolveCollisionDelegate(ResolveActorCollision);
            }
            else
            {
                resolve = null;
            }
        }

        #region public overrides

        /// <summary>
        ///  Cleaver starts falling to the ground if it did not hit a player
        ///  Specific to the Cleaver
        /// </summary>
        public override void LandedOnGround()
        {
            // A held weapon ignores landing, so it keeps its ability to hit players while carried.
            if (_isHeld)
                return;

            base.LandedOnGround();
            // Once it has landed it can no longer hurt players until it is thrown again.
            _canHitPlayer = false;

        }

        public override void ResolveDrop(ActorComponent HolderObject)
        {
            base.ResolveDrop(HolderObject);
            // Starts the timer whose expiry calls ReleaseTimer_Elapsed to re-enable player
            // collision.
            _startReleaseTimer();
        }

        public override void ObjectCollected(T2DSceneObject i_Collector)
        {
            base.ObjectCollected(i_Collector);
        }

        #endregion public overrides


        #region Overrides for specific timers


        /// <summary>
        /// When the release timer gets elapsed, call this so we can turn back on player collision
        /// </summary>
        protected override void ReleaseTimer_Elapsed()
        {
            base.ReleaseTimer_Elapsed();

            // Adds the player type to the collision mask. Only ReleaseTimer_Elapsed adds it, so it
            // stays off until the timer fires.
            _actor.Collision.CollidesWith += PlatformerData.PlayerObjectType;
            _canHitPlayer = true;

        }        
        #endregion Overrides for specific timers


        #region attribute setup
        private void _setupAttributes()
        {
            _jumpDown = false;
            _airAccel *= 5.0f;
            _groundDecel /= 3.0f;

            _canRoll = false;
            _allowRespawn = true;
            // Captured after the base registration so these reflect the values in place at
            // registration.
            _originalGravity = _gravity;
            _originalSize = _actor.Size;
            _pushForce = 1;
            _canExplode = false;
            _hasTimer = false;
        }
        #endregion attribute setup

        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);

            //add the tossed object flag (Important! This will prevent player movement from getting stuck)
            owner.SetObjectType(PlatformerData.TossObjectType, true);

            //initialize attributes
            _setupAttributes();

            return true;
        }
    }
}
