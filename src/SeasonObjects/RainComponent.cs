/*
 * Drives rain weather for a particle effect. On registration it requires a scene-object owner that
 * is a T2DParticleEffect, sets the effect to respawn at fixed positions, loads its own effect wave
 * and sound banks, and adds itself to the season manager's list. Speed, angle and switch values
 * are plain properties carried over by CopyTo. Stopping the particle also halts the inherited
 * season sound at once, and unregistering disposes the banks before the base class runs.
 */
using System;
using System.Collections.Generic;

namespace SeasonObjects
{
    using GarageGames.Torque.Core;
    using GarageGames.Torque.GUI;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;

    using GarageGames.Torque.MathUtil;
    using GarageGames.Torque.Sim;
    using GarageGames.Torque.Materials;
    using GarageGames.Torque.GFX;
    using GarageGames.Torque.XNA;
    using GarageGames.Torque.SceneGraph;
    using GarageGames.Torque.Util;
    using GarageGames.Torque.T2D;

    using Microsoft.Xna.Framework.Audio;

    using Game = BelraDor.Game;


    /// <summary>
    /// finally particle weather
    /// </summary>
    [TorqueXmlSchemaType]
    public class RainComponent : SeasonComponent
    {
        private float _rainFallSpeed;
        public float RainFallSpeed
        {
            get
            {
                return _rainFallSpeed;
            }
            set
            {
                _rainFallSpeed = value;
            }
        }
        

        private float _rainFallAngle;
        public float RainFallAngle
        {
            get
            {
                return _rainFallAngle;
            }
            set
            {
                _rainFallAngle = value;
            }
        }

        private bool _switchOn;
        public bool SwitchOn
        {
            get
            {
                return _switchOn;
            }
            set
            {
                _switchOn = value;
            }
        }
        

        public override void StartParticle()
        {
            base.StartParticle();
        }

        public override void StopParticle()
        {
            // The sound is cut off immediately rather than allowed to finish; a null or idle sound
            // is left alone.
            base.StopParticle();
            if (_seasonSounds != null)
            {
                if (_seasonSounds.IsPlaying)
                {
                    _seasonSounds.Stop(AudioStopOptions.Immediate);
                }
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            // Base state is copied first, then the three rain values, so a cloned component keeps
            // the same rain settings.
            base.CopyTo(obj);
            
            RainComponent rain = obj as RainComponent;

            rain.RainFallSpeed = RainFallSpeed;
            rain.RainFallAngle = RainFallAngle;
            rain.SwitchOn = SwitchOn;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Returning false for a non-scene owner rejects registration before any banks are
            // created or the component joins SeasonManager; the assert then demands the
            // particle-effect subtype specifically.
            if (!base._OnRegister(owner))
                return false;
            if (!(owner is T2DSceneObject))
            {
                return false;
            }
            Assert.Fatal(this.SceneObject is T2DParticleEffect, "RainComponent only works with T2DParticleEffect!");

            SeasonParticle.CurrentEffectData.LifeMode = T2DParticleEffectData.EffectLifeMode.RespawningFixedPositions;
            _waveBank = new WaveBank(Game.Instance.Engine.SFXDevice, "data\\sounds\\EffectsBank.xwb");
            _soundBank = new SoundBank(Game.Instance.Engine.SFXDevice, "data\\sounds\\Sound Bank.xsb");

            SeasonManager.Instance.Seasons.Add(this);
            
            return true;
        }

        protected override void _OnUnregister()
        {
            // Releases the banks that _OnRegister created, before the base class unregisters.
            _waveBank.Dispose();
            _soundBank.Dispose();
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
        

    }
}
