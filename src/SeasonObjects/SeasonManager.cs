/*
 * Cycles season particle effects on a repeating timer and holds the only reference to itself in a
 * static Instance. Other code fills the list through Seasons. Each timer elapse moves a three-step
 * cycle: season 0 on, then season 1 on with 0 stopped, then both off. stopSeasons halts the timer
 * and stops every season.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using BelraDor;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.XNA;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework;
using Packages;

namespace SeasonObjects
{
    class SeasonManager : TorqueComponent
    {
        static private SeasonManager _seasonManager;
        static public SeasonManager Instance
        {
            get
            {
                return _seasonManager;
            }
        }

        private List<SeasonComponent> _seasons = new List<SeasonComponent>();
        public SeasonManager()
        {
            // The latest constructed manager replaces Instance, and the cycle starts at step 0.
            _seasonManager = this;
            _currentSeason = 0;
            SetUpTimer();
        }

        #region Properties
        public List<SeasonComponent> Seasons
        {
            get
            {
                return _seasons;
            }
        }
        #endregion

        #region Methods
        protected void SetUpTimer()
        {
            _seasonTimer = new MBTimer();
            //30 Seconds
            _seasonTimer.TimeInterval = 30000;
            _seasonTimer.StartTimer();
            // The handler is attached right after StartTimer. The method it names uses
            // _currentSeason, which the constructor has already set to 0.
            _seasonTimer.ElapsedHandler = new MBTimer.TimerElapsedFunction(_seasonTimer_Elapsed);
        }

        private void _seasonTimer_Elapsed()
        {
            // The list needs at least two seasons before the first elapse, or indexing throws. For
            // example, the third elapse stops season 1 and returns to step 0.
            if (_currentSeason == 0)
            {
                _seasons[_currentSeason].StartParticle();
                _currentSeason++;
            }
            else if (_currentSeason == 1)
            {
                _seasons[_currentSeason - 1].StopParticle();
                _seasons[_currentSeason].StartParticle();
                _currentSeason++;
            }
            else
            {
                // In this step no season is started, so there is one interval with neither effect
                // running before season 0 starts again.
                _seasons[_currentSeason - 1].StopParticle();
                _currentSeason = 0;
            }
        }

        public void stopSeasons()
        {
            _seasonTimer.StopTimer();
            // Every season is stopped, not just the current one, so seasons already running are
            // also told to stop.
            foreach (SeasonComponent s in _seasons)
            {
                s.StopParticle();
            }
        }
        #endregion

        #region Private Variables
        private int _currentSeason;
        private MBTimer _seasonTimer;
        #endregion
    }
}
