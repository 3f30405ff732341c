using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.Platformer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Sim;
using GarageGames.Torque.PlatformerFramework;

namespace BelraDor
{
    /// <summary>
    /// Turns each tick's stick and button input into actor movement; the constructor registers the
    /// controller for ticks and with Game.Instance.Players.
    /// </summary>
    public class PlayerController : ActorController, ITickObject
    {
        bool _jumpButton;
        public PlayerController()
        {
            ProcessList.Instance.AddTickCallback(this, this);
            Game.Instance.Players.Add(this);
            _setupInputMap();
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

                // Vertical movement uses a 0.25 dead zone so slight stick drift does not trigger
                // climbing or dropping.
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
                    // A jump fires only on the press edge; holding the button does not repeat it
                    // until the button is released.
                    if (!_jumpButton)
                    {
                        _jump();
                        // Down held together with jump also drops the actor through the platform.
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
