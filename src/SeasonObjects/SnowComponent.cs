/*
 * Lets a snow particle effect take part in the season system. It holds a fall speed, a fall angle
 * and an on switch, and copies them onto clones. On registration it sets the effect to kill life
 * mode and adds itself to the SeasonManager's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

namespace SeasonObjects
{
    [TorqueXmlSchemaType]
    public class SnowComponent : SeasonComponent
    {
        // size data and position come from the SeasonComponent class that this class derives from
        private float _snowFallSpeed;
        private float _snowFallAngle;
        private bool _switchOn;

        #region getter and setters

        public float SnowFallSpeed
        {
            get { return _snowFallSpeed; }
            set { _snowFallSpeed = value; }
        }

        public float SnowFallAngle
        {
            get { return _snowFallAngle; }
            set { _snowFallAngle = value; }
        }

        public bool SwitchOn
        {
            get { return _switchOn; }
            set { _switchOn = value; }
        }

        #endregion

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            // CopyTo expects another SnowComponent; any other type leaves snow null, and the next
            // line then throws NullReferenceException.
            SnowComponent snow = obj as SnowComponent;

            snow.SnowFallSpeed = SnowFallSpeed;
            snow.SnowFallAngle = SnowFallAngle;
            snow.SwitchOn = SwitchOn;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) { return false; }

            // Registration fails for an owner that is not a scene object. The assert then stops
            // any scene object that is not a particle effect.
            if (!(owner is T2DSceneObject)) { return false; }

            // Make sure the SceneObject is a ParticleEffect.
            Assert.Fatal(SceneObject is T2DParticleEffect, "SnowComponent only works with T2DParticleEffect!");

            // KILL life mode is set on the effect's current data. Each successful registration
            // then adds one more entry to the season manager's list.
            SeasonParticle.CurrentEffectData.LifeMode = T2DParticleEffectData.EffectLifeMode.KILL;

            // add this object to seasons list of things it controls
            SeasonManager.Instance.Seasons.Add(this);

            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
