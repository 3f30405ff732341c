/*
 * Drives an Invasion match from the process list's tick callback. The constructor zeroes scores,
 * resets the GUI, creates an EnemyManager and starts a timer; when the timer elapses, startSpawn
 * turns enemy spawning on and zeroes every score again. Each tick first runs a one-time setup over
 * the Bases list. After that, until the game is over, it recounts controlled bases and then
 * compares scores with the win value. Teams are addressed by the exact strings Red, Blue, Green
 * and Yellow.
 */
namespace GameplayLogic
{
    using GarageGames.Torque.Core;
    using GarageGames.Torque.Sim;
    using BelraDor.GUI;
    using StructureObjects;
    using enemy;
    using System.Collections.Generic;
    using GarageGames.Torque.T2D;
    using System;
    using Packages;

    /// <summary>
    /// Invasion mode: ends the match when a team's non-neutral bunker is destroyed or a team's
    /// score reaches the win value; also tallies bases by controlling team each tick.
    /// </summary>
    internal class InvasionGame : BaseGame, ITickObject
    {
        /// <summary>
        /// Set by the constructor and returned by Instance, so the most recently constructed game
        /// replaces any earlier one.
        /// </summary>
        private static InvasionGame _invasionGame;
        /// <summary>
        /// Filled by callers through Bases; it must hold the bases before the first tick, because
        /// the setup pass runs only on that tick.
        /// </summary>
        private List<InvasionBaseObject> _Bases = new List<InvasionBaseObject>();
        private Random random = new Random();
        private bool _basesSetUp;
        protected int _controlledBasesRed;
        protected int _controlledBasesBlue;
        protected int _controlledBasesGreen;
        protected int _controlledBasesYellow;

        /// <summary>
        /// A team wins at or above this score; the constructor sets it to 9000.
        /// </summary>
        protected int _winByTotalScoreValue;

        protected MBTimer gameStartTimer;
        private EnemyManager eManager;

        private T2DSceneObject _projectileTemplate;

        public T2DSceneObject ProjectileTemplate
        {
            get { return _projectileTemplate; }
            set { _projectileTemplate = value; }
        }

        public InvasionGame()
        {
            ProcessList.Instance.AddTickCallback(this, this);

            _invasionGame = this;

            _redScore = 0;
            _blueScore = 0;
            _greenScore = 0;
            _yellowScore = 0;
            _winByTotalScoreValue = 9000;

            _gameOver = false;

            MBGUI.Instance.ResetGUI();
            eManager = new EnemyManager();
            // Spawning stays off until this timer elapses and startSpawn runs.
            setupStartTimer();
        }

        public static InvasionGame Instance
        {
            get { return _invasionGame; }
        }

        public virtual void ProcessTick(Move move, float elapsed)
        {

            // First tick only: Red and Blue bases set their named flag sprites to fixed animation
            // frames and neutral bases are reset. Each non-neutral base also adds the enemy object
            // type to its collision mask, so enemies can hit it.
            if (!_basesSetUp)
            {
                foreach (InvasionBaseObject b in Bases)
                {
                    if (b.BaseTeam == "Red")
                    {
                        T2DAnimatedSprite flag = TorqueObjectDatabase.Instance.FindObject<T2DAnimatedSprite>("RedBaseFlag");
                        flag.SetAnimationFrame(4);
                    }
                    if (b.BaseTeam == "Blue")
                    {
                        T2DAnimatedSprite flag = TorqueObjectDatabase.Instance.FindObject<T2DAnimatedSprite>("BlueBaseFlag");
                        flag.SetAnimationFrame(9);
                    }
                    if (b.BaseTeam == "Neutral")
                    {
                        b.ResetNeutralBase();
                    }
                    else
                    {
                        b.Actor.Collision.CollidesWith += GarageGames.Torque.PlatformerFramework.PlatformerData.EnemyObjectType;
                    }
                }
                _basesSetUp = true;
            }

            // Once the game is over, base counts and scores are no longer re-evaluated.
            if (!_gameOver)
            {
                updateBases();
                checkTeamScores();
            }
        }

        public int GetTeamScore(string color)
        {
            // Matching is exact and case-sensitive, so for example "red" falls to the default and
            // reads 0.
            switch (color)
            {
                case "Red":
                    return _redScore;
                case "Blue":
                    return _blueScore;
                case "Green":
                    return _greenScore;
                case "Yellow":
                    return _yellowScore;
                default:
                    return 0;
            }
        }

        public void UpdateTeamScore(string color, int points)
        {
            // Unknown colors are ignored; points are added as given, so a negative value lowers
            // the score.
            switch (color)
            {
                case "Red":
                    _redScore += points;
                    break;
                case "Blue":
                    _blueScore += points;
                    break;
                case "Green":
                    _greenScore += points;
                    break;
                case "Yellow":
                    _yellowScore += points;
                    break;
            }
        }

        public int GetNumControlledBases(string color)
        {
            switch (color)
            {
                case "Red":
                    return _controlledBasesRed;
                case "Blue":
                    return _controlledBasesBlue;
                case "Green":
                    return _controlledBasesGreen;
                case "Yellow":
                    return _controlledBasesYellow;
                default:
                    // Unknown colors control no bases.
                    return 0;
            }
        }

        private void updateBases()
        {
            // Counts are rebuilt from zero on each call, so a base that changes hands moves its
            // count in the same tick. A controlling team outside the four colors, such as Neutral,
            // is counted nowhere.
            int blue = 0, red = 0, green = 0, yellow = 0;

            foreach (InvasionBaseObject b in Bases)
            {
                if (b.Destroyed && (b.BaseTeam != "Neutral"))
                {
                    // The win image is shown only once; a Red bunker is a Blue win and a Blue
                    // bunker a Red win.
                    if (!_gameOver)
                    {
                        if (b.BaseTeam == "Red")
                        {
                            MBGUI.Instance.toggleBlueWinImage(true);
                        }
                        else if (b.BaseTeam == "Blue")
                        {
                            MBGUI.Instance.toggleRedWinImage(true);
                        }
                    }
                
                    Console.WriteLine(b.BaseTeam + " teams bunker has been destroyed.");
                    // EndGame ends the game at the first destroyed bunker; later calls do nothing.
                    EndGame();
                }

                if (b.ControlingTeam == "Blue")
                    blue++;
                if (b.ControlingTeam == "Red")
                    red++;
                if (b.ControlingTeam == "Green")
                    green++;
                if (b.ControlingTeam == "Yellow")
                    yellow++;
            }


            _controlledBasesBlue = blue;
            _controlledBasesRed = red;
            _controlledBasesGreen = green;
            _controlledBasesYellow = yellow;

            // Logs all four scores on every tick while the game runs.
            Console.WriteLine("Team Score: - Blue: " + _blueScore + " Red: " + _redScore + " Green: " + _greenScore + " Yellow: " + _yellowScore);
        }

        private void checkTeamScores()
        {
            // Reaching or passing the win value (9000) ends the game.
            if (_redScore >= _winByTotalScoreValue || _blueScore >= _winByTotalScoreValue || _greenScore >= _winByTotalScoreValue || _yellowScore >= _winByTotalScoreValue)
            {
                if (!_gameOver)
                {
                    // Only Red and Blue have win images, and Red is checked first. If both reach
                    // the win value, the Red image shows; a Green or Yellow win ends the game with
                    // no image.
                    if (_redScore >= _winByTotalScoreValue)
                    {
                        MBGUI.Instance.toggleRedWinImage(true);
                    }
                    else if (_blueScore >= _winByTotalScoreValue)
                    {
                        MBGUI.Instance.toggleBlueWinImage(true);
                    }
                }
                EndGame();
            }
        }

        public virtual void InterpolateTick(float k)
        {
            // does nothing but must be implemented for the interface

        }

        public List<InvasionBaseObject> Bases
        {
            get { return _Bases; }
        }

        protected override void EndGame()
        {
            // A second end in the same tick finds the game over and the enemy manager gone.
            if (_gameOver)
                return;

            base.EndGame();
            // The start timer is stopped with the spawns, since startSpawn needs eManager.
            gameStartTimer.StopTimer();
            // The spawn interval is set to 3000 and then spawning is switched off, in that order,
            // before the manager reference is released.
            eManager.SetSpawnInterval(3000);
            eManager.SpawnOff();
            eManager = null;
        }

        protected void setupStartTimer()
        {
            gameStartTimer = new MBTimer();
            // Delay in MBTimer's interval units before enemies start spawning.
            gameStartTimer.TimeInterval = 10000;
            gameStartTimer.ElapsedHandler = new MBTimer.TimerElapsedFunction(startSpawn);
            gameStartTimer.StartTimer();
        }

        protected void startSpawn()
        {
            eManager.SpawnOn();

            // Scores earned before spawning begins are discarded, so scoring effectively starts at
            // zero when enemies appear; stopping the timer keeps it from firing again.
            _gameOver = false;
            gameStartTimer.StopTimer();

            _greenScore = 0;
            _yellowScore = 0;
            _blueScore = 0;
            _redScore = 0;
        }
    }
}
