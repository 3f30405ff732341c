// Stand-in for the Torque X Platformer Framework (GarageGames.Torque.PlatformerFramework): actors,
// controllers, platforms and triggers, written from the game's calls. Plain: it keeps the actor's
// state, runs its physics and animation states each tick, and moves it by its velocity. Collisions
// and triggers are not detected; the host (a test) calls the handlers, as the engine would.
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.PlatformerFramework
{
    /// <summary>The object types the game tests and sets.</summary>
    public static class PlatformerData
    {
        private static TorqueObjectType _type(string name) { return TorqueObjectDatabase.Instance.GetObjectType(name); }

        public static readonly TorqueObjectType PlayerObjectType = _type("player");
        public static readonly TorqueObjectType EnemyObjectType = _type("enemy");
        public static readonly TorqueObjectType PlatformObjectType = _type("platform");
        public static readonly TorqueObjectType LadderObjectType = _type("ladder");
        public static readonly TorqueObjectType ActorTriggerObjectType = _type("actorTrigger");
        public static readonly TorqueObjectType DamageTriggerObjecType = _type("damageTrigger");
        public static readonly TorqueObjectType CollectibleObjectType = _type("collectible");
        public static readonly TorqueObjectType CastleObjectType = _type("castle");
        public static readonly TorqueObjectType ExplodeTossObjectType = _type("explodeToss");
        public static readonly TorqueObjectType FlagTriggerType = _type("flagTrigger");
        public static readonly TorqueObjectType FloatingPlatformObjectType = _type("floatingPlatform");
        public static readonly TorqueObjectType FloorPlatformObjectType = _type("floorPlatform");
        public static readonly TorqueObjectType InvasionBaseObjectType = _type("invasionBase");
        public static readonly TorqueObjectType PickupObjectType = _type("pickup");
        public static readonly TorqueObjectType PickupTriggerType = _type("pickupTrigger");
        public static readonly TorqueObjectType TossObjectType = _type("toss");
        public static readonly TorqueObjectType WeaponObjectType = _type("weapon");
    }

    public class ActorComponent : TorqueComponent, IFSMObject
    {
        protected T2DSceneObject _actor;
        protected T2DSceneObject _sceneObject;
        protected T2DAnimatedSprite _animatedSprite;
        protected ActorAnimationManager _animationManager;
        protected ActorController _controller;
        protected TorqueComponent _groundObjectComponent;

        protected bool _alive = true;
        protected float _health = 100.0f;
        protected float _maxHealth = 100.0f;
        protected int _lives = 1;
        protected bool _allowRespawn = true;
        protected Vector2 _respawnPosition;
        protected float _damageTimeout;
        protected float _lastDamageTime = -100000.0f;
        protected float _pushForce;

        protected bool _onGround;
        protected bool _moveLeft, _moveRight, _moveUp, _moveDown;
        protected bool _jump, _jumpDown, _Jumping, _Climbing;
        protected bool _allowJumpDown = true;
        protected bool _scaleRunAnimBySpeed;
        protected bool _useAnimationManagerSoundEvents = true;
        protected Vector2 _moveSpeed;
        protected Vector2 _inheritedVelocity;
        protected float _previousTotalVelocityX;
        protected float _maxMoveSpeed = 40.0f;
        protected Vector2 _maxVelocity = new Vector2(200.0f, 200.0f);
        protected float _groundAccel = 200.0f;
        protected float _groundDecel = 200.0f;
        protected float _airAccel = 100.0f;
        protected float _airDecel = 100.0f;
        protected float _gravity = 200.0f;
        protected float _jumpForce = 100.0f;
        protected float _jumpTimeThreshold = 0.25f;
        protected float _climbUpSpeed = 20.0f;
        protected float _climbDownSpeed = 20.0f;

        protected T2DAnimationData _idleAnim, _runAnim, _jumpAnim, _fallAnim, _dieAnim, _damageAnim;

        public object Info;

        public IFSMState CurrentState { get; set; }
        public IFSMState PreviousState { get; set; }

        public T2DSceneObject Actor { get { return _actor; } }
        public T2DSceneObject SceneObject { get { return _actor; } }
        public T2DAnimatedSprite AnimatedSprite { get { return _animatedSprite; } }
        public ActorAnimationManager AnimationManager { get { return _animationManager; } }
        public ActorController Controller { get { return _controller; } set { _controller = value; } }
        public TorqueComponentContainer Components { get { return Owner.Components; } }

        public bool Alive { get { return _alive; } }
        public float Health { get { return _health; } set { _health = value; } }
        public int Lives { get { return _lives; } set { _lives = value; } }
        public bool AllowRespawn { get { return _allowRespawn; } set { _allowRespawn = value; } }
        public Vector2 RespawnPosition { get { return _respawnPosition; } set { _respawnPosition = value; } }
        public bool OnGround { get { return _onGround; } }
        public bool AllowJumpDown { get { return _allowJumpDown; } set { _allowJumpDown = value; } }
        public bool ScaleRunAnimBySpeed { get { return _scaleRunAnimBySpeed; } set { _scaleRunAnimBySpeed = value; } }
        public Vector2 MoveSpeed { get { return _moveSpeed; } set { _moveSpeed = value; } }
        public float MaxMoveSpeed { get { return _maxMoveSpeed; } set { _maxMoveSpeed = value; } }
        public Vector2 MaxVelocity { get { return _maxVelocity; } set { _maxVelocity = value; } }
        public float GroundAccel { get { return _groundAccel; } set { _groundAccel = value; } }
        public float GroundDecel { get { return _groundDecel; } set { _groundDecel = value; } }
        public float AirAccel { get { return _airAccel; } set { _airAccel = value; } }
        public float AirDecel { get { return _airDecel; } set { _airDecel = value; } }
        public float Gravity { get { return _gravity; } set { _gravity = value; } }
        public float JumpForce { get { return _jumpForce; } set { _jumpForce = value; } }
        public float ClimbUpSpeed { get { return _climbUpSpeed; } set { _climbUpSpeed = value; } }
        public float ClimbDownSpeed { get { return _climbDownSpeed; } set { _climbDownSpeed = value; } }
        public T2DAnimationData IdleAnim { get { return _idleAnim; } set { _idleAnim = value; } }
        public T2DAnimationData RunAnim { get { return _runAnim; } set { _runAnim = value; } }
        public T2DAnimationData JumpAnim { get { return _jumpAnim; } set { _jumpAnim = value; } }
        public T2DAnimationData FallAnim { get { return _fallAnim; } set { _fallAnim = value; } }
        public T2DAnimationData DieAnim { get { return _dieAnim; } set { _dieAnim = value; } }
        public T2DAnimationData DamageAnim { get { return _damageAnim; } set { _damageAnim = value; } }

        public virtual void MoveLeft() { _moveLeft = true; _moveRight = false; }
        public virtual void MoveRight() { _moveRight = true; _moveLeft = false; }
        public virtual void MoveUp() { _moveUp = true; _moveDown = false; }
        public virtual void MoveDown() { _moveDown = true; _moveUp = false; }
        public virtual void HorizontalStop() { _moveLeft = false; _moveRight = false; }
        public virtual void VerticalStop() { _moveUp = false; _moveDown = false; }
        public virtual void Jump() { _jump = true; }
        public virtual void JumpDown() { _jumpDown = true; }

        /// <summary>Lowers health; at zero the actor dies.</summary>
        public virtual void TakeDamage(float damage, T2DSceneObject sourceObject)
        {
            if (!_alive)
                return;
            _health -= damage;
            if (_health <= 0.0f)
            {
                _health = 0.0f;
                _die(damage, sourceObject);
            }
        }

        protected virtual void _die(float damage, T2DSceneObject sourceObject)
        {
            _alive = false;
            _lives--;
        }

        protected virtual void _respawn()
        {
            _alive = true;
            _health = _maxHealth;
            _actor.WarpToPosition(_respawnPosition, _actor.Rotation);
        }

        /// <summary>
        /// Only ground, air and dead states are registered, so actors in this stub never climb,
        /// unlike the Platformer Framework, whose actors climb ladders through a climbing state.
        /// </summary>
        protected virtual void _registerPhysicsStates()
        {
            FSM.Instance.RegisterState<OnGroundState>(this, "onGround");
            FSM.Instance.RegisterState<InAirState>(this, "inAir");
            FSM.Instance.RegisterState<DeadState>(this, "dead");
        }

        protected virtual void _createAnimationManager()
        {
            _animationManager = new ActorAnimationManager(this);
        }

        public virtual void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType))
                resolve = ResolveActorCollision;
        }

        /// <summary>
        /// Resolves a collision with a platform: a surface below the actor (normal pointing up)
        /// lands it there and tells the platform's behaviours.
        /// </summary>
        public virtual void ResolveActorCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, ref T2DCollisionInfo info, T2DCollisionMaterial physicsMaterial, bool handleBoth)
        {
            if (info.Normal.Y >= 0.0f)
            {
                // Other contacts pass through a one-way platform; a solid one stops the actor, and a jump from below.
                if (theirObject.Components.FindComponent<OneWayPlatformComponent>() != null)
                    return;
                if (info.Normal.Y > 0.0f && _actor.Physics.VelocityY < 0.0f)
                    _actor.Physics.VelocityY = 0.0f;
                _actor.Physics.VelocityX = 0.0f;
                return;
            }
            PlatformComponent platform = theirObject.Components.FindComponent<PlatformComponent>();
            if (platform != null && !platform.PlatformEnabled)
                return;
            bool landed = !_onGround;
            _onGround = true;
            _Jumping = false;
            _groundObjectComponent = platform;
            if (_actor.Physics.VelocityY > 0.0f)
                _actor.Physics.VelocityY = 0.0f;
            if (platform != null && !platform.ActorsCarrying.Contains(this))
                platform.ActorsCarrying.Add(this);
            if (landed)
            {
                foreach (TorqueComponent c in theirObject.Components._list.ToArray())
                    if (c is PlatformBehavior behavior)
                        behavior.ActorLanded(this);
            }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;
            _actor = owner as T2DSceneObject;
            _sceneObject = _actor;
            _animatedSprite = owner as T2DAnimatedSprite;
            if (_actor == null)
                return false;
            _actor._actorDriven = true;
            _respawnPosition = _actor.Position;
            _alive = true;
            _health = _maxHealth;
            _registerPhysicsStates();
            CurrentState = FSM.Instance.GetState(this, "inAir");
            _createAnimationManager();
            _animationManager._init();
            _actor.Collision.OnCollision += OnCollision;
            // Ticks through its own callback, so subclasses may tick on their own.
            ProcessList.Instance.AddTickCallback(owner, new TickAction(_tick));
            return true;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            ActorComponent a = (ActorComponent)obj;
            a._maxHealth = _maxHealth;
            a._lives = _lives;
            a._allowRespawn = _allowRespawn;
            a._maxMoveSpeed = _maxMoveSpeed;
            a._maxVelocity = _maxVelocity;
            a._groundAccel = _groundAccel;
            a._groundDecel = _groundDecel;
            a._airAccel = _airAccel;
            a._airDecel = _airDecel;
            a._gravity = _gravity;
            a._jumpForce = _jumpForce;
            a._allowJumpDown = _allowJumpDown;
            a._idleAnim = _idleAnim;
            a._runAnim = _runAnim;
            a._jumpAnim = _jumpAnim;
            a._fallAnim = _fallAnim;
            a._dieAnim = _dieAnim;
            a._damageAnim = _damageAnim;
        }

        /// <summary>One tick: physics state, its physics, the move, then the animation state.</summary>
        private void _tick(float elapsed)
        {
            FSM.Instance.Execute(this);
            ActorPhysicsState state = CurrentState as ActorPhysicsState;
            if (state != null)
                state.UpdatePhysics(this, elapsed);
            _previousTotalVelocityX = _moveSpeed.X + _inheritedVelocity.X;
            // The actor faces the way it is told to move.
            if (_moveLeft)
                _actor.FlipX = true;
            else if (_moveRight)
                _actor.FlipX = false;
            _actor.UpdatePosition(elapsed);
            if (_animationManager != null)
                FSM.Instance.Execute(_animationManager);
            if (_animatedSprite != null)
                _animatedSprite.UpdateAnimation(elapsed);
        }

        public class ActorPhysicsState : FSMState
        {
            public virtual void UpdatePhysics(ActorComponent actor, float elapsed) { }
        }

        /// <summary>Runs at the move speed; jumps; drops through when jumping down.</summary>
        public class OnGroundState : ActorPhysicsState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                if (actor._moveRight && actor._moveSpeed.X <= 0.0f)
                    actor._moveSpeed.X = actor._maxMoveSpeed;
                else if (actor._moveLeft && actor._moveSpeed.X >= 0.0f)
                    actor._moveSpeed.X = -actor._maxMoveSpeed;
                else if (!actor._moveLeft && !actor._moveRight)
                    actor._moveSpeed.X = 0.0f;
                actor._actor.Physics.VelocityX = actor._moveSpeed.X + actor._inheritedVelocity.X;
                if (actor._jumpDown && actor._allowJumpDown)
                {
                    actor._onGround = false;
                    actor._jump = false;
                }
                else if (actor._jump)
                {
                    actor._actor.Physics.VelocityY = -actor._jumpForce;
                    actor._onGround = false;
                    actor._Jumping = true;
                    actor._jump = false;
                }
                actor._jumpDown = false;
            }

            public override string Execute(IFSMObject obj)
            {
                ActorComponent actor = (ActorComponent)obj;
                if (!actor._alive)
                    return "dead";
                if (!actor._onGround)
                    return "inAir";
                return null;
            }
        }

        /// <summary>Falls under gravity, capped at the maximum velocity.</summary>
        public class InAirState : ActorPhysicsState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                // A jump pressed in the air marks the actor jumping.
                if (actor._jump)
                    actor._Jumping = true;
                actor._jump = false;
                actor._jumpDown = false;
                actor._actor.Physics.VelocityX = actor._moveSpeed.X + actor._inheritedVelocity.X;
                float vy = actor._actor.Physics.VelocityY + actor._gravity * elapsed;
                if (actor._maxVelocity.Y > 0.0f)
                    vy = MathHelper.Clamp(vy, -actor._maxVelocity.Y, actor._maxVelocity.Y);
                actor._actor.Physics.VelocityY = vy;
            }

            public override string Execute(IFSMObject obj)
            {
                ActorComponent actor = (ActorComponent)obj;
                if (!actor._alive)
                    return "dead";
                if (actor._onGround)
                    return "onGround";
                return null;
            }
        }

        public class DeadState : ActorPhysicsState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                actor._actor.Physics.VelocityX = 0.0f;
                actor._actor.Physics.VelocityY += actor._gravity * elapsed;
            }

            public override string Execute(IFSMObject obj)
            {
                ActorComponent actor = (ActorComponent)obj;
                return actor._alive ? "inAir" : null;
            }
        }

        /// <summary>Chooses the actor's animation with its own state machine.</summary>
        public class ActorAnimationManager : IFSMObject
        {
            private readonly ActorComponent _actor;
            protected IFSMState _currentState;
            public IFSMState PreviousState { get; set; }
            public bool _transitioning;
            public T2DAnimationData _transitioningTo;

            public ActorAnimationManager(ActorComponent actorComponent)
            {
                _actor = actorComponent;
            }

            public IFSMState CurrentState { get { return _currentState; } set { _currentState = value; } }

            internal void _init()
            {
                _registerAnimStates();
                if (_currentState != null)
                    _currentState.Enter(this);
            }

            protected virtual void _registerAnimStates()
            {
                FSM.Instance.RegisterState<IdleState>(this, "idle");
                FSM.Instance.RegisterState<RunState>(this, "run");
                FSM.Instance.RegisterState<JumpState>(this, "jump");
                FSM.Instance.RegisterState<FallState>(this, "fall");
                FSM.Instance.RegisterState<DieState>(this, "die");
                _currentState = FSM.Instance.GetState(this, "idle");
            }

            public void _playAnimation(T2DAnimationData data)
            {
                if (_actor._animatedSprite != null)
                    _actor._animatedSprite.PlayAnimation(data);
            }

            public class AnimationState : FSMState
            {
                protected static ActorComponent _actorOf(IFSMObject obj) { return ((ActorAnimationManager)obj)._actor; }

                /// <summary>The state an airborne or moving actor goes to, or null to stay.</summary>
                protected static string _movementState(ActorComponent actor)
                {
                    if (!actor._alive)
                        return "die";
                    if (!actor._onGround)
                        return actor._actor.Physics.VelocityY < 0.0f ? "jump" : "fall";
                    return actor._moveLeft || actor._moveRight ? "run" : "idle";
                }
            }

            public class IdleState : AnimationState
            {
                public override void Enter(IFSMObject obj) { ((ActorAnimationManager)obj)._playAnimation(_actorOf(obj)._idleAnim); }
                public override string Execute(IFSMObject obj) { string s = _movementState(_actorOf(obj)); return s == "idle" ? null : s; }
            }

            public class RunState : AnimationState
            {
                public override void Enter(IFSMObject obj) { ((ActorAnimationManager)obj)._playAnimation(_actorOf(obj)._runAnim); }
                public override string Execute(IFSMObject obj) { string s = _movementState(_actorOf(obj)); return s == "run" ? null : s; }
            }

            public class JumpState : AnimationState
            {
                public override void Enter(IFSMObject obj) { ((ActorAnimationManager)obj)._playAnimation(_actorOf(obj)._jumpAnim); }
                public override string Execute(IFSMObject obj) { string s = _movementState(_actorOf(obj)); return s == "jump" ? null : s; }
            }

            public class FallState : AnimationState
            {
                public override void Enter(IFSMObject obj) { ((ActorAnimationManager)obj)._playAnimation(_actorOf(obj)._fallAnim); }
                public override string Execute(IFSMObject obj) { string s = _movementState(_actorOf(obj)); return s == "fall" || s == "jump" ? null : s; }
            }

            public class RunJumpState : JumpState { }

            public class RunFallState : FallState { }

            public class ClimbJumpState : JumpState { }

            public class DieState : AnimationState
            {
                public override void Enter(IFSMObject obj) { ((ActorAnimationManager)obj)._playAnimation(_actorOf(obj)._dieAnim); }
                public override string Execute(IFSMObject obj) { return _actorOf(obj)._alive ? "idle" : null; }
            }
        }
    }

    /// <summary>Passes its input to the actors it possesses.</summary>
    public class ActorController : TorqueObject
    {
        private readonly List<ActorComponent> _movers = new List<ActorComponent>();

        public List<ActorComponent> Movers { get { return _movers; } }

        public virtual void PossessMover(ActorComponent mover)
        {
            if (mover == null || _movers.Contains(mover))
                return;
            _movers.Add(mover);
            mover.Controller = this;
        }

        /// <summary>Told when a possessed actor has spawned.</summary>
        public virtual void ActorSpawned(ActorComponent actor) { }

        protected virtual void _moveLeft() { foreach (ActorComponent m in _movers) m.MoveLeft(); }
        protected virtual void _moveRight() { foreach (ActorComponent m in _movers) m.MoveRight(); }
        protected virtual void _moveUp() { foreach (ActorComponent m in _movers) m.MoveUp(); }
        protected virtual void _moveDown() { foreach (ActorComponent m in _movers) m.MoveDown(); }
        protected virtual void _horizontalStop() { foreach (ActorComponent m in _movers) m.HorizontalStop(); }
        protected virtual void _verticalStop() { foreach (ActorComponent m in _movers) m.VerticalStop(); }
        protected virtual void _jump() { foreach (ActorComponent m in _movers) m.Jump(); }
        protected virtual void _jumpDown() { foreach (ActorComponent m in _movers) m.JumpDown(); }
    }

    public class ActorAIController : ActorController, ITickObject
    {
        public virtual void ProcessTick(Move move, float elapsed) { }
        public virtual void InterpolateTick(float k) { }
    }

    /// <summary>A surface actors land on.</summary>
    public class PlatformComponent : TorqueComponent
    {
        protected T2DSceneObject _platform;
        private readonly List<ActorComponent> _actorsCarrying = new List<ActorComponent>();

        public T2DSceneObject SceneObject { get { return _platform; } }
        public bool PlatformEnabled { get; set; } = true;
        public bool CanClimbThrough { get; set; } = true;
        public bool PlatformInUse { get { return PlatformEnabled && _actorsCarrying.Count > 0; } }
        public List<ActorComponent> ActorsCarrying { get { return _actorsCarrying; } }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;
            _platform = owner as T2DSceneObject;
            if (_platform == null)
                return false;
            _platform.SetObjectType(PlatformerData.PlatformObjectType, true);
            return true;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            PlatformComponent p = (PlatformComponent)obj;
            p.PlatformEnabled = PlatformEnabled;
            p.CanClimbThrough = CanClimbThrough;
        }
    }

    public class OneWayPlatformComponent : PlatformComponent { }

    public class SolidPlatformComponent : PlatformComponent { }

    public class LadderComponent : TorqueComponent
    {
        public bool Enabled;

        protected override bool _OnRegister(TorqueObject owner)
        {
            owner.SetObjectType(PlatformerData.LadderObjectType, true);
            return base._OnRegister(owner);
        }
    }

    /// <summary>Told when an actor lands on its platform.</summary>
    public class PlatformBehavior : TorqueComponent
    {
        protected T2DSceneObject _platform;

        protected override bool _OnRegister(TorqueObject owner)
        {
            _platform = owner as T2DSceneObject;
            return base._OnRegister(owner);
        }

        public virtual void ActorLanded(ActorComponent actor) { }
    }

    /// <summary>A trigger area; the host calls _onEnter when an object enters it.</summary>
    public class DirectionalTriggerComponent : TorqueComponent
    {
        protected T2DSceneObject _sceneObject;

        public T2DSceneObject SceneObject { get { return _sceneObject; } }

        protected override bool _OnRegister(TorqueObject owner)
        {
            _sceneObject = owner as T2DSceneObject;
            return base._OnRegister(owner);
        }

        protected virtual void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info) { }

        /// <summary>The engine's part: an object entered the trigger.</summary>
        internal void Enter(T2DSceneObject theirObject)
        {
            _onEnter(_sceneObject, theirObject, new T2DCollisionInfo());
        }
    }

    /// <summary>Moves its object back and forth along its path nodes while running.</summary>
    public class PlatformMoveComponent : TorqueComponent
    {
        protected T2DSceneObject _sceneObject;
        private int _node;
        private int _direction = 1;

        public List<Vector2> Nodes = new List<Vector2>();
        public float Speed = 10.0f;
        public bool StartOnRegister = true;
        public bool IsRunning { get; private set; }
        public T2DSceneObject SceneObject { get { return _sceneObject; } }

        public void Start() { IsRunning = true; }

        protected override bool _OnRegister(TorqueObject owner)
        {
            _sceneObject = owner as T2DSceneObject;
            if (!base._OnRegister(owner))
                return false;
            IsRunning = StartOnRegister;
            ProcessList.Instance.AddTickCallback(owner, new TickAction(_tick));
            return true;
        }

        protected virtual void _reachedNode() { }

        protected virtual void _postUpdate(float elapsed) { }

        private void _tick(float elapsed)
        {
            if (IsRunning && Nodes.Count > 1)
            {
                Vector2 target = Nodes[_node];
                Vector2 toTarget = target - _sceneObject.Position;
                float step = Speed * elapsed;
                if (toTarget.Length() <= step)
                {
                    _sceneObject.Position = target;
                    _reachedNode();
                    if (_node + _direction < 0 || _node + _direction >= Nodes.Count)
                        _direction = -_direction;
                    _node += _direction;
                }
                else
                    _sceneObject.Position += Vector2.Normalize(toTarget) * step;
            }
            _postUpdate(elapsed);
        }
    }
}
