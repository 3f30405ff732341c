/*
 * Runs a meteor shower over the arena. StartShower picks a random meteor count and spawn interval
 * and starts a timer. Each firing clones a small meteor template, the last spawn clones a big one,
 * and the firing after that stops the timer. The size reaches the nested MeteorComponent through
 * the static sm_IsBigMeteor flag, which the component copies during registration, so the flag must
 * be set before Register. Each meteor falls every tick and tests nearby players every eighth tick.
 * On reaching its ground line, or on touching a player if it is small, it plays a smash animation
 * and shakes the cameras, then deletes itself when the animation stops.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using GarageGames.Torque.XNA;
using GarageGames.Torque.Util;

using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

using GarageGames.Torque.Materials;

using GarageGames.Torque.PlatformerFramework;

using PickupObjects;
using Packages;
using BelraDor;
using BelraDor.Player;
using BelraDor.GUI;
using Game = BelraDor.Game;

namespace EnvEffects
{
    public class MeteorShower
    {
        /// <summary>
        /// Size of the meteor about to be registered; read once in MeteorComponent._OnRegister.
        /// </summary>
        protected static bool sm_IsBigMeteor;
        /// <summary>
        /// Spawns left. It drops by one on every timer firing, including the firing that stops the
        /// timer.
        /// </summary>
        protected static int sm_MeteorCount;
        protected static MBTimer sm_SpawnTimer;

        [TorqueXmlSchemaType]
        private class MeteorComponent : TorqueComponent, ITickObject
        {
            /// <summary>
            /// Player contact is tested once every m_ProcessDelay ticks; movement happens every
            /// tick.
            /// </summary>
            protected int m_ProcessDelay = 8;
            protected int m_CurProcessDelay = 0;

            protected float _contactRange;
            protected float _speedX;
            protected float _speedY;
            protected float _maxSpeed;
            protected float _minSpeed;

            protected bool _isSmashing;
            protected bool _isBigMeteor;

            /// <summary>
            /// Y position at which the meteor stops falling and smashes: 30 for small meteors, 0
            /// for big ones.
            /// </summary>
            protected int ground_limit;

            protected T2DSceneObject meteorObject = null;
            protected T2DAnimatedSprite meteorSprite = null;

            public override void CopyTo(TorqueComponent obj)
            {
                base.CopyTo(obj);
            }

            public virtual void ProcessTick(Move move, float elapsed)
            {
                ArenaPlatform.Arena.checkArenaLoop(meteorObject);

                // Three states: falling above the ground line, smashing while the animation plays,
                // and reaching the ground, which starts the smash.
                if ((int)meteorObject.Position.Y < ground_limit && !_isSmashing)
                {
                    meteorObject.Position = new Vector2(meteorObject.Position.X + _speedX, meteorObject.Position.Y + _speedY);
                    m_CurProcessDelay++;
                    // With a delay of 8, ticks 1 to 7 return here, and the eighth resets the
                    // counter and tests contact.
                    if (m_CurProcessDelay < m_ProcessDelay) { return; }
                    m_CurProcessDelay = 0;

                    _castPlayerContact();
                }
                else if (_isSmashing)
                {
                    // When the smash animation ends, the owner is marked for deletion.
                    if (!meteorSprite.IsAnimationPlaying)
                    { _remove(); }
                }
                else
                {
                    _playSmashAnimation();
                }
            }

            public virtual void InterpolateTick(float k)
            { }

            protected void _castPlayerContact()
            {
                List<TorqueObject> _players = Game.Instance.Players;

                foreach (MBBaseController _controller in _players)
                {
                    if (!_controller.MovementLock)
                    {
                        foreach (MBBasePlayer _player in _controller.Movers)
                        {
                            float distance = Vector2.Distance(meteorObject.Position, _player.Actor.Position);

                            if (distance <= _contactRange)
                            {
                                // The vector points from the player to the meteor, and normalizing
                                // keeps the sign of X. A negative X means the meteor is left of
                                // the player, so false is passed; otherwise true. Big meteors pass
                                // 10 instead of 5.
                                Vector2 vectorPos = this.meteorObject.Position - _player.Actor.Position;
                                vectorPos.Normalize();

                                if (!_isBigMeteor)
                                {
                                    if (vectorPos.X < 0)
                                    {
                                        _player.ObjectHitPlayer(5, false);
                                    }
                                    else
                                    {
                                        _player.ObjectHitPlayer(5, true);
                                    }
                                }
                                else
                                {
                                    if (vectorPos.X < 0)
                                    {
                                        _player.ObjectHitPlayer(10, false);
                                    }
                                    else
                                    {
                                        _player.ObjectHitPlayer(10, true);
                                    }
                                }
                                // Only small meteors smash on contact. A big meteor keeps falling
                                // and can hit the same player again on later checks until it
                                // reaches the ground.
                                if (!_isBigMeteor)
                                { _playSmashAnimation(); }
                            }
                        }
                    }
                }
            }

            protected void _playSmashAnimation()
            {
                // Set first so that later ticks stop moving the meteor and only wait for the
                // animation to finish.
                _isSmashing = true;

                T2DAnimationData smashInfo = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("meteor_smashAnimation");
                meteorSprite.PlayAnimation(smashInfo);

                // Big meteors shake the cameras harder and longer: 5 and 3000 versus 0.5 and 300.
                if (!_isBigMeteor)
                { CameraMgr.ShakeCameras(0.5f, 300); }
                else
                { CameraMgr.ShakeCameras(5f, 3000); }
            }

            protected void _setupMeteor()
            {
                _isSmashing = false;
                
                if (!_isBigMeteor)
                {
                    ground_limit = 30;
                    _contactRange = 25.0f;
                }
                else
                {
                    ground_limit = 0;
                    _contactRange = 60.0f;
                }

                float xPos;

                // Small meteors start at a random X from -400 to 400 at Y -85; big ones start at X
                // -100 or 300 at Y -120.
                if (!_isBigMeteor)
                {
                    xPos = TorqueUtil.GetFastRandomFloat(-400.0f, 400.0f);
                    meteorObject.Position = new Vector2(xPos, -85);
                }
                else
                {
                    int direction = TorqueUtil.GetFastRandomInt(0, 2);
                    if (direction > 0)
                    { xPos= -100; }
                    else
                    { xPos= 300; }

                    meteorObject.Position = new Vector2(xPos, -120);
                }
            }

            protected void _determineSpeed()
            {
                _minSpeed = 1.0f;
                _maxSpeed = 4.0f;

                // Small meteors fall 1 to 4 units per tick over 115 units, taking 29 to 115 ticks.
                // Big ones fall 0.5 to 2 units over 120 units, taking 60 to 240 ticks.
                if (!_isBigMeteor)
                {
                    _speedY = TorqueUtil.GetFastRandomFloat(_minSpeed, _maxSpeed);
                    _speedX = TorqueUtil.GetFastRandomFloat(-2.0f, 2.0f);
                }
                else
                {
                    _speedY = TorqueUtil.GetFastRandomFloat(_minSpeed/2, _maxSpeed/2);
                    _speedX = TorqueUtil.GetFastRandomFloat(-1.0f, 1.0f);
                }
                // The sprite is mirrored when the meteor drifts right.
                if (_speedX > 0)
                { meteorObject.FlipX = true; }
            }
            
            protected void _remove()
            {
                Owner.MarkForDelete = true;
            }

            protected override bool _OnRegister(TorqueObject owner)
            {
                // Copies the static size flag that the spawn handler sets just before Register.
                // Setup and speed depend on this flag, so they run after it is read.
                _isBigMeteor = sm_IsBigMeteor;
                meteorObject = Owner as T2DSceneObject;

                if (meteorObject is T2DAnimatedSprite)
                {
                    meteorSprite = meteorObject as T2DAnimatedSprite;
                }

                _setupMeteor();
                _determineSpeed();

                ProcessList.Instance.AddTickCallback(Owner, this);
                return base._OnRegister(owner);
            }
        }

        public static void StartShower()
        {
            int minCount = 20;
            int maxCount = 40;
            int minInterval = 100;
            int maxInterval = 600;
            float spawnInterval = TorqueUtil.GetFastRandomInt(minInterval, maxInterval);

            sm_MeteorCount= TorqueUtil.GetFastRandomInt(minCount, maxCount);
            sm_SpawnTimer = new MBTimer();
            sm_SpawnTimer.TimeInterval = (long)spawnInterval;
            sm_SpawnTimer.ElapsedHandler = sm_SpawnTimer_Elapsed;
            sm_SpawnTimer.StartTimer();

        }

        private static void sm_SpawnTimer_Elapsed()
        {
            // Trace with a count of 3: the first two firings clone small meteors (3, then 2), the
            // third clones the big one (1), and the fourth stops the timer (0). The count drops
            // even when cloning returns null, so a failed clone still uses up a spawn.
            if (sm_MeteorCount> 1)
            {
                T2DSceneObject newMeteor = TorqueObjectDatabase.Instance.CloneObject<T2DSceneObject>("SmallMeteorTemplate");
                if (newMeteor != null)
                {
                    sm_IsBigMeteor = false;
                    TorqueObjectDatabase.Instance.Register(newMeteor);
                }
            }
            else if (sm_MeteorCount== 1)
            {
                T2DSceneObject newMeteor = TorqueObjectDatabase.Instance.CloneObject<T2DSceneObject>("BigMeteorTemplate");
                if (newMeteor != null)
                {
                    sm_IsBigMeteor = true;
                    TorqueObjectDatabase.Instance.Register(newMeteor);
                }
            }
            else if (sm_MeteorCount== 0)
            {
                sm_SpawnTimer.StopTimer();
            }
            sm_MeteorCount--;
        }
    }
}
