/*
 * Runs capture-the-flag scoring by registering for ticks and copying each capture trigger's count
 * into the matching team score. The capture points list is filled through CapturePoints, which
 * hands out the live list. Each tick compares the four scores to a limit of three and ends the
 * game on a match. Instance returns the most recently constructed game.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

namespace GameplayLogic
{
    class CTFGame : BaseGame, ITickObject
    {
        protected List<BelraDor.OtherObjects.FlagCaptureTrigger> _capturePoints = new List<BelraDor.OtherObjects.FlagCaptureTrigger>();
        private static CTFGame _ctfGame;

        public static CTFGame Instance
        {
            get { return _ctfGame; }
        }

        public CTFGame()
        {
            // Registers for per-tick callbacks, so ProcessTick runs every tick and returns at once
            // after the game is over.
            ProcessList.Instance.AddTickCallback(this, this);

            _ctfGame = this;
            _gameOver = false;
            _redScore = 0;
            _blueScore = 0;
            _greenScore = 0;
            _yellowScore = 0;
            _maxScore = 3;

            BelraDor.GUI.MBGUI.Instance.ResetGUI();
        }

        public virtual void ProcessTick(Move move, float elapsed)
        {
            if (_gameOver)
                return;

            // Scores are overwritten, not added: with two triggers of the same colour, the later
            // one in the list decides that team's score.
            foreach (BelraDor.OtherObjects.FlagCaptureTrigger fCaptureTrigger in _capturePoints)
            {
                // Colour strings must match exactly; a trigger with any other colour is ignored.
                switch (fCaptureTrigger.TeamColor)
                {
                    case "Red": _redScore = fCaptureTrigger.CaptureCount; break;
                    case "Blue": _blueScore = fCaptureTrigger.CaptureCount; break;
                    case "Yellow": _yellowScore = fCaptureTrigger.CaptureCount; break;
                    case "Green": _greenScore = fCaptureTrigger.CaptureCount; break;
                }

            }

            if (!_gameOver)
            {

                if (_redScore == _maxScore)
                {
                    BelraDor.GUI.MBGUI.Instance.toggleRedWinImage(true);
                    EndGame();
                }

                if (_blueScore == _maxScore)
                {
                    BelraDor.GUI.MBGUI.Instance.toggleBlueWinImage(true);
                    EndGame();
                }
                // Green and yellow wins end the game without showing a team win image.
                if (_greenScore == _maxScore)
                {
                    EndGame();
                }
                if (_yellowScore == _maxScore)
                {
                    EndGame();
                }
            }
        }

        public virtual void InterpolateTick(float k)
        {
        }

        public List<BelraDor.OtherObjects.FlagCaptureTrigger> CapturePoints
        {
            get { return _capturePoints; }
        }

        protected override void EndGame()
        {
            base.EndGame();

        }
    }
}
