/*
 * A carryable, bomb-like actor that can be picked up, dropped, thrown, made to explode and
 * respawned. It registers itself in the game's PickupObjects list and snapshots its size and
 * gravity so that _respawn can restore them after Explode changes them. Physics runs through three
 * custom states (on ground, in air, dead), and each of them calls the arena loop check.
 * PuObjectAnimationManager drives the visible state: ExplodeState waits for the explode animation
 * to end and then respawns the object or, if respawn is off, runs the Castle Bomb referee handling
 * and deletes it. An optional countdown pairs a one-shot explode timer with a one-second ticker
 * that updates an on-screen label.
 */
using System;

using Microsoft.Xna.Framework;

using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Util;
using GarageGames.Torque.MathUtil;


using GarageGames.Torque.GUI;
using GarageGames.Torque.PlatformerFramework;
using BelraDor.GUI;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Materials;
using Game = BelraDor.Game;



namespace PickupObjects
{
	/// <summary>
	/// Actor component for pickups; the subclass TossObject changes the drop into a toss.
	/// </summary>
	[TorqueXmlSchemaType]
	public class PickupObject : ActorComponent
	{
		//This object is place into your scenegraph to create a function component.
    
        protected T2DAnimationData _spawnAnim;
        protected T2DAnimationData _inAirAnim;
        protected T2DAnimationData _rollingAnim;
		protected T2DAnimationData _explodeAnim;
		
		/// <summary>
		/// An empty string means no team holds the object; _respawn resets it to this.
		/// </summary>
		protected string _holderTeam = "";
		
		/// <summary>
		/// Set at the end of _respawn and cleared when the spawn animation finishes; while it is
		/// set, the dead state holds velocity at zero and does nothing else.
		/// </summary>
		protected bool _spawning = false;
		/// <summary>
		/// True while mounted on a collector and also while exploding, because Explode sets it;
		/// jump, fall and drop animation states return "idle" whenever it is set.
		/// </summary>
		protected bool _isHeld = false;
		protected bool _isExploding = false;
		protected bool _canExplode = false;
		protected bool _canExplodeOnPlayer = false;
		protected bool _canHitPlayer = false;
		protected bool _canRoll = false;
		protected bool _isRolling = false;
		protected bool _tossedRight = false;
		protected bool _hasTimer = false;
		protected bool _isWeapon = false;
        
        /// <summary>
        /// Interval handed to ExplodeTimer; the countdown label always starts at 5 whatever this
        /// value is.
        /// </summary>
        protected long _explodeTime = 0;
		protected uint _explodeRadius = 0;
		/// <summary>
		/// Explode overwrites this with its argument and uses it as both width and height of the
		/// actor.
		/// </summary>
		protected uint _explosionSize = 30;
		/// <summary>
		/// Captured in _OnRegister and restored in _respawn, because Explode sets gravity to zero.
		/// </summary>
		protected float _originalGravity = 0;
		protected int _rollBackCountdown = 5;

		/// <summary>
		/// Captured in _OnRegister so _respawn can undo the square resize made by Explode.
		/// </summary>
		protected Vector2 _originalSize;
		
		protected Packages.MBTimer ExplodeTimer;
		protected Packages.MBTimer ExplodeTicker;
		/// <summary>
		/// Remaining countdown in the same units as the ticker interval; the label shows it divided
		/// by 1000.
		/// </summary>
		protected double _bombTime = 0;
		/// <summary>
		/// Created hidden in _OnRegister; Explode and the timer methods use it without a null
		/// check, so they need registration to have happened first.
		/// </summary>
		protected GUIText bombCounter;
		protected float _prevYPosition;


		/// <summary>
		/// Only platforms get the actor collision response; every other object gets a null resolve
		/// delegate, so hitting a player or another pickup produces no physical response here.
		/// </summary>
		public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
		{ 
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType))
            {
                resolve = base.ResolveActorCollision;
            }
            else
            {
                resolve = null;
            }
		}
		
		/// <summary>
		/// Clears the held flag, detaches from the carrier and lifts the object clear, then enters
		/// "drop" and re-applies the state name the base animation manager reports as current.
		/// </summary>
		public virtual void ResolveDrop(ActorComponent HolderObject)
		{
			_isHeld = false;
			_dismountObject();
			FSM.Instance.SetState(_animationManager, "drop");
			FSM.Instance.SetState(_animationManager, base.AnimationManager.CurrentState.StateName);
		}
		
		/// <summary>
		/// Stops all movement and clears the ground link so no ground physics carries over while
		/// mounted; the object then rides 0.9 units above the collector (negative Y is up) and
		/// turns with it through InheritMountFlip.
		/// </summary>
		public virtual void ObjectCollected(T2DSceneObject i_Collector)
		{
			_isHeld = true;
			
			_canExplode = false;
			_canRoll = false;
			_isRolling = false;
			
			HorizontalStop();
			_moveLeft = false;
			_moveRight = false;
			_moveSpeed = Vector2.Zero;
			
			_groundObjectComponent = null;
			_onGround = false;
			
			Vector2 mountOffset = new Vector2(0,-0.9f);
			_actor.Mount(i_Collector, "", mountOffset, 0, false);
			_actor.InheritMountFlip = true;
			
			FSM.Instance.SetState(_animationManager, "idle");
		}
		
		/// <summary>
		/// Hook called on every physics update while on the ground; it does nothing here.
		/// </summary>
		public virtual void LandedOnGround()
		{
			
		}
		
		/// <summary>
		/// Switches the animation to the drop state, which plays InAirAnim.
		/// </summary>
		public virtual void FallingInAir()
		{
			FSM.Instance.SetState(_animationManager, "drop");
		}
		
		/// <summary>
		/// Raises the position by half the current height before resizing, freezes all motion and
		/// gravity, and turns collisions off so the enlarged square does not collide. Example: size
		/// 30 (the value used when the countdown runs out) is below 40 and gives the light shake
		/// (1f, 500), while 40 or more gives the heavy shake (10f, 4000).
		/// </summary>
		public virtual void Explode(uint explodeSize)
		{
			_isExploding = true;
			bombCounter.Visible = false;
			_actor.Position = new Vector2(_actor.Position.X, _actor.Position.Y - (_actor.Size.Y/2));
			_explosionSize = explodeSize;
			_gravity = 0f;
			_actor.Physics.Velocity = Vector2.Zero;
			_actor.Physics.VelocityX = 0f;
			
			HorizontalStop();
			_moveLeft = false;
			_moveRight = false;
			_moveSpeed = Vector2.Zero;
			
			// Need to set the size 
			_actor.Size = new Vector2(explodeSize, explodeSize);
			_actor.CollisionsEnabled = false;
			_inheritedVelocity = Vector2.Zero;
			
			_isHeld = true;
			
			FSM.Instance.SetState(_animationManager, "explode");
			
			_canExplode = false;
			_canExplodeOnPlayer = false;
			_canRoll = false;
			if (explodeSize < 40) 
			{
				BelraDor.GUI.CameraMgr.ShakeCameras(1f, 500);
			}
			else
			{
				BelraDor.GUI.CameraMgr.ShakeCameras(10f, 4000);
			}
		}
		
		/// <summary>
		/// Empty hook for subclasses.
		/// </summary>
		protected virtual void showDistortion() 
		{
		}
		
		/// <summary>
		/// isObjectRight true gives dir -1, so the object flies toward negative X. Worked example:
		/// with isObjectRight true, the physics velocity becomes (-1000, -2000), an upward launch,
		/// and the inherited velocity becomes (-10000, +10000).
		/// </summary>
		public virtual void ThrowBomb(bool isObjectRight)
		{
			_onGround = false;
			
			float dir = 0;
			if(isObjectRight)
			{
				dir = -1.0f;
			}
			else
			{
				dir = 1.0f;
			}
			
			_actor.Physics.VelocityY = -2000;
			_moveSpeed = Vector2.Zero;
			
			_actor.Physics.VelocityX = 1000*dir;
			
			_inheritedVelocity = Vector2.Zero;
			
			_inheritedVelocity.X = _inheritedVelocity.X + 10000*dir;
			_inheritedVelocity.Y = _inheritedVelocity.Y + 10000;
		}
		
		/// <summary>
		/// After the object leaves the mount, warps it 6 units up so it starts clear of the
		/// carrier.
		/// </summary>
		protected virtual void _dismountObject()
		{
			base.SceneObject.Dismount();
			
			base.SceneObject.WarpToPosition(new Vector2(base.SceneObject.Position.X , base.SceneObject.Position.Y - 6), 0f);
		}
		
		#region Accessors
		/// <summary>
		/// The setter rejects cycling animations, because SpawnState moves on only when the
		/// animation stops playing; a looping spawn animation would never end.
		/// </summary>
		public T2DAnimationData SpawnAnim
		{
			get
			{
                return _spawnAnim;
			}
			set
			{
				if(value != null)
				{
					Assert.Fatal(!value.AnimationCycle, "SpawnAnim should not cycle. Specify an animation that doesn't cycle.");
				}
				_spawnAnim = value;
			}
		}
		
		public T2DAnimationData InAirAnim
		{
			get
			{
                return _inAirAnim;
			}
			set
			{
                _inAirAnim = value;
			}
		}
		
		public T2DAnimationData RollingAnim
		{
			get
			{
				return _rollingAnim;
			}
			set
			{
				_rollingAnim = value;
			}
		}
		
		/// <summary>
		/// Must not cycle for the same reason: ExplodeState respawns or deletes the object only
		/// after this animation stops.
		/// </summary>
		public T2DAnimationData ExplodeAnim
		{
			get
			{
                return _explodeAnim;
			}
			set
			{
				if(value != null)
				{
					Assert.Fatal(!value.AnimationCycle, "ExplodeAnim should not cycle. Specify an animation that doesn't cycle.");
				}
				_explodeAnim = value;
			}
		}
		
		/// <summary>
		/// Exposes the actor's push force under another name.
		/// </summary>
		public float Strength
		{
			get
			{
				return _pushForce;
			}
			set
			{
				_pushForce = value;
			}
		}
		
		public string HolderTeam
		{
			get
			{
				return _holderTeam;
			}
			set
			{
				_holderTeam = value;
			}
		}
		
		public bool IsWeapon
		{
			get
			{
				return _isWeapon;
			}
			set
			{
				_isWeapon = value;
			}
		}
        
        public bool IsHeld
		{
			get
			{
				return _isHeld;
			}
			set
			{
                _isHeld = value;
            }
		}
		
		public bool TossedRight
		{
			get
			{
				return _tossedRight;
			}
			set
			{
                _tossedRight = value;
            }
		}
        
        public bool CanExplode
		{
			get
			{
				return _canExplode;
			}
			set
			{
                _canExplode = value;
            }
		}
		
		/// <summary>
		/// Read-only; Explode sets it, and _respawn and _OnRegister clear it.
		/// </summary>
		public bool IsExploding
		{
			get
			{
				return _isExploding;
			}
		}
        
        public bool CanExplodeOnPlayer
		{
			get
			{
				return _canExplodeOnPlayer;
			}
			set
			{
                _canExplodeOnPlayer = value;
            }
		}
        
        public bool CanHitPlayer
		{
			get
			{
				return _canHitPlayer;
			}
			set
			{
                _canHitPlayer = value;
            }
		}
        
        public bool CanRoll
		{
			get
			{
				return _canRoll;
			}
			set
			{
                _canRoll = value;
            }
		}
        
        public uint ExplosionSize
		{
			get
			{
				return _explosionSize;
			}
			set
			{
                _explosionSize = value;
            }
		}

        // value of last collider, used for castle bomb
		protected string _lastCollidedWith = null;
        /// <summary>
        /// ExplodeState compares this with "Castle" to choose where the next TossBomb spawns.
        /// </summary>
        public string LastCollidedWith
        {
			set 
			{
                _lastCollidedWith = value;
            }

			get 
			{
                return _lastCollidedWith;
            }
        }

        // value of last team that attempted to change the castle
		protected string _lastHitColor = null;
        /// <summary>
        /// ExplodeState checks for "Red"; any other value, including null, sends the referee the
        /// other way.
        /// </summary>
        public string LastHitColor
        {
			set 
			{
                _lastHitColor = value;
            }

			get 
			{
                return _lastHitColor;
            }
        }
		#endregion
		
		/// <summary>
		/// Each call creates new timer objects and overwrites the fields, without stopping timers
		/// started earlier. The ticker then steps the label from "5" down by one every 1000
		/// (5000/1000 = 5, then 4, and so on) until ExplodeTimer fires.
		/// </summary>
		protected virtual void _startExplosionTimer()
		{
			ExplodeTimer = new Packages.MBTimer();
			ExplodeTimer.TimeInterval = _explodeTime;
			ExplodeTimer.RepeatTimer = false;
			ExplodeTimer.ElapsedHandler = ExplodeTimer_Elapsed;
			ExplodeTimer.StartTimer();
			
			_bombTime = 5000;
			bombCounter.Text = (_bombTime/1000).ToString();
			bombCounter.Visible = true;
			
			ExplodeTicker = new Packages.MBTimer();
			ExplodeTicker.TimeInterval = 1000;
			ExplodeTicker.RepeatTimer = true;
			ExplodeTicker.ElapsedHandler = ExplodeTicker_Elapsed;
			ExplodeTicker.StartTimer();
		}
		
		/// <summary>
		/// Must follow _startExplosionTimer, because both timer fields are null until that method
		/// has run.
		/// </summary>
		protected virtual void _stopExplosionTimer()
		{
			ExplodeTimer.StopTimer();
			ExplodeTicker.StopTimer();
			bombCounter.Visible = false;
		}
		
		/// <summary>
		/// Stops the ticker, drops the object with itself as the holder, and explodes it at size
		/// 30, which gives the light camera shake.
		/// </summary>
		void ExplodeTimer_Elapsed()
		{
			ExplodeTicker.StopTimer();
			this.ResolveDrop(this);
			this.Explode(30);
		}
		
		/// <summary>
		/// Each tick takes 1000 off the remaining time and refreshes the label; the tick does not
		/// stop by itself.
		/// </summary>
		void ExplodeTicker_Elapsed()
		{
			_bombTime = _bombTime - 1000;
			bombCounter.Text = (_bombTime/1000).ToString();
		}
		
		// used to mark end of a throw to stop colissions with object throwing it
		protected virtual void _startReleaseTimer()
		{
			Packages.MBTimer ReleaseTimer = new Packages.MBTimer();
			ReleaseTimer.TimeInterval = 300;
			ReleaseTimer.RepeatTimer = false;
			ReleaseTimer.ElapsedHandler = ReleaseTimer_Elapsed;
			ReleaseTimer.StartTimer();
		}
		
		protected virtual void ReleaseTimer_Elapsed()
		{
		}
		
		/// <summary>
		/// Uses the base death handling, then adds upward velocity equal to the jump force.
		/// </summary>
		protected override void _die(float damage, T2DSceneObject sourceObject)
		{
			base._die(damage, sourceObject);

            //add a little hop
            _actor.Physics.VelocityY = -_jumpForce;
		}
		
		/// <summary>
		/// Does nothing if respawn is disallowed; ExplodeState relies on this when it checks
		/// AllowRespawn afterwards.
		/// </summary>
		protected override void _respawn()
		{
			if(!_allowRespawn)
			{
                return;
			}

			_actor.FlipX = false;
			
			_actor.Size = _originalSize;
            _actor.Physics.Velocity = Vector2.Zero;
            _moveSpeed = Vector2.Zero;
            _inheritedVelocity = Vector2.Zero;
            FSM.Instance.SetState(_animationManager, "spawn");
            
			// Objects with a FlagObject component keep their place and stay in the spawn state;
			// all others move to a spawn point and go straight to idle.
			if (base.SceneObject.Components.FindComponent<FlagObject>() == null) 
			{
				
				Vector2 pt = Game.Instance.respawnMgr.getNextBombSpawnPoint();
				
				// Vector2.Zero from the spawn manager means no point is available, so the previous
				// RespawnPosition is reused.
				if (pt != Vector2.Zero) 
				{
					base.RespawnPosition = pt;
				}
				
				_actor.WarpToPosition(base.RespawnPosition, _actor.Rotation);
				
				FSM.Instance.SetState(_animationManager, "idle");
			}

			_alive = true;
			_health = _maxHealth;
			
			_gravity = _originalGravity;
			
			_isHeld = false;
			_isExploding = false;
			_actor.CollisionsEnabled = true;
			_holderTeam = "";
			
			// Cleared by SpawnState when the spawn animation stops.
			_spawning = true;
			_isRolling = false;
		}
		
		/// <summary>
		/// Called by SpawnState: turns collisions back on and adds the player object type to the
		/// scene object's types.
		/// </summary>
		protected virtual void _respawnAnimFinished()
		{
			_spawning = false;
			_actor.CollisionsEnabled = true;
			_actor.SetObjectType(PlatformerData.PlayerObjectType, true);
		}
		
		/// <summary>
		/// Registers the custom physics states under the names "onGround", "inAir" and "dead".
		/// </summary>
		protected override void _registerPhysicsStates()
		{
            base._registerPhysicsStates();

            FSM.Instance.RegisterState<PuObjectOnGroundState>(this, "onGround");
			FSM.Instance.RegisterState<PuObjectInAirState>(this, "inAir");
			FSM.Instance.RegisterState<PuObjectDeadState>(this, "dead");
		}
		
		/// <summary>
		/// Replaces the default manager so the pickup states below are used.
		/// </summary>
		protected override void _createAnimationManager()
		{
			_animationManager = new PuObjectAnimationManager(this);
		}

        /// <summary>
        /// If base registration fails it returns false before anything is added. Size and gravity
        /// are read only after the base has set them up; _respawn restores these snapshots.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;
            Game.Instance.PickupObjects.Add(this);
            SceneObject.SetObjectType(PlatformerData.PickupObjectType, true);
            this.SceneObject.Physics.ProcessCollisionsAtRest = true;
            _originalSize = _actor.Size;
            _originalGravity = _gravity;
            bombCounter = new GUIText();
            bombCounter.Visible = false;
			_isExploding = false;
            bombCounter.Position = SceneObject.Position;
            return true;
        }

        /// <summary>
        /// Leaves the game list before the base unregisters.
        /// </summary>
        protected override void _OnUnregister()
        {
            Game.Instance.PickupObjects.Remove(this);
            base._OnUnregister();
        }
		
		/// <summary>
		/// Only these properties carry over to the copy; other flags such as IsWeapon or HolderTeam
		/// keep their field defaults. SpawnAnim and ExplodeAnim go through their setters, so the
		/// non-cycling asserts run again on the copy.
		/// </summary>
		public override void CopyTo(TorqueComponent obj)
		{
			base.CopyTo(obj);
			PickupObject puObj = (PickupObject)obj;
			puObj.Info = base.Info;
			puObj.InAirAnim = this.InAirAnim;
			puObj.ExplodeAnim = this.ExplodeAnim;
			puObj.SpawnAnim = this.SpawnAnim;
			puObj.RollingAnim = this.RollingAnim;
			puObj.Strength = this.Strength;
			puObj.ExplosionSize = this.ExplosionSize;
			puObj.Gravity = base.Gravity;
			puObj.LastCollidedWith = this.LastCollidedWith;
			puObj.LastHitColor = this.LastHitColor;
		}
		
        // If derived from PuObjectOnGroundState, it *must* restore member data from a clone of a PuObjectOnGroundState
        // in the Copy function.
        protected class PuObjectOnGroundState : ActorComponent.OnGroundState
        {
            /// <summary>
            /// Runs base physics first, then the arena wrap check, then calls LandedOnGround on
            /// every update while the object stays on the ground.
            /// </summary>
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
				
                base.UpdatePhysics(actor, elapsed);

				// for Arena - centers on Level One if player makes it off the screen
				ArenaPlatform.Arena.checkArenaLoop(actor.SceneObject);
				
                PickupObject puActor = actor as PickupObject;
				if (puActor == null)
                    return;
                
                puActor.LandedOnGround();
            }
        }

        // This class takes over when the player has left the ground (e.g. jumped) and is in the air.
        // If derived from PuObjectInAirState, it *must* restore member data from a clone of a PuObjectInAirState
        // in the Copy function.
        protected class PuObjectInAirState : ActorComponent.InAirState
        {
            /// <summary>
            /// Adds only the arena wrap check to the base in-air physics.
            /// </summary>
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
				
                base.UpdatePhysics(actor, elapsed);
                // for Arena - centers on Level One if player makes it off the screen
				ArenaPlatform.Arena.checkArenaLoop(actor.SceneObject);
            }
        }


        // If derived from PuObjectDeadState, it *must* restore member data from a clone of a PuObjectDeadState
        // in the Copy function.
        protected class PuObjectDeadState : ActorComponent.DeadState
        {
            /// <summary>
            /// Replaces the base dead physics instead of extending it. The arena check runs before
            /// the type check, so it also runs for non-pickup actors.
            /// </summary>
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                // for Arena - centers on Level One if player makes it off the screen
				ArenaPlatform.Arena.checkArenaLoop(actor.SceneObject);

                PickupObject puActor = actor as PickupObject;
                
                if (puActor == null)
                {
                    return;
                }
                
                // No need to do anything, the animation manager will handle the respawn logic.
                if (puActor._spawning)
                {
                	puActor._actor.Physics.Velocity = Vector2.Zero;
                	return;
                }
                
                // A hidden sprite with lives left starts the respawn; the gravity step below still
                // runs in that same update.
                if (!puActor.AnimatedSprite.Visible && puActor.Lives > 0)
                {
					puActor._respawn();
				}

                puActor._actor.Physics.VelocityX = 0f;
                // Gravity is applied by hand, for example gravity 100 over elapsed 0.016 adds 1.6
                // to VelocityY in one update.
                puActor._actor.Physics.VelocityY += actor.Gravity * elapsed;
            }

            /// <summary>
            /// Leaves for "inAir" once the actor is alive and no longer spawning; returning null
            /// keeps the dead state.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                PickupObject puActor = obj as PickupObject;
                if (puActor.Alive && !puActor._spawning)
                    return "inAir";
                else
                    return null;
            }
        }

        #region AnimationManager
        /// <summary>
        /// Holds a typed reference to the pickup so the states can reach its protected fields.
        /// </summary>
        public class PuObjectAnimationManager : ActorAnimationManager
        {
            PickupObject _actorComponent;
            
            public PuObjectAnimationManager(PickupObject actorComponent)
                : base(actorComponent)
            {
                _actorComponent = actorComponent;
            }


            /// <summary>
            /// Registers the pickup's own animation states and makes "idle" the starting state.
            /// </summary>
            protected override void _registerAnimStates()
            {
                base._registerAnimStates();

                FSM.Instance.RegisterState<IdleState>(this, "idle");
                FSM.Instance.RegisterState<JumpState>(this, "jump");
                FSM.Instance.RegisterState<FallState>(this, "fall");
                FSM.Instance.RegisterState<SpawnState>(this, "spawn");
                FSM.Instance.RegisterState<DropState>(this, "drop");
                FSM.Instance.RegisterState<ExplodeState>(this, "explode");
                _currentState = FSM.Instance.GetState(this, "idle");
            }

            // If you override any animSM state classes, you must restore any member data inside the Copy functions.
            
            #region States
            
            public class IdleState : ActorAnimationManager.IdleState
            {
                /// <summary>
                /// Turns off the animation manager's sound events while idle; Exit turns them back
                /// on.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    // Tell the actor not to change it's own animations
                    PuObjectAnimationManager pAnim = obj as PuObjectAnimationManager;
                    if (pAnim._actorComponent == null)
                        return;

                    pAnim._actorComponent._useAnimationManagerSoundEvents = false;
                }

                /// <summary>
                /// Stays in the state when no component is attached, and otherwise uses the base
                /// transitions.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    PuObjectAnimationManager pAnim = obj as PuObjectAnimationManager;
                    if (pAnim._actorComponent == null)
                    {
                        return null;
                    }
                    
                    return base.Execute(obj);
                }
                

                public override void Exit(IFSMObject obj)
                {
                    base.Exit(obj);

                    // Tell the actor it can change it's own animations
                    PuObjectAnimationManager pAnim = obj as PuObjectAnimationManager;
                    if (pAnim._actorComponent == null)
                        return;

                    pAnim._actorComponent._useAnimationManagerSoundEvents = true;
                }
            }
            
            public class JumpState : ActorAnimationManager.JumpState
            {
                /// <summary>
                /// The base result is discarded. Checks run in this order: held, dead, climbing
                /// (chosen by the sign of vertical move speed), airborne, then ground. Example: in
                /// the air with VelocityY -50 it returns null and stays in jump; with +50 it goes
                /// to "fall".
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    PuObjectAnimationManager pAnim = obj as PuObjectAnimationManager;
                    if (pAnim._actorComponent == null)
                    {
                        return null;
                    }

                    // Always go to idle state first, idle state will take care of other state transitions.
                    if (pAnim._actorComponent.IsHeld)
					{
						return "idle";
					}
                        

                    if (!pAnim._actorComponent._alive)
                    {
                        return "die";
                    }

                    if (pAnim._actorComponent._Climbing)
                    {
                        if (pAnim._actorComponent._moveSpeed.Y < 0)
                        {
                            return "climbUp";
                        }
                        else if (pAnim._actorComponent._moveSpeed.Y > 0)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }
                    
                    // Check to see if we've left the ground.
                    if (!pAnim._actorComponent._onGround)
                    {
                        if (pAnim._actorComponent._actor.Physics.VelocityY > 0)
                            return "fall";
                        else
                            return null;
                    }
                    else
                    {
                        // Check only for special states.
						if ((pAnim._actorComponent._moveLeft || pAnim._actorComponent._moveRight))
						{
                            // We're moving on the ground, use the run state.
                            return "run";
						}
						else
						{
                            return "idle";
						}
                    }
                }
            }
            
            public class FallState : ActorAnimationManager.FallState
            {
                /// <summary>
                /// The base result is discarded and there is no ground or velocity check, so any
                /// alive, unheld, non-climbing object leaves fall on the first Execute.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);
                    
                    PuObjectAnimationManager pAnim = obj as PuObjectAnimationManager;
                    if (pAnim._actorComponent == null)
                    {
                        return null;
                    }

                    // Always go to idle state first, idle state will take care of other state transitions.
                    if (pAnim._actorComponent.IsHeld)
					{
						return "idle";
					}
                        

                    if (!pAnim._actorComponent._alive)
                    {
                        return "die";
                    }

                    if (pAnim._actorComponent._Climbing)
                    {
                        if (pAnim._actorComponent._moveSpeed.Y < 0)
                        {
                            return "climbUp";
                        }
                        else if (pAnim._actorComponent._moveSpeed.Y > 0)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }

                    // always fallback to idle
                    return "idle";
                }
            }
            
            public class SpawnState : ActorAnimationManager.AnimationState
            {

                /// <summary>
                /// Plays SpawnAnim at once unless a transition is already in progress.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    PuObjectAnimationManager tAnim = obj as PuObjectAnimationManager;
                    if (tAnim._actorComponent == null)
                        return;

                    tAnim._transitioningTo = tAnim._actorComponent.SpawnAnim;

                    if (!tAnim._transitioning)
                        tAnim._playAnimation(tAnim._transitioningTo);
                }

                /// <summary>
                /// Waits for the spawn animation to stop, then restores collisions, clears
                /// _spawning and goes to idle.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    PuObjectAnimationManager pAnim = obj as PuObjectAnimationManager;
                    if (!pAnim._actorComponent._animatedSprite.IsAnimationPlaying)
                    {
                        pAnim._actorComponent._respawnAnimFinished();
                        pAnim._actorComponent._spawning = false;
                        return "idle";
                    }

                    return null;
                }
            }
            
            public class DropState : ActorAnimationManager.AnimationState
            {
                
                /// <summary>
                /// Uses InAirAnim for the drop state.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    PuObjectAnimationManager pAnim = obj as PuObjectAnimationManager;
                    if (pAnim._actorComponent == null)
                        return;

                    pAnim._transitioningTo = pAnim._actorComponent.InAirAnim;

                    if (!pAnim._transitioning)
                        pAnim._playAnimation(pAnim._transitioningTo);
                }

                /// <summary>
                /// Leaves for idle once the object is picked up again or reaches the ground.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    PuObjectAnimationManager pAnim = obj as PuObjectAnimationManager;
                    
                    if (pAnim._actorComponent.IsHeld)
					{
						return "idle";
					}
						
					if (pAnim._actorComponent.OnGround)
					{
						return "idle";
					}

                    return null;
                }
            }
            
            public class ExplodeState : ActorAnimationManager.AnimationState
            {
                
                /// <summary>
                /// Plays ExplodeAnim at once unless a transition is already in progress.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    PuObjectAnimationManager pAnim = obj as PuObjectAnimationManager;
                    if (pAnim._actorComponent == null)
                        return;

                    pAnim._transitioningTo = pAnim._actorComponent.ExplodeAnim;

                    if (!pAnim._transitioning)
                        pAnim._playAnimation(pAnim._transitioningTo);
                }

                /// <summary>
                /// Adds up Game.Instance.Time and wraps to 0 after it passes 1.
                /// </summary>
                double _alphaFrame = 0;
                
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    PuObjectAnimationManager pAnim = obj as PuObjectAnimationManager;

					_alphaFrame = _alphaFrame + Game.Instance.Time;

					if (_alphaFrame > 1) 
					{
						_alphaFrame = 0;
					}

                    // When the explosion animation ends, _respawn runs first. If respawn is
                    // disallowed the object is deleted, and in Castle Bomb mode the object named
                    // "TossBombCP" first triggers a new TossBomb.
                    if (!pAnim._actorComponent._animatedSprite.IsAnimationPlaying)
                    {
                    	pAnim._actorComponent._respawn();

                    	if (!pAnim._actorComponent.AllowRespawn) 
                    	{
	                    	// redo task for team analysis so multiple players can try it
	                    	
	                    	if (Game.Instance.GetActiveGameMode == "Castle Bomb" && pAnim._actorComponent.SceneObject.Name == "TossBombCP") 
	                    	{
		                    	if (pAnim._actorComponent._lastCollidedWith == "Castle") 
		                    	{
			                    	// reset ref in his corner
									TorqueObject refereeObject = Items.ItemSpawnManager.Instance.getSpawnPoint("Referee");
									Items.RefereeMovement referee = refereeObject.Components.FindComponent<Items.RefereeMovement>();
									
									// Example: lastHitColor "Red" warps the referee to the blue
									// warp point and walks him to red; any other value reverses
									// this. A new TossBomb is then spawned at the referee.
									if (pAnim._actorComponent._lastHitColor == "Red") 
									{
										referee.WarpTo("RefWarpBlue");
										
										referee.ChooseDirection();
										referee.MoveTo("RefWarpRed");
									}
									else 
									{
										referee.WarpTo("RefWarpRed");
										
										referee.ChooseDirection();
										referee.MoveTo("RefWarpBlue");
									}
									Items.ItemSpawnManager.Instance.ForceSpawn("TossBomb", "Referee", false);
		                    	}
		                    	else 
		                    	{
			                    	// When the last collider was not "Castle", the next TossBomb
			                    	// comes from the "Stork" spawn instead.
			                    	Items.ItemSpawnManager.Instance.ForceSpawn("TossBomb", "Stork", true);
		                    	}
	                    	}
	                    	
	                    	pAnim._actorComponent.Actor.MarkForDelete = true;
						}
						
						
					}

                    // Always stays in this state; _respawn changes the state itself through the
                    // FSM.
                    return null;
                }
            }
            #endregion
        }
        #endregion
    }
}
