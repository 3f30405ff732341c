using System;
using BelraDor;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerFramework;
using Microsoft.Xna.Framework;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using ArenaPlatform;
using Game = BelraDor.Game;

namespace Items
{
    /// <summary>
    /// Moves the referee sideways to a named drop point, then starts the item drop timer and
    /// unlocks every player's movement. It also handles vertical bobbing between _ymax and _ymin.
    /// </summary>
    [TorqueXmlSchemaType]
    class RefereeMovement : ActorComponent, ITickObject
    {
        private T2DSceneObject stopPoint;
        private ItemSpawnPoint isp;
        private T2DSceneObject tsObj;
        private float _direction;
        private float _vertDirection;
        private float _speed;
        private float _vertSpeed;
        private bool _moving;
        private bool _movingVert;
        private bool _initialDrop;
        private float _adjustment;
        private float _ymin;
        private float _ymax;
        private string _moveTo;

        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);
            // Ticks are registered against the owner object, so this component moves every frame.
            ProcessList.Instance.AddTickCallback(base.Owner, this);

            //Cast owner as the object (used a fair amount here)
            tsObj = owner as T2DSceneObject;

            //Default Variables;
            _speed = 3.0f;
            _vertSpeed = 3.0f;
            // Arrival tolerance in units; at 3 units per tick an exact match may be skipped, so a
            // window within 2 of the target also counts.
            _adjustment = 2.0f;
            _moving = true;
            _moveTo = "RefWarpCenter";
            // The first arrival waits 2000 before dropping, later arrivals wait 500.
            _initialDrop = true;

            //Disable Gravity
            Gravity = 0;

            //Auto move to the top of the screen
            _ymax = tsObj.Position.Y;
            // Y grows downward here, so _ymin sits 30 units below the starting top position _ymax.
            _ymin = _ymax + 30;

            //Strange needed adjustment for two player mode.
            if (Game.Instance.bTwoPlayerMode)
                _ymin = _ymin + 10;

            //Direction Initialization
            if (tsObj.Name == "Referee")
                _direction = -1;
            else
                _direction = 1;

            return true;
        }

        #region ITickObject Members

        public virtual void InterpolateTick(float elapsed) { }

        public virtual void ProcessTick(Move move, float elapsed)
        {
            //Ensures No arena looping for non platform items.
            Arena.checkArenaLoop(tsObj);

            //Move the object towards the move point
            if (_moving)
            {
                //Parse the location move to
                stopPoint = TorqueObjectDatabase.Instance.FindObject(_moveTo) as T2DSceneObject;

                //Get the Item Spawn Point
                isp = tsObj.Components.FindComponent<ItemSpawnPoint>();

                //Null check!
                if (stopPoint == null || isp == null)
                    return;

                //Get the position of the object
                Vector2 tsPos = tsObj.Position;

                //Positional Math!
                tsPos.X += _direction * _speed;

                //Set the object at the new position
                tsObj.Position = tsPos;

                //Check to see if the stop point has been reached
                if ((int)tsPos.X == (int)stopPoint.Position.X || (
                        ((int)stopPoint.Position.X > (tsPos.X - _adjustment)) &&
                        ((int)stopPoint.Position.X < (tsPos.X + _adjustment))))
                {
                    //Stop further movement
                    _moving = false;

                    //Start Drop
                    if (_initialDrop)
                    {
                        // Cleared so only the very first arrival uses the longer delay.
                        _initialDrop = false;
                        isp.StartDropTimer(2000);
                    }
                    else
                        isp.StartDropTimer(500);

                    //release players for movement
                    foreach (TorqueObject p in Game.Instance.Players)
                    {
                        // Assumes every entry in Players is an MBBaseController.
                        MBBaseController controller = p as MBBaseController;
                        controller.MovementLock = false;
                        foreach (MBBasePlayer mover in controller.Movers)
                            mover.EnableMovement();
                        
                    }

                    //Destroy if name is red
                    if (tsObj.Name == "RefereeRed")
                        tsObj.MarkForDelete = true;
                }
                
            }

            //Move Vertically
            if (_movingVert)
            {
                //Get the position of the object
                Vector2 tsPos = tsObj.Position;

                //Positional Math!
                tsPos.Y += _vertDirection * _vertSpeed;

                //Set the object at the new position
                tsObj.Position = tsPos;

                //Check to see if the stop point has been reached
                if ((int)tsPos.Y == (int)_ymin || (int)tsPos.Y == (int)_ymax ||
                    (((int)tsPos.Y > (_ymin - _adjustment)) && ((int)tsPos.Y < (_ymin + _adjustment))) ||
                    (((int)tsPos.Y > (_ymax - _adjustment)) && ((int)tsPos.Y < (_ymax + _adjustment))))
                {
                    //Stop further movement
                    _movingVert = false;
                }
            }
        }

        public void MoveTo(string Location)
        {
            _moveTo = Location;
            // Direction is not changed here; it keeps the last value from registration or
            // ChooseDirection.
            _moving = true;
        }

        public void WarpTo(string Location)
        {
            // WarpTo relies on the named object existing.
            T2DSceneObject warpToObj = TorqueObjectDatabase.Instance.FindObject(Location) as T2DSceneObject;
            tsObj.WarpToPosition(warpToObj.Position, 0);
        }

        public override void MoveUp()
        {
            _movingVert = true;
            _vertDirection = -1;
        }

        public void Dropped()
        {
            _idleAnim = (T2DAnimationData)TorqueObjectDatabase.Instance.FindObject("ref_no_bombAnimation");
            FSM.Instance.SetState(_animationManager, "idle");
        }

        public override void MoveDown()
        {
            _movingVert = true;
            _vertDirection = 1;

            _idleAnim = (T2DAnimationData)TorqueObjectDatabase.Instance.FindObject("ref_bombAnimation");
            FSM.Instance.SetState(_animationManager, "idle");
        }

        public void ChooseDirection()
        {
            // Next(1, 3) returns 1 or 2; 2 is mapped to -1, and the sprite is flipped to face
            // left.
            System.Random RandNum = new System.Random();

            //Randomly generate a number. If 1, direction is 1 else -1
            _direction = RandNum.Next(1, 3);

            if (_direction != 1)
            {
                _direction = -1;

                if (!tsObj.FlipX)
                    tsObj.FlipX = true;
            }
            else
                tsObj.FlipX = false;
        }

        #endregion ITickObject Members

        #region Accessors

        public float XSpeed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public float YSpeed
        {
            get { return _vertSpeed; }
            set { _vertSpeed = value; }
        }

        #endregion Accessors
    }
}
