using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using BelraDor.Player;


namespace PickupObjects
{
    [TorqueXmlSchemaType]
    public class bombRespawn : TorqueComponent
    {
        /// <summary>
        /// Starts as a placeholder and is replaced by the owner at registration.
        /// </summary>
        private T2DSceneObject _spawnPoint;

        public bombRespawn()
        {
            _spawnPoint = new T2DSceneObject();
        }

        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        /// <summary>
        /// Handle a logical tick.
        /// </summary>
        /// <param name="dt">Time delta in seconds.</param>
        public virtual void ProcessTick(Move move, float dt)
        {

        }

        /// <summary>
        /// Handle an interpolation tick.
        /// </summary>
        /// <param name="k">Interpolation factor.</param>
        public virtual void InterpolateTick(float k)
        {

        }

        /// <summary>
        /// Copy this object.
        /// </summary>
        /// <param name="obj">Object to copy to.</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

        }

        /// <summary>
        /// Register this component and add its owner to the bomb respawn positions.
        /// </summary>
        /// <param name="owner">Owner object.</param>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }

            // Only scene objects carry a position, so other owners fail to register and are never
            // added as spawn points.
            if (!(owner is T2DSceneObject))
            {
                return false;
            }

            _spawnPoint = owner as T2DSceneObject;

            // Every registered owner becomes a bomb spawn position; nothing removes it on
            // unregister, so the list keeps it.
            respawnManager.Instance._bombPositions.Add(_spawnPoint);

            return true;
        }

        /// <summary>
        /// Unregister this component.
        /// </summary>
        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        /// <summary>
        /// Register interfaces on our owner object.
        /// </summary>
        /// <param name="owner">Owner object.</param>
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
