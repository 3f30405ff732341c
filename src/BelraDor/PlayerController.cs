/*
 * Reads input for one player and turns it into actor movement calls. The constructor registers for
 * ticks, adds itself to the game's player list and binds gamepad 0 and the keyboard into a move
 * manager. ProcessTick then maps the stick to left/right and up/down, and turns the button into
 * one jump per press.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Sim;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework.Input;

namespace BelraDor
{
    public class PlayerController : ActorController, ITickObject
    {
        /// <summary>
        /// Both values are 0 because they index different arrays: Left selects move.Sticks[0] and
        /// Jump selects move.Buttons[0].
        /// </summary>
        private enum MoveId { Left = 0, Jump = 0 }

        /// <summary>
        /// Remembers that the jump button was already down, so holding it does not jump again on
        /// every tick.
        /// </summary>
        bool _jumpButton;
        public PlayerController()
        {
            // Registering the tick before the input map is set up is harmless because ProcessTick
            // ignores a null move.
            ProcessList.Instance.AddTickCallback(this, this);
            Game.Instance.Players.Add(this);
            _setupInputMap();
        }

        private void _setupInputMap()
        {
            MoveManager moveManager = new MoveManager();
            ProcessList.Instance.SetMoveManager(this, moveManager);
            InputMap inputMap = new InputMap();
            inputMap.MoveManager = moveManager;
            int pad = InputManager.Instance.FindDevice("gamepad0");
            int keyboard = InputManager.Instance.FindDevice("keyboard");
            // The thumbstick's X and Y both feed stick 0, so one stick supplies both horizontal
            // and vertical movement.
            inputMap.BindMove(pad, (int)GamepadInputCode.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, (int)MoveId.Left);
            inputMap.BindMove(pad, (int)GamepadInputCode.LeftThumbY, MoveMapTypes.StickAnalogVertical, (int)MoveId.Left);
            inputMap.BindMove(pad, (int)GamepadInputCode.BUTTON_A, MoveMapTypes.Button, (int)MoveId.Jump);
            // The arrow keys act as a digital stick on the same stick 0, which gives X values of
            // -1 or +1 for the sign test in ProcessTick.
            inputMap.BindMove(keyboard, (int)Keys.Left, MoveMapTypes.StickDigitalLeft, (int)MoveId.Left);
            inputMap.BindMove(keyboard, (int)Keys.Right, MoveMapTypes.StickDigitalRight, (int)MoveId.Left);
            InputManager.Instance.PushInputMap(inputMap);
        }

        #region ITickObject Members
        public virtual void ProcessTick(Move move, float elapsed)
        {
            if (move != null)
            {
                //Horizontal Movement
                if (move.Sticks[(int)MoveId.Left].X < 0)
                {
                    _moveLeft();
                }
                else if (move.Sticks[(int)MoveId.Left].X > 0)
                {
                    _moveRight();
                }
                else
                {
                    _horizontalStop();
                }

                // Vertical Movement
                bool downKeyPressed = false;

                // Vertical input needs more than 0.25 in either direction. For example, a Y of
                // -0.2 counts as no vertical input and calls _verticalStop.
                if (move.Sticks[(int)MoveId.Left].Y < -0.25)
                {
                    _moveDown();
                    downKeyPressed = true;
                }
                else if (move.Sticks[(int)MoveId.Left].Y > 0.25)
                {
                    _moveUp();
                }
                else
                {
                    _verticalStop();
                }



                // Process Button Actions
                if (move.Buttons[(int)MoveId.Jump].Pushed)
                {
                    // Jumps only on the press edge. While the button stays down, _jumpButton
                    // blocks further jumps until a tick sees it released.
                    if (!_jumpButton)
                    {
                        _jump();
                        // Holding down while pressing jump adds a jump-down after the normal jump,
                        // for passing down through a platform that allows it.
                        if (downKeyPressed)
                        {
                            _jumpDown();
                        }
                        _jumpButton = true;
                    }
                }
                else if (_jumpButton)
                {
                    _jumpButton = false;
                }
            }
        }

        public virtual void InterpolateTick(float k)
        {
        }
        #endregion
    }
}
