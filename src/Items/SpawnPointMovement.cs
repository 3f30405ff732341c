/*
 * Flies an item spawner across the arena as a gravity-free actor component. Each tick it runs the
 * arena wrap check, slides horizontally at a fixed speed and eases vertically between its starting
 * height and a lower line. SoarDown switches to the loaded-bomb animation, picks a random side and
 * starts the descent. SoarUp starts the climb back, and Dropped switches to the empty animation.
 */
using System;

using Microsoft.Xna.Framework;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.PlatformerFramework;


namespace Items
{
    [TorqueXmlSchemaType]
    class SpawnPointMovement : ActorComponent, ITickObject
    {
        private T2DSceneObject tsObj;
        private float _direction;
        private float _xmax;
        private float _xmin;
        private float _ymin;
        private float _ymax;
        private float _speed;

        private float _soarSpeed;
        private bool _soaringUp;
        private bool _soaringDown;

        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);

            ProcessList.Instance.AddTickCallback(Owner, this);

            Gravity = 0;
            tsObj = Owner as T2DSceneObject;

            // Get yPosition and use it to set _ymax
            _ymax = tsObj.Position.Y;

            // _ymin is slightly below _ymax - a little further below in 2 player mode
            _ymin = _ymax + 30;
            // For example, a start at Y 100 gives _ymin 130, or 140 in two-player mode. At the
            // default soar speed of 0.5 per tick, the descent takes 60 or 80 ticks.
            if (BelraDor.Game.Instance.bTwoPlayerMode)
                _ymin += 10;

            _speed = 3;
            _soarSpeed = 0.5f;
            _direction = 1;

            return true;
        }

        public virtual void InterpolateTick(float elapsed)
        {
        }

        #region getters_setters
        public float Xmin
        {
            set { _xmin = value; }
            get { return _xmin; }
        }

        public float Xmax
        {
            set { _xmax = value; }
            get { return _xmax; }
        }

        public float XSpeed
        {
            set { _speed = value; }
            get { return _speed; }
        }
        
        public float SoarSpeed
        {
            set { _soarSpeed = value; }
            get { return _soarSpeed; }
        }

        #endregion
        public virtual void ProcessTick(Move move, float elapsed)
        {

            // Look for tile wrapping
            ArenaPlatform.Arena.checkArenaLoop(tsObj);

            // Move horizontally in the current direction
            Vector2 pos = tsObj.Position;
            // At the default speed of 3, with _direction at 1 or -1, X changes by 3 units every
            // tick.
            pos.X += _direction * _speed;

            // If we are soaring, soar!
            if (_soaringUp && pos.Y > _ymax)
            {
                pos.Y -= _soarSpeed;
                // The flag clears on the first tick that reaches or passes the target. The
                // position is not clamped, so it can end up to one soar step past it.
                if (pos.Y <= _ymax) _soaringUp = false;
            }

            if (_soaringDown && pos.Y < _ymin)
            {
                pos.Y += _soarSpeed;
                if (pos.Y >= _ymin) _soaringDown = false;
            }

            tsObj.Position = pos;
        }

        public void SoarUp() {
            _soaringUp = true;
            _soaringDown = false;
        }

        public void Dropped()
        {
            _idleAnim = (T2DAnimationData)TorqueObjectDatabase.Instance.FindObject("itemSpawner_nobombAnimation");
            // The state is set to idle right after _idleAnim changes, so the animation manager
            // re-enters idle with the swapped animation.
            FSM.Instance.SetState(_animationManager, "idle");
        }

        public void SoarDown()
        {
            _idleAnim = (T2DAnimationData)TorqueObjectDatabase.Instance.FindObject("itemSpawner_bombAnimation");
            FSM.Instance.SetState(_animationManager, "idle");
            _soaringDown = true;
            _soaringUp = false;

            // Random generation of left or right
            System.Random gen = new System.Random();
            // Only 1 or 2 can come back. A 2 is turned into -1 so it can multiply the speed in
            // ProcessTick, and FlipX is set to match the direction.
            _direction = gen.Next(1, 3);
            // 1 = Right, 2 = Left
            if (_direction != 1) {
                tsObj.FlipX = false;
                _direction = -1;
            }
            else {
                tsObj.FlipX = true;
            }
        }
	}
}
