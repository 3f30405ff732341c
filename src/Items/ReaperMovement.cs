/*
 * Moves its owner in fixed steps each tick to fetch a mounted object or to make a two-stage trip,
 * then warps it home. SetMount and DualMove start a vertical move toward a point. On vertical
 * arrival the object is mounted, or the second stage begins, and a final horizontal move starts.
 * On horizontal arrival the object is dismounted with its gravity restored, a dual move's player
 * is respawned, and the owner warps back to its original spawn. MoveTo picks no direction: callers
 * set directions through SetDirection, ChooseDirection, SetVDirection, MoveUp or MoveDown.
 */
namespace Items
{
    using GarageGames.Torque.Core;
    using GarageGames.Torque.Sim;
    using GarageGames.Torque.T2D;
    using Microsoft.Xna.Framework;
    using System;
    using System.Linq;
    using ArenaPlatform;
    using BelraDor.Player;

    [TorqueXmlSchemaType]
    class ReaperMovement : TorqueComponent, ITickObject
    {
        private T2DSceneObject tsObj;

        private float _direction;
        private float _vertDirection;
        private float _speed;
        private float _vertSpeed;

        private bool _moving;
        private bool _movingVert;

        /// <summary>
        /// Half-width of the arrival window. With an X step of 4 and a Y step of 5, the exclusive
        /// window 8 units wide cannot be stepped over while moving toward the target.
        /// </summary>
        private float _adjustment;

        private Vector2 _moveTo;
        private Vector2 _originalSpawn;
        private Vector2 _mountRespawn;

        private Vector2 _secondPos;


        private T2DSceneObject _mountedObj;
        private T2DSceneObject _heldHead;

        private bool _hasMount;
        private bool _finalDest;
        private bool _mountOnGround;
        private bool _dualMove;

        private float _originalGrav;

        private uint _currentFrame;
        private MBBasePlayer _deadPlayer;

        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);

            ProcessList.Instance.AddTickCallback(Owner, this);

            tsObj = this.Owner as T2DSceneObject;
            tsObj.VisibilityLevel = 50;
            tsObj.Layer = 3;

           
            
            T2DSceneObject reaperCenter = TorqueObjectDatabase.Instance.FindObject("ReaperWarpCenterTop") as T2DSceneObject;
            // Warps to the ReaperWarpCenterTop object before _originalSpawn is recorded, so the
            // home position is that object's position rather than where the owner was placed.
            this.WarpTo(reaperCenter.Position);


            // The head object is looked up by the owner's name plus Head and stays hidden until
            // DualMove shows it.
            _heldHead = TorqueObjectDatabase.Instance.FindObject(tsObj.Name + "Head") as T2DSceneObject;
            if (_heldHead != null)
            {
                _heldHead.Visible = false;
            }

            _originalSpawn = tsObj.Position;
            _mountedObj = null;
            _speed = 4;
            _vertSpeed = 5;
            _adjustment = 4;
            _moving = false;
            _movingVert = false;
            _direction = 1;
            _vertDirection = 1;

            _hasMount = false;
            _dualMove = false;
            return true;
        }

        public virtual void InterpolateTick(float elapsed)
        {
            // interface stuff. not needed.
        }

        public virtual void ProcessTick(Move move, float elapsed)
        {
            Arena.checkArenaLoop(tsObj);

            // Owners with four-character names are cast to animated sprites, and their frame
            // follows the carry state: 1 while carrying, 0 after arriving.
            if (tsObj.Name.Length == 4)
            {
                T2DAnimatedSprite anim = tsObj as T2DAnimatedSprite;
                anim.SetAnimationFrame(_currentFrame);
            }

            if (_moving)
            {
                Vector2 pos = tsObj.Position;
                pos.X = pos.X + (_direction * _speed);
                tsObj.Position = pos;


                // Arrival means the integer X parts match or the target lies within the adjustment
                // of the new position. For example, moving +4 from 100 toward 110, 104 misses and
                // 108 arrives, since 110 lies inside 104..112.
                if ((int)pos.X == (int)_moveTo.X || ((int)_moveTo.X > pos.X - _adjustment && (int)_moveTo.X < pos.X + _adjustment))
                {
                    if (_finalDest)
                    {
                        _moving = false;

                        if (tsObj.Name.Length == 4)
                        {
                            _currentFrame = 0;
                        }

                        // The carried object is dismounted before the warp home, so it stays where
                        // the owner arrived.
                        if (_hasMount)
                        {
                            _mountedObj.Dismount();
                            MBBasePlayer player = _mountedObj.Components.FindComponent<MBBasePlayer>();
                            // Restores the gravity value passed to SetMount; the mounted object
                            // must carry an MBBasePlayer.
                            player.Gravity = _originalGrav;
                            _mountedObj  = null;
                            _hasMount = false;
                        }


                        if (_dualMove)
                        {
                            _deadPlayer.Respawn();
                            _dualMove = false; //this second movement is complete, stop process

                            _heldHead.Visible = false;
                        }

                        WarpTo(_originalSpawn);
                        _finalDest = false;
                    }
                }
            }

            if (_movingVert)
            {
                Vector2 pos = tsObj.Position;
                pos.Y = pos.Y + (_vertDirection * _vertSpeed);
                tsObj.Position = pos;

                // Same window on Y. For example, moving +5 from 0 toward 12, 5 misses and 10
                // arrives, since 10 lies inside 8..16.
                if ((int)pos.Y == (int)_moveTo.Y || 
                    ((int)pos.Y > _moveTo.Y - _adjustment && (int)pos.Y < _moveTo.Y + _adjustment))
                {
                    _movingVert = false;
              
                    // Reaching the vertical target of a non-final move is the pickup. The stored
                    // object is mounted with an offset chosen by name length, and a final
                    // horizontal move to the respawn point begins on the next tick, because the
                    // horizontal step has already run this tick.
                    if (!_finalDest)
                    {
                        if (_mountedObj != null)
                        {
                            if (tsObj.Name.Length == 3)
                            {
                                _mountedObj.Mount(tsObj, "", new Vector2(-1.0f, 1.0f), 0, true);
                            }
                            else
                            {
                                _mountedObj.Mount(tsObj, "", new Vector2(0.0f, 1.0f), 0, true);
                            }

                            _hasMount = true;

                            if (tsObj.Name.Length == 4)
                            {
                                _currentFrame = 1;
                            }

                            this.MoveTo(_mountRespawn, false, true);
                        }
                    }

                    // For a dual move, reaching the first point's height starts the final
                    // horizontal move toward the second point.
                    if (_dualMove)
                    {
                        this.MoveTo(_secondPos, false, true);
                    }
                }
            }
        }

        public void SetMount(T2DSceneObject mount, Vector2 respawnPos, bool onGround, float origGrav)
        {
            _mountedObj = mount;
            _mountRespawn = respawnPos;
            _mountOnGround = onGround;
            _originalGrav = origGrav;

            // A grounded object is targeted 10 lower in Y than its position. The move is vertical
            // only, and mounting waits for arrival.
            if (onGround)
            {
                Vector2 pos = mount.Position;
                pos.Y = pos.Y - 10;
                MoveTo(pos, true, false);
            }
            else
            {
                MoveTo(mount.Position, true, false);
            }
        }

        public void DualMove(Vector2 first, Vector2 second, MBBasePlayer deadPlayer)
        {
            MoveTo(first, true, false);
            _secondPos = second;
            _deadPlayer = deadPlayer;
            _heldHead.Visible = true;
            _dualMove = true;
        }

        /// <summary>
        /// Sets the target and the final flag. Horizontal motion starts only for a final
        /// destination and vertical motion only when andVert is set, so MoveTo(p, false, false)
        /// starts nothing new.
        /// </summary>
        public void MoveTo(Vector2  pickUp, bool andVert, bool finalDestination)
        {
            _moveTo = pickUp;

            _finalDest = finalDestination;

            if (finalDestination)
            {
                _moving = true;
            }

            if (andVert)
            {
                _movingVert = true;
            }
        }

        public void WarpTo(Vector2 position)
        {
            tsObj.WarpToPosition(position, 0);
        }

        public void WarpToX(Vector2 position)
        {
            // Keeps the original spawn's Y and takes only X from the argument; the overload below
            // takes Y from its second argument instead.
            Vector2 warp = _originalSpawn;
            warp.X = position.X;

            tsObj.WarpToPosition(warp, 0);
        }

        public void WarpToX(Vector2 to, Vector2 from)
        {
            Vector2 warp = from;
            warp.X = to.X;

            tsObj.WarpToPosition(warp, 0);
        }

        public void MoveUp()
        {
            _movingVert = true;
            _vertDirection = -1;
        }

        public void MoveDown()
        {
            _movingVert = true;
            _vertDirection = 1;
        }

        public void ChooseDirection()
        {
            Random rand = new Random();
            // Next(1, 3) yields 1 or 2; a 2 becomes -1 and sets FlipX.
            _direction = rand.Next(1, 3);

            if (_direction != 1)
            {
                _direction = -1;

                if (!tsObj.FlipX)
                {
                    tsObj.FlipX = true;
                }
            }
            else
            {
                tsObj.FlipX = false;
            }
        }

        public void SetDirection(int dir)
        {
            // The value is used as a step multiplier and only -1 sets FlipX; for example, 2 moves
            // toward positive X at twice the speed.
            _direction = dir;

            if (dir == -1)
            {
                tsObj.FlipX = true;
            }
            else
            {
                tsObj.FlipX = false;
            }
        }

        public void SetVDirection(int dir)
        {
            _vertDirection = dir;
        }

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

    }
}
