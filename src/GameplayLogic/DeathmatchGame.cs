/*
 * Deathmatch scoring for up to four colour teams. The constructor makes the new instance the
 * static Instance, zeroes every score, sets the limit to 25, registers for ticks and resets the
 * GUI. AddPoint and SubtractPoint change scores by team name. On each tick, while _gameOver is
 * false, any team at or above the limit ends the game.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;

namespace GameplayLogic
{
    class DeathmatchGame : BaseGame, ITickObject
    {
        /// <summary>
        /// Instance is set by the constructor, so it is null until the first game is created and
        /// refers to the most recently constructed one.
        /// </summary>
        static private DeathmatchGame _deathmatchGame;

        static public DeathmatchGame Instance
        {
            get
            {
                return _deathmatchGame;
            }
        }

        public DeathmatchGame()
        {
            ProcessList.Instance.AddTickCallback(this, this);
            _deathmatchGame = this;
            _gameOver = false;

            _redScore = 0;
            _blueScore = 0;
            _greenScore = 0;
            _yellowScore = 0;
            // A team wins on reaching 25 points.
            _maxScore = 25;

            BelraDor.GUI.MBGUI.Instance.ResetGUI();
        }

        #region ITickObject Members

        public virtual void ProcessTick(Move move, float elapsed)
        {
            // Each team is checked separately. If two teams reach the limit on the same tick,
            // EndGame is called once for each of them.
            if (!_gameOver)
            {
                if (_redScore >= _maxScore)
                {
                    BelraDor.GUI.MBGUI.Instance.toggleRedWinImage(true);
                    EndGame();
                }
                if (_blueScore >= _maxScore)
                {
                    BelraDor.GUI.MBGUI.Instance.toggleBlueWinImage(true);
                    EndGame();
                }
                // Green and yellow wins end the game without showing a win image; only red and
                // blue have one.
                if (_greenScore >= _maxScore)
                {
                    EndGame();
                }
                if (_yellowScore >= _maxScore)
                {
                    EndGame();
                }
            }
        }

        #endregion

        #region ITickObject Members

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion

        public virtual void AddPoint(string i_ScoringTeam)
        {
            // An unknown team name matches no case, so no score changes.
            switch (i_ScoringTeam)
            {
                case "Red":
                    _redScore++;
                    break;
                case "Blue":
                    _blueScore++;
                    break;
                case "Green":
                    _greenScore++;
                    break;
                case "Yellow":
                    _yellowScore++;
                    break;
            }
        }

        public virtual void SubtractPoint(String i_BetrayalTeam)
        {
            // Scores are not clamped, so repeated betrayals can push a team below zero.
            switch (i_BetrayalTeam)
            {
                case "Red":
                    _redScore--;
                    break;
                case "Blue":
                    _blueScore--;
                    break;
                case "Green":
                    _greenScore--;
                    break;
                case "Yellow":
                    _yellowScore--;
                    break;
            }
        }

        protected override void EndGame()
        {
            base.EndGame();
        }
    }
}
