/*
 * A Torque component that drives a season's particle effect on its owner. StartParticle plays the
 * effect and makes it loop. StopParticle switches it to play once and stop.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using BelraDor;
using GarageGames.Torque.GUI;

namespace SeasonObjects {
    public class SeasonComponent : TorqueComponent
    {
        protected WaveBank _waveBank;
        protected SoundBank _soundBank;
        protected Cue _seasonSounds;

        #region Property Section

        public T2DSceneObject SceneObject
        {
            get
            {
                return this.Owner as T2DSceneObject;
            }
        }

        public T2DParticleEffect SeasonParticle
        {
            get
            {
                // This is an as-cast, so it yields null when the owner is not a T2DParticleEffect.
                // StartParticle and StopParticle then throw.
                return this.Owner as T2DParticleEffect;
            }
        }


        public virtual void StopParticle()
        {
            // Only the life mode changes, so the effect finishes its current run instead of being
            // cut off.
            SeasonParticle.CurrentEffectData.LifeMode = T2DParticleEffectData.EffectLifeMode.OnceAndStop;
        }

        public virtual void StartParticle()
        {
            // The effect is played first and set to loop after that, so it keeps repeating until
            // StopParticle changes the mode again.
            SeasonParticle.PlayEffect(true);
            SeasonParticle.CurrentEffectData.LifeMode = T2DParticleEffectData.EffectLifeMode.Looped;
        }
        #endregion
    }
}
