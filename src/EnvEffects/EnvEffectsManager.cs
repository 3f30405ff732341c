/*
 * Runs a timed loop of environmental events. A single instance, reachable through Instance, owns a
 * repeating timer whose elapsed handler draws a random chaos value and turns it into a tornado
 * spawn or a meteor shower. StartEnvEffects and StopEnvEffects start and halt that timer, and
 * stopping also passes the last recorded effect to endCurrentEffect. Low gravity is a separate,
 * manually toggled effect: it lowers every player's gravity and later restores a saved base value,
 * with _lowGrav tracking which state is active.
 */
using System;
using GarageGames.Torque.SceneGraph;
using BelraDor;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using GarageGames.Torque.T2D;
using Packages; 
using Game = BelraDor.Game;

namespace EnvEffects
{
    class EnvEffectsManager : TorqueComponent
    {

        #region Enums

        /// <summary>
        /// Only e_Tornado (1) and e_MeteorShower (2) match a case in generateEnvEffect. e_Calm,
        /// e_Tornado_Meteor and e_Tornado_x2 fall through to the default and change nothing, and
        /// e_NumEffects is used as the bound for the random draw.
        /// </summary>
        private enum ChaosType
        {
            e_Calm,
            e_Tornado,
            e_MeteorShower,
            e_Tornado_Meteor,
            e_Tornado_x2,
            e_NumEffects
        };

        #endregion Enums

        #region Private Members
        /// <summary>
        /// Set by the constructor, so Instance returns the most recently constructed manager.
        /// </summary>
        private static EnvEffectsManager _envEffectsManager;

        const int EECalm = 0;
        const int EETornado = 1;
        const int EEHighWind = 2;
        const int EELowGrav = 3;
        /// <summary>
        /// generateEnvEffect switches on these spawn codes. Their values line up with
        /// ChaosType.e_Tornado and e_MeteorShower, which is how a random ChaosType draw reaches
        /// them.
        /// </summary>
        const int EESpawnTornado = 1;
        const int EESpawnMeteorShower = 2;

        /// <summary>
        /// Exclusive upper bound for the draw in chooseEnvEffect.
        /// </summary>
        int EECount = 3;

        //timers for duration
        MBTimer _envChaosTimer;

        int _lastEnvEffect;
        /// <summary>
        /// Holds the gravity captured by LowGravity so that ResetGravity can put it back; it is
        /// zeroed again on reset.
        /// </summary>
        float _baseGravity;
        bool _lowGrav;
        bool _gravSet;

        System.Random RandNum = new System.Random();

        #endregion Private Members

        #region Accessors

        public static EnvEffectsManager Instance
        {
            get { return _envEffectsManager; }
        }

        #endregion Accessors

        public EnvEffectsManager()
        {
            _envEffectsManager = this;

            //setup stuff:
            _lastEnvEffect = EECalm;
            // The timer must exist before StartEnvEffects or StopEnvEffects is called, since both
            // use it directly.
            SetUpTimers();
        }

        public void StartEnvEffects()
        {
            _envChaosTimer.StartTimer();
        }

        public void StopEnvEffects()
        {
            _envChaosTimer.StopTimer();
            // Runs after the timer is stopped, so no new effect is generated while the last one is
            // being ended.
            endCurrentEffect(_lastEnvEffect);
        }

        #region Timer Sets

        protected void SetUpTimers()
        {
            _envChaosTimer = new MBTimer();
            // While the timer runs, a chaos roll happens once every 45000 timer units.
            _envChaosTimer.TimeInterval = 45000;
            _envChaosTimer.ElapsedHandler = new MBTimer.TimerElapsedFunction(_envChaosTimer_Elapsed);
        }

        #endregion Timer Sets

        #region Timer Event Elapsed Functions

        /// <summary>
        /// When the envchaosTimer goes off, change the chaos
        /// </summary>
        private void _envChaosTimer_Elapsed()
        {
            // Rolls are skipped while the game is not active.
            if (Game.Instance.IsGameActive())
            {
                int currentEnvEffect = TorqueUtil.GetFastRandomInt(0, (int)ChaosType.e_NumEffects);
                generateEnvEffect(currentEnvEffect);
            }
        }

        /// <summary>
        /// When the durationTimer goes off, end the current continuous env thing.
        /// </summary>
        private void _envDurationTimer_Elapsed()
        {
            endCurrentEffect(_lastEnvEffect);
        }

        #endregion Timer Event Elapsed Functions


        #region Chance Functions

        /// <summary>
        /// Randomly chooses next env change.
        /// </summary>
        /// <returns>BE Effect Enum or 0 for no change</returns>
        private int chooseEnvEffect()
        {
            // With EECount at 3, Next(1, 3) yields 1 or 2 because the upper bound is exclusive. A
            // result equal to _lastEnvEffect is redrawn recursively.
            int result = RandNum.Next(1, EECount);
            if (result == _lastEnvEffect)
            {
                result = chooseEnvEffect();
                _lastEnvEffect = result;
            }
            return result;
        }
        #endregion Chance Functions


        #region Enter/Exit Effect Functions

        /// <summary>
        /// Parses a given Env Enum and calls certain functions
        /// </summary>
        /// <param name="CurrentEnvEffect">EnvEffect Enum</param>
        private void generateEnvEffect(int CurrentEnvEffect)
        {
            switch (CurrentEnvEffect)
            {
                case EESpawnTornado:
                    CreateTornado();
                    break;

                case EESpawnMeteorShower:
                    StartMeteorShower();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Parses a certian Env Enum and calls the appropriate 'end functions'.
        /// </summary>
        /// <param name="CurrentEnvEffect">Env Enum</param>
        private void endCurrentEffect(int CurrentEnvEffect)
        {
            switch (CurrentEnvEffect)
            {
                case EECalm:
                    break;

                case EELowGrav:
                    break;

                case EEHighWind:
                    break;

                default:
                    break;
            }
        }

        #endregion Enter/Exit Effect Functions

        #region Effects

        private void LowGravity()
        {
            foreach (MBBaseController controller in Game.Instance.Players)
            {
                    foreach (MBBasePlayer player in controller.Movers)
                    {
                        if (!_gravSet)
                        {
                            _baseGravity = player.Gravity;
                        }
                        // Each call subtracts 2.0 from the current value, so a mover at gravity 10
                        // drops to 8.
                        player.Gravity = player.Gravity - 2.0f;

                    }
            }
            _lowGrav = true;
        }

        private void ResetGravity()
        {
            foreach (MBBaseController controller in Game.Instance.Players)
            {
                foreach (MBBasePlayer player in controller.Movers)
                {
                    // Every mover gets the same saved value back, whatever its gravity was before
                    // LowGravity ran.
                    player.Gravity = _baseGravity;
                }
            }
            _baseGravity = 0;
            _gravSet = false;
            _lowGrav = false;

        }

        /// <summary>
        /// Does nothing while the game is inactive. Otherwise _lowGrav decides whether this call
        /// lowers or restores gravity, so successive calls alternate between the two.
        /// </summary>
        public void ToggleLowGravity()
        {
            if (Game.Instance.IsGameActive())
            {
                if (_lowGrav)
                {
                    ResetGravity();
                }
                else
                {
                    LowGravity();
                }
            }

        }

        private void HighWinds()
        {
        }

        protected void CreateTornado()
        {
            T2DSceneObject newObject = TorqueObjectDatabase.Instance.CloneObject<T2DSceneObject>("TornadoTemplate");

            // The clone is registered into the scene only when the template lookup produced an
            // object; otherwise nothing is spawned.
            if (newObject != null)
            {
                TorqueObjectDatabase.Instance.Register(newObject);
            }
        }

        protected void StartMeteorShower()
        {
            MeteorShower.StartShower();
        }

        #endregion Effects
    }
}
