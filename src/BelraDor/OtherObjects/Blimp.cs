/*
 * Runs a blimp that moves along a platform path and carries a scrolling text marquee in screen
 * space. When registered, setUpMrq builds the marquee text and starts a repeating timer. Each time
 * the timer elapses, scrollerEvent moves a 25-character window one step along either a queued
 * event message or the game-mode description. Both texts share one window start, _strStart. After
 * every scene update, updateMarquee puts the marquee at the blimp's position plus a fixed offset
 * and hides it when that point is outside camera 0. The sprite is mirrored each time the blimp
 * reaches a path node.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework;
using GarageGames.Torque.PlatformerFramework;
using BelraDor.Player;
using BelraDor.GUI;
using GameplayLogic;
using Packages;

namespace BelraDor.OtherObjects
{
    [TorqueXmlSchemaType]
    public class Blimp : PlatformMoveComponent
    {
        protected MBTimer _marqueeTimer;
        protected GUIText _scrollText;
        protected GUIText _baseHealth;
        protected GUIText _teamScore;
        protected string _gameDescriptor;
        protected string _eventDescriptor;
        protected string _randomEventMarquee;
        /// <summary>
        /// _strStart is the first character shown and _strSize the width of the window. The start
        /// is shared by the descriptor and the event text, so a switch between them first snaps it
        /// back to 0.
        /// </summary>
        protected int _strStart;
        protected int _strSize;
        protected float _xAdjustMrq;
        protected float _yAdjustMrq;
        protected float _xAdjustScore;
        protected float _yAdjustScore;
        /// <summary>
        /// These flags let the start be reset to 0 only once on entering each text; they clear
        /// again when that text has scrolled off.
        /// </summary>
        protected bool _startReset;
        protected bool _startResetGD;

        #region publicMethods
        /****************/
        /* Set the Event text
         * Sets the text for the event.<p>
         * <param>string eventText</param>
         * <returns>bool</returns>
         */
        public bool SetEventText(string eventText)
        {
            // A new event is taken only while none is queued; the slot is emptied again in
            // scrollerEvent once the event has fully scrolled past. A caller that gets false must
            // retry later.
            if (_randomEventMarquee == "")
            {
                _randomEventMarquee = eventText;
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region protectedMethods
        /// <summary>
        /// The marquee is built here rather than in a constructor because it reads
        /// SceneObject.Position, which needs the owner.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);
            setUpMrq();
            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
            _scrollText.MarkForDelete = true;
            _marqueeTimer = null;
        }

        /// <summary>
        /// Runs after the base movement so the marquee follows the blimp's position for this
        /// update, not the previous one.
        /// </summary>
        protected override void _postUpdate(float elapsed)
        {
            base._postUpdate(elapsed);
            Vector2 pos = SceneObject.Position;
            updateMarquee(pos);
        }

        /// <summary>
        /// Reaching a node reverses direction along the path, so toggling FlipX keeps the sprite
        /// facing the way it travels.
        /// </summary>
        protected override void _reachedNode()
        {
            base._reachedNode();
            if (_sceneObject.FlipX)
            {
                _sceneObject.FlipX = false;
            }
            else
            {
                _sceneObject.FlipX = true;
            }
        }

        protected void setUpScore()
        {
            // Both offsets are zero, so the score text starts exactly at the blimp's scene
            // position.
            _xAdjustScore = 0;
            _yAdjustScore = 0;
            _teamScore = new GUIText();
            Vector2 pos = base.SceneObject.Position;
            pos.X += _xAdjustScore;
            pos.Y += _yAdjustScore;
            _teamScore.Position = pos;
            _teamScore.Visible = true;
        }

        protected void setUpMrq()
        {
            // The window is 25 characters wide. The offsets of (-15, 18.5) are in scene units and
            // are applied again on every update in updateMarquee.
            _strSize = 25;
            _strStart = 0;
            _xAdjustMrq = -15;
            _yAdjustMrq = 18.5f;
            _startReset = false;
            _startResetGD = false;
            _randomEventMarquee = "";
            // Exactly 25 spaces, one window's worth. The first frame is blank and the mode text
            // then scrolls in from the right. With an unmatched mode the string stays at length
            // 25, so Substring(0, 25) still succeeds.
            _gameDescriptor = "                         ";
            _marqueeTimer = new MBTimer();
            _marqueeTimer.TimeInterval = 500;
            _marqueeTimer.ElapsedHandler = new MBTimer.TimerElapsedFunction(scrollerEvent);
            _marqueeTimer.StartTimer();
            _scrollText = new GUIText();
            Vector2 pos = SceneObject.Position;
            pos.X += _xAdjustMrq;
            pos.Y += _yAdjustMrq;
            _scrollText.Position = pos;
            _scrollText.Visible = true;
            switch (Game.Instance.GetActiveGameMode)
            {
                case "Deathmatch":
                    _gameDescriptor += GUI.MBGUI.Instance.DMMarquee;
                    break;
                case "Castle Bomb":
                    _gameDescriptor += GUI.MBGUI.Instance.CBMarquee;
                    break;
                case "Invasion":
                    _gameDescriptor += GUI.MBGUI.Instance.INVMarquee;
                    break;
            }
            _scrollText.Text = _gameDescriptor.Substring(_strStart, _strSize);
        }

        /// <summary>
        /// Called on each timer elapse and advances the window one character. A queued event takes
        /// priority over the game descriptor.
        /// </summary>
        protected void scrollerEvent()
        {
            string eventText = _randomEventMarquee;

            if (eventText == "")
            {
                // The first tick that finds a nonzero start with the flag clear restarts the
                // descriptor from 0. This is how a finished event hands back to the descriptor at
                // its beginning.
                if (_strStart != 0 && !_startResetGD)
                {
                    _strStart = 0;
                    _startResetGD = true;
                }

                // The start can reach the full length, where Substring(length) yields an empty
                // text for one tick. The tick after that wraps it to 0.
                if (_strStart < _gameDescriptor.Length)
                {
                    _strStart++;
                }
                else
                {
                    _strStart = 0;
                    _startResetGD = false;
                }

                // The window is clipped at the end. For a 40-character descriptor, a start of 10
                // shows characters 10–34, while a start of 20 (20+25 ≥ 40) shows the 20-character
                // tail.
                if (_strStart + _strSize < _gameDescriptor.Length)
                {
                    _scrollText.Text = _gameDescriptor.Substring(_strStart, _strSize);
                }
                else
                {
                    _scrollText.Text = _gameDescriptor.Substring(_strStart);
                }
            }
            else
            {
                // An event that arrives with a nonzero start restarts at 0 and sets _startReset.
                // If the start is already 0, the flag stays clear until the next tick resets it.
                if (_strStart != 0 && !_startReset)
                {
                    _strStart = 0;
                    _startReset = true;
                }

                if (_strStart < eventText.Length)
                {
                    _strStart++;
                }
                else
                {
                    // Once the event has scrolled out, the slot is emptied so SetEventText accepts
                    // the next one. The descriptor branch resumes on the next tick.
                    _strStart = 0;
                    _randomEventMarquee = "";
                    _startReset = false;
                }
                // Text is written only after the reset flag is set. Neither the tick that finishes
                // an event nor the ticks before its reset touch the display.
                if (_startReset)
                {
                    if (_strStart + _strSize < eventText.Length)
                    {
                        _scrollText.Text = eventText.Substring(_strStart, _strSize);
                    }
                    else
                    {
                        _scrollText.Text = eventText.Substring(_strStart);
                    }
                }
            }
        }

        protected void updateMarquee(Vector2 pos)
        {
            // pos is a copy of the blimp position, so adding the offset here leaves the scene
            // object unchanged.
            pos.X += _xAdjustMrq;
            pos.Y += _yAdjustMrq;
            T2DSceneCamera cam = CameraMgr.GetCamera(0);
            // The text is hidden whenever the blimp's anchor point is outside the first camera's
            // horizontal view.
            if (pos.X >= cam.SceneMin.X && pos.X <= cam.SceneMax.X)
            {
                _scrollText.Visible = true;
            }
            else
            {
                _scrollText.Visible = false;
            }

            // The visibility test uses scene coordinates. Only afterwards is the point converted
            // to screen space, because GUI text is placed on screen.
            pos = GUI.MBGUI.Instance.ConvertToScreenSpace(pos, cam);
            _scrollText.Position = pos;
        }

        /// <summary>
        /// Unlike the marquee, this places the score through camera 1 and applies no offset.
        /// </summary>
        protected void updateScore(Vector2 pos)
        {
            pos = GUI.MBGUI.Instance.ConvertToScreenSpace(pos, CameraMgr.GetCamera(1));
            _teamScore.Position = pos;
            // The team comes from the scene object's name; a blimp named anything other than
            // RedBlimp or BlueBlimp keeps its previous text.
            if (_sceneObject.Name == "RedBlimp")
            {
                _teamScore.Text = "" + InvasionGame.Instance.GetTeamScore("Red");
            }

            if (_sceneObject.Name == "BlueBlimp")
            {
                _teamScore.Text = "" + InvasionGame.Instance.GetTeamScore("Blue");
            }
        }
        #endregion

    }
}
