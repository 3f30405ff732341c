/*
 * Drives a tornado that wanders across the arena, flinging players and loose bombs, then fades
 * away. On registration it makes its sprite material translucent and places itself at a random X
 * at Y -100 with a random heading. It then starts a one-shot lifetime timer, builds a list of
 * random Y waypoints and picks a speed. Each tick it moves sideways at a fixed rate and vertically
 * toward the current waypoint, cycling through the list, and every eighth tick it throws anything
 * in range away from itself. When the timer fires, contact is switched off, the tornado fades out,
 * and it marks itself for deletion.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Packages;
using ArenaPlatform;

using GarageGames.Torque.XNA;
using GarageGames.Torque.Util;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.MathUtil;

using GarageGames.Torque.Materials;

using GarageGames.Torque.PlatformerFramework;

using PickupObjects;
using BelraDor;
using BelraDor.GUI;
using BelraDor.Player;
using Game = BelraDor.Game;

namespace EnvEffects
{
    [TorqueXmlSchemaType] 
    public class TornadoObject : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Contact is tested once every m_ProcessDelay ticks; movement and fading happen every
        /// tick.
        /// </summary>
        protected int m_ProcessDelay = 8;
        protected int m_CurProcessDelay = 0;

        protected bool _killTornado;
        protected float _fadeSpeed;
        protected float _contactRange;
        protected float _speed;
        protected float _speedX;
        protected float _maxSpeed;
        protected float _minSpeed;
        protected bool _moveRight;

        protected int _curDestinationY;
        protected int _maxDestinationY;
        protected int _minDestinationY;
        protected int _numPoints;
        protected int _curPoint;
        protected bool _finalDestination;
        /// <summary>
        /// Target Y values visited in order and then repeated. ProcessTick indexes this list, so it
        /// must be built before the first tick.
        /// </summary>
        protected List<int> DestinationPoints;
        
        protected T2DSceneObject tornadoObject = null;

        SimpleMaterial material;

        MBTimer _durationTimer;

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        public virtual void ProcessTick(Move move, float elapsed)
        {
            ArenaPlatform.Arena.checkArenaLoop(tornadoObject);

            int targetY = DestinationPoints[_curPoint];

            // Moves down toward the target at a third of the speed, and the clamp's upper bound
            // stops at targetY instead of overshooting. With speed 2.4, a Y of 4.5 heading for 5
            // steps to 5.3 and is clamped to 5.
            if ((int)tornadoObject.Position.Y < targetY)
            {
                tornadoObject.Position = new Vector2(tornadoObject.Position.X + _speedX, tornadoObject.Position.Y + _speed / 3);
                tornadoObject.Position = new Vector2(tornadoObject.Position.X,
                        MathHelper.Clamp(tornadoObject.Position.Y, tornadoObject.Position.Y - 1, targetY));
            }
            else if ((int)tornadoObject.Position.Y > targetY)
            {
                // The same step upward, where the lower bound targetY keeps the tornado from
                // passing the waypoint.
                tornadoObject.Position = new Vector2(tornadoObject.Position.X + _speedX, tornadoObject.Position.Y - _speed / 3);
                tornadoObject.Position = new Vector2(tornadoObject.Position.X,
                        MathHelper.Clamp(tornadoObject.Position.Y, targetY, tornadoObject.Position.Y));
            }

            // Y is truncated to int, so a waypoint counts as reached when its truncated Y equals
            // targetY. The move toward the next waypoint starts on the following tick.
            if ((int)tornadoObject.Position.Y == targetY)
            {
                _curPoint++;
                // The index wraps to 0 after the last waypoint. With 3 waypoints the visiting
                // order is 0, 1, 2, 0, ...
                if (_curPoint >= DestinationPoints.Count)
                {
                    _curPoint = 0;
                }
            }

            if (_killTornado)
            {
                // Fades by _fadeSpeed each tick, so a visibility of 1 would reach 0 after 100
                // ticks at 0.01.
                tornadoObject.VisibilityLevel -= _fadeSpeed;
                if (tornadoObject.VisibilityLevel <= 0)
                {
                    _remove();
                }
            }

            // Contact checks continue while the tornado fades, but after the timer fires the
            // negative range means nothing is hit.
            m_CurProcessDelay++;
            if (m_CurProcessDelay < m_ProcessDelay)
            { return; }
            m_CurProcessDelay = 0;

            _castPlayerContact();
        }
        public virtual void InterpolateTick(float k)
        { }

        protected void _castPlayerContact()
        {
            List<TorqueObject> _players = Game.Instance.Players;
            List<PickupObject> _bombs = Game.Instance.PickupObjects;

            foreach (MBBaseController _controller in _players)
            {
                if (!_controller.MovementLock)
                {
                    foreach (MBBasePlayer _player in _controller.Movers)
                    {
                        float distance = Vector2.Distance(tornadoObject.Position, _player.Actor.Position);

                        if (distance <= _contactRange)
                        {
                            Vector2 vectorPos = this.tornadoObject.Position - _player.Actor.Position;
                            vectorPos.Normalize();

                            // A negative X means the tornado is left of the player, so false is
                            // passed; otherwise true.
                            if (vectorPos.X < 0)
                            {
                                _player.ThrowPlayer(false);
                            }
                            else
                            {
                                _player.ThrowPlayer(true);
                            }
                        }
                    }
                }
            }

            foreach (PickupObject _bombObject in _bombs)
            {
                // Bombs that are already exploding or are mounted are skipped.
                if (!_bombObject.IsExploding && !_bombObject.SceneObject.IsMounted)
                {
                    float distance = Vector2.Distance(tornadoObject.Position, _bombObject.Actor.Position);

                    if (distance <= _contactRange)
                    {
                        Vector2 vectorPos = this.tornadoObject.Position - _bombObject.Actor.Position;
                        vectorPos.Normalize();

                        if (vectorPos.X < 0)
                        {
                            _bombObject.ThrowBomb(false);
                        }
                        else
                        {
                            _bombObject.ThrowBomb(true);
                        }
                    }
                }
            }
        }
        protected void _setupTornado()
        {
            _killTornado = false;
            _fadeSpeed = 0.01f;
            _contactRange = 35.0f;
            float xPos = TorqueUtil.GetFastRandomFloat(-180.0f, 180.0f);
            // Both branches place the tornado the same way; only _moveRight differs, and it later
            // sets the sign of _speedX.
            int direction = TorqueUtil.GetFastRandomInt(0, 2);
            if (direction == 1)
            {
                _moveRight = true;
                tornadoObject.Position = new Vector2(xPos, -100);
            }
            else
            {
                _moveRight = false;
                tornadoObject.Position = new Vector2(xPos, -100);
            }
        }

        protected void _createDestinationList()
        {
            DestinationPoints = new List<int>();
            int minPoints = 3;
            int maxPoints = 8;
            _minDestinationY = -20;
            _maxDestinationY = 20;
            // Between 3 and 8 waypoints, each a random Y from -20 to 20.
            _numPoints = TorqueUtil.GetFastRandomInt(minPoints, maxPoints);

            for (int i = 0; i < _numPoints; i++)
            {
                int newY = TorqueUtil.GetFastRandomInt(_minDestinationY, _maxDestinationY);
                DestinationPoints.Add(newY);
            }
            _curPoint = 0;
        }

        protected void _determineSpeed()
        {
            _minSpeed = 1.0f;
            _maxSpeed = 3.0f;
            // One random speed gives the full horizontal step and, divided by 3, the vertical
            // step. For example, speed 3 moves the tornado 3 sideways and 1 vertically per tick.
            _speed = TorqueUtil.GetFastRandomFloat(_minSpeed, _maxSpeed);

            if (_moveRight == true)
            { _speedX = _speed; }
            else
            { _speedX = -1 * _speed; }
        }

        protected void _remove()
        {
            Owner.MarkForDelete = true;
        }

        protected void _setupTimer()
        {
            int moveTime = TorqueUtil.GetFastRandomInt(5000, 15000);

            _durationTimer = new MBTimer();
            _durationTimer.TimeInterval = moveTime;
            _durationTimer.ElapsedHandler = _durationTimer_Elapsed;
            // One-shot: the lifetime is a single random span of 5000 to 15000.
            _durationTimer.RepeatTimer = false;
            _durationTimer.StartTimer();
        }
        
        private void _durationTimer_Elapsed()
        {
            _killTornado = true;
            // Distances are never negative, so a range of -1 turns off all contact while the
            // tornado fades.
            _contactRange = -1.0f;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            tornadoObject = Owner as T2DSceneObject;
            material = null;

            // Only an animated sprite's material is made translucent and color blended; other
            // owners keep their material unchanged.
            if (tornadoObject is T2DAnimatedSprite)
            {
                material = (tornadoObject as T2DAnimatedSprite).AnimationData.Material as SimpleMaterial;
            }
            if (material != null)
            {
                material.IsTranslucent = true;
                material.IsColorBlended = true;
            }

            // _setupTornado must come before _determineSpeed, which reads _moveRight to choose the
            // sign of _speedX.
            _setupTornado();
            _setupTimer();
            _createDestinationList();
            _determineSpeed();

            ProcessList.Instance.AddTickCallback(Owner, this);
            return base._OnRegister(owner);
        }
    }
}
