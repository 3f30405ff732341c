/*
 * Holds one shared wave bank and sound bank for effects and plays named cues from them. Init must
 * run before PlaySound, and Cleanup disposes both banks and any last cue before setting the fields
 * back to null.
 */
namespace Packages
{
    using GarageGames.Torque.Core;
    using Microsoft.Xna.Framework.Audio;

    using Game = BelraDor.Game;

    public class SoundFXMgr
    {
        protected static WaveBank _fxWaveBank;
        protected static SoundBank _fxSoundBank;
        protected static Cue _fxCue;

        public static void Init()
        {
            _fxWaveBank = new WaveBank(Game.Instance.Engine.SFXDevice, "data\\sounds\\EffectsBank.xwb");
            _fxSoundBank = new SoundBank(Game.Instance.Engine.SFXDevice, "data\\sounds\\Sound Bank.xsb");
            _fxCue = null;
        }

        public static void Cleanup()
        {
            _fxWaveBank.Dispose();
            _fxSoundBank.Dispose();
            if (_fxCue != null)
            {
                _fxCue.Dispose();
            }
            _fxWaveBank = null;
            _fxSoundBank = null;
            _fxCue = null;
        }

        public static void PlaySound(string curSound)
        {
            // A fresh cue is fetched on every call, so the IsPlaying check only sees this new cue,
            // and overlapping calls each play.
            _fxCue = _fxSoundBank.GetCue(curSound);
            if (!_fxCue.IsPlaying)
            {
                _fxCue.Play();
            }
        }
        
    }
}
