/*
 * Drives an enemy actor on top of the platformer framework's actor component. On registration the
 * component marks its owner as an enemy and not a player object, lets an enemy controller possess
 * it, and sets movement and score defaults. It also picks a random facing, joins the enemy
 * manager's list and loads its own sound banks. Collisions resolve physically only against
 * platforms, enable touched ladders, and kill a living enemy that reaches an invasion base. In
 * Invasion mode a death leaves the enemy manager's list and count and pays the killing player's
 * team, scaled by the bases it controls. Nested physics and animation states add arena-loop
 * checks, a held spawn pose and an attack animation driven by the IsAttacking flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework.Audio;

namespace BelraDor.Enemy
{
    /// <summary>
    /// Exposes the component type to Torque's XML schema so it can be attached and configured from
    /// data.
    /// </summary>
    [TorqueXmlSchemaType]
    public class MBBaseEnemy : ActorComponent
    {
        #region member variables
        /// <summary>
        /// Shared by every enemy instance; _OnRegister overwrites it with the component being
        /// registered, so it refers to the most recently registered enemy.
        /// </summary>
        static MBBaseEnemy _mbBaseEnemy;
        /// <summary>
        /// While true, the idle, run, jump and fall animation states switch to "attack";
        /// AttackState.Exit sets it back to false once the attack animation has finished.
        /// </summary>
        protected bool _isAttacking;
        protected int _attackNumber;
        /// <summary>
        /// Base score for killing this enemy; _setupAttributes sets it to 100, and _die multiplies
        /// it by the killer team's controlled base count.
        /// </summary>
        protected int _pointValue;
        protected float _comboTime;
        protected int _comboCount;
        protected int _maxCombo;
        /// <summary>
        /// Starts false in _setupAttributes and is only turned on by doSpecial.
        /// </summary>
        protected bool _canDoSpecial;
        protected bool _holdingObject;
        /// <summary>
        /// Played by SpawnState; the SpawnAnim setter refuses any animation that cycles.
        /// </summary>
        protected T2DAnimationData _spawnAnim = null;
        /// <summary>
        /// While true, the dead physics state pins the enemy in place and refuses to hand over to
        /// "inAir".
        /// </summary>
        protected bool _spawning;
        List<string> hitAnimationList = new List<string>();


        /// <summary>
        /// Played by AttackState, which ends the attack when the sprite reaches its final frame.
        /// </summary>
        T2DAnimationData _attackAnim = null;
        T2DAnimationData _hitAnim1 = null;
        T2DAnimationData _hitAnim2 = null;
        T2DAnimationData _hitAnim3 = null;
        T2DAnimationData _hitAnim4 = null;

        /// <summary>
        /// Chosen at random in _setupAttributes, with the sprite's FlipX set to the opposite value
        /// so the art faces the chosen way.
        /// </summary>
        protected bool _goRight;

        protected SoundBank _enemyBank;
        /// <summary>
        /// Holds the cue started by the last PlaySound call, so the next call can stop it before
        /// starting another.
        /// </summary>
        protected Cue _enemySounds;
        /// <summary>
        /// Loaded next to the sound bank because the cues in the XACT sound bank take their audio
        /// data from a wave bank.
        /// </summary>
        protected WaveBank _pWaveBank;
        /// <summary>
        /// Starts false and is switched on by the first ground physics step the enemy takes.
        /// </summary>
        protected bool _nowMoving = false;
        #endregion

        #region Accessors
        public int PointValue
        {
            get { return _pointValue; }
            set { _pointValue = value; }
        }
        public bool IsAttacking
        {
            get { return _isAttacking; }
            set { _isAttacking = value; }
        }
        public bool CanDoSpecial
        {
            get { return _canDoSpecial; }
            set { _canDoSpecial = value; }
        }
        public bool HoldingObject
        {
            get { return _holdingObject; }
            set { _holdingObject = value; }
        }
        /// <summary>
        /// Read-only because the direction is rolled once during registration.
        /// </summary>
        public bool GoRight
        {
            get { return _goRight; }
        }
        public float ComboTime
        {
            get { return _comboTime; }
            set { _comboTime = value; }
        }
        public T2DAnimationData HitAnim1
        {
            get { return _hitAnim1; }
            set { _hitAnim1 = value; }
        }
        public T2DAnimationData HitAnim2
        {
            get { return _hitAnim2; }
            set { _hitAnim2 = value; }
        }
        public T2DAnimationData HitAnim3
        {
            get { return _hitAnim3; }
            set { _hitAnim3 = value; }
        }
        public T2DAnimationData HitAnim4
        {
            get { return _hitAnim4; }
            set { _hitAnim4 = value; }
        }
        public T2DAnimationData AttackAnim
        {
            get { return _attackAnim; }
            // Null is accepted without a check. Any other animation must play once and stop,
            // because AttackState waits for the last frame before leaving.
            set
            {
                if (value != null)
                {
                    Assert.Fatal(value.AnimationCycle == false,
                    "AttackAnim should not cycle. Specify an animation that doesn't cycle.");
                }
                _attackAnim = value;
            }
        }
        public T2DAnimationData SpawnAnim
        {
            get { return _spawnAnim; }
            // Null skips the check; SpawnState plays whatever this holds when it is entered.
            set
            {
                if (value != null)
                {
                    Assert.Fatal(value.AnimationCycle == false,
                    "SpawnAnim should not cycle. Specify an animation that doesn't cycle.");
                }
                _spawnAnim = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method forwards to the _die() method. Some games may want
        /// to call this from controller actions or elsewhere.
        /// </summary>
        /// <param name="damage">Amount of damage to apply for this act.</param>
        /// <param name="sourceObject">Object causing the damage or kill.</param>
        public void Die(float damage, T2DSceneObject sourceObject)
        {
            // Goes through the overriding _die below, so the Invasion list, counter and score
            // bookkeeping run here too.
            this._die(damage, sourceObject);
        }
        public virtual void doSpecial()
        {
            // The first call turns the flag on. Later calls return at once, and nothing in this
            // method ever turns it back off.
            if (_canDoSpecial)
            {
                return;
            }
            else
                _canDoSpecial = true;
        }
        #endregion

        #region Overrides

        public override void CopyTo(TorqueComponent obj)
        {
            // The base copies the shared actor settings first, then Info is carried over so clones
            // made from a template keep it. The cast throws InvalidCastException if obj is not an
            // MBBaseEnemy.
            base.CopyTo(obj);
            MBBaseEnemy mbcomponent = (MBBaseEnemy)obj;
            mbcomponent.Info = Info;
        }

        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            // Only platforms get the actor collision resolver. Every other object gets a null
            // resolver, so the enemy passes through it with no physical response, though the type
            // checks below still run.
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType))
                resolve = new T2DResolveCollisionDelegate(ResolveActorCollision);

            else
                resolve = null; //need this

            //tests for damageCollision and collecting collision, also some collision actions
            if (theirObject.TestObjectType(PlatformerData.LadderObjectType))
            {
                // Touching a ladder enables its component; a ladder object without a
                // LadderComponent is ignored.
                LadderComponent ladder = theirObject.Components.FindComponent<LadderComponent>();

                if (ladder != null)
                {
                    ladder.Enabled = true;
                }
            }
            // Touching an invasion base kills a living enemy, with the base as the source. That
            // skips the team score branch in _die, since the base is not a player object.
            if (theirObject.TestObjectType(PlatformerData.InvasionBaseObjectType) && _alive)
            {
                //do damage
                _die(100, theirObject);

                //do sound.
                PlaySound("groundExplosion 1");
            }

        }

        /// <summary>
        /// Plays one named cue at a time. A cue still playing from an earlier call is cut off at
        /// once, with no fade. A fresh cue is then fetched from the bank by name and started, so
        /// calling "a" and then "b" quickly leaves only "b" audible. The method needs _enemyBank,
        /// which _OnRegister loads.
        /// </summary>
        public virtual void PlaySound(string curSound)
        {
            //this is the code to blend sounds together
            if (_enemySounds != null)
            {
                if (_enemySounds.IsPlaying)
                {
                    _enemySounds.Stop(AudioStopOptions.Immediate);
                }
            }
            // GetCue hands back a new cue on each call, so the IsPlaying test below normally
            // passes and the cue starts.
            _enemySounds = _enemyBank.GetCue(curSound);
            if (!_enemySounds.IsPlaying)
            {
                _enemySounds.Play();
            }
        }

        #endregion

        #region Protected Methods
        protected override void _die(float damage, T2DSceneObject sourceObject)
        {
            // An enemy that is already dead neither counts nor scores again.
            if (!_alive)
                return;

            // Whatever the killer, an Invasion death removes the enemy from the manager's list and
            // lowers the live enemy counter by one.
            if (Game.Instance.GetActiveGameMode == "Invasion")
            {
                //check to see if we are dead and remove ourselves from this count if we are...
                enemy.EnemyManager.Instance.EnemyList.Remove(this);
                enemy.EnemyManager.Instance.CurrentEnemyCounter -= 1;
            }

            // Scoring is only paid when a player object made the kill, so deaths from invasion
            // bases or other sources change only the counters above.
            if (Game.Instance.GetActiveGameMode == "Invasion" && sourceObject.TestObjectType(PlatformerData.PlayerObjectType))
            {
                Player.MBBasePlayer player = sourceObject.Components.FindComponent<Player.MBBasePlayer>();

                // The killer's team color selects both the base count and the score to update.
                string teamColor = player.TeamColor;
                int numbases = GameplayLogic.InvasionGame.Instance.GetNumControlledBases(teamColor);
                // A team with no bases still scores the plain point value. For example, with the
                // default 100 points, a team holding 3 bases gains 300, and a team holding none
                // gains 100 and not 0.
                if (numbases == 0)
                {
                    numbases = 1;
                }
                GameplayLogic.InvasionGame.Instance.UpdateTeamScore(teamColor, numbases * _pointValue);
            }

            // Runs after the bookkeeping above, while _alive is still true, so the early return at
            // the top only catches later calls.
            base._die(damage, sourceObject);

            // Launches the body upward at jump strength after death; negative Y is upward here, as
            // the animation states treat positive VelocityY as falling.
            _actor.Physics.VelocityY = -_jumpForce;
        }

        /// <summary>
        /// The base states are registered first, then the enemy's own classes are registered under
        /// the names onGround, inAir and dead.
        /// </summary>
        protected override void _registerPhysicsStates()
        {
            base._registerPhysicsStates();

            FSM.Instance.RegisterState<MBPlayerOnGroundState>(this, "onGround");
            FSM.Instance.RegisterState<MBPlayerInAirState>(this, "inAir");
            FSM.Instance.RegisterState<MBPlayerDeadState>(this, "dead");
        }

        protected override void _createAnimationManager()
        {
            // Replaces the stock animation manager so the extra spawn, attack and special states
            // below are available.
            _animationManager = new MBPlayerAnimationManager(this);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Base registration runs first; _setupAttributes below uses _actor and SceneObject.
            // The method then returns true whatever the base returned.
            base._OnRegister(owner);

            // Clearing the player type keeps enemies out of any logic that tests for players, such
            // as the kill scoring in _die; the enemy type is set in its place.
            owner.SetObjectType(PlatformerData.PlayerObjectType, false); //this is the player object type 
            owner.SetObjectType(PlatformerData.EnemyObjectType, true); //this is the enemy object type 

            // The controller is held only in a local; PossessMover links it to this actor to drive
            // its movement.
            MBBaseEnemyController _baseEnemyController = new MBBaseEnemyController();
            _baseEnemyController.PossessMover(this);

            // Resets every gameplay field, picks the facing and sets the collision mask.
            _setupAttributes();

            _mbBaseEnemy = this;
            // Every registered enemy is added here, while only Invasion-mode deaths remove it
            // again in _die.
            enemy.EnemyManager.Instance.EnemyList.Add(_mbBaseEnemy);


            //pWaveBank and Enemy Bank and SoundEffects
            _pWaveBank = new WaveBank(Game.Instance.Engine.SFXDevice, "data\\sounds\\EffectsBank.xwb");
            // Each enemy loads its own copy of the wave and sound banks; PlaySound fetches its
            // cues from _enemyBank.
            _enemyBank = new SoundBank(Game.Instance.Engine.SFXDevice, "data\\sounds\\Sound Bank.xsb");

            return true;
        }
        #endregion

        #region Private Methods
        private void _setupAttributes()
        {
            // Enemies are kept from dropping down through platforms.
            AllowJumpDown = false; //this is a special case.

            IsAttacking = false;
            // The defaults are 100 points, a combo time of 24 and a maximum combo of 4, with no
            // attack, held object or special in progress.
            _pointValue = 100;
            _attackNumber = 0;
            _comboTime = 24;
            _comboCount = 0;
            _maxCombo = 4;
            _holdingObject = false;
            _canDoSpecial = false;
            //this could be a call to specifics in the enemy file, more AI oriented... but we can change the speed here for more general things.
            _maxMoveSpeed = 10.0f;
            // Caps the speed at 40 units horizontally and 20 vertically.
            _maxVelocity = new Vector2(40.0f, 20.0f);

            //sets up if you go right or left upon spawing
            float directionRoll = TorqueUtil.GetFastRandomFloat(-1.0f, 1.0f);
            // The roll is uniform in [-1, 1], so each direction is about equally likely. For
            // example, -0.3 gives a right-facing, unflipped sprite, while 0.5 gives a left-facing,
            // flipped one; a roll of exactly 0 goes left.
            if (directionRoll < 0)
            {
                _goRight = true;
                _actor.FlipX = false;
            }
            else
            {
                _goRight = false;
                _actor.FlipX = true;
            }

            //these are the individual hit animations... 
            hitAnimationList.Add("hit0");
            // The list ends up holding "hit0" through "hit3", added in that order.
            hitAnimationList.Add("hit1");
            hitAnimationList.Add("hit2");
            hitAnimationList.Add("hit3");


            //this allows the object to resolve from exsisting on collision
            //could be too powerful, but worth trying
            SceneObject.Physics.ProcessCollisionsAtRest = true;

            //this call gets rid of the overridden CollisionObject values such as platformMover. 
            ResetCollisionObjects();
        }

        /// <summary>
        /// Assigns the whole mask each time, so anything added to CollidesWith since registration
        /// is dropped. It combines platforms, actor triggers, collectibles, pickup triggers and
        /// damage triggers. AttackState.Exit calls it so the mask returns to this set after every
        /// attack.
        /// </summary>
        public void ResetCollisionObjects()
        {
            _actor.Collision.CollidesWith = PlatformerData.PlatformObjectType + PlatformerData.ActorTriggerObjectType +
                PlatformerData.CollectibleObjectType + PlatformerData.PickupTriggerType + PlatformerData.DamageTriggerObjecType;
        }

        /// <summary>
        /// variables being stored for reference, this sets up the animations... 
        /// </summary>
        private void _setupEnemyAnimation()
        {
            // Each animation is looked up by name in the object database. The attack animation is
            // written straight to the field, so the AttackAnim setter's cycle check does not run
            // here.
            _idleAnim = (T2DAnimationData)TorqueObjectDatabase.Instance.FindObject(MBAnimation.AnimList.IdleBlueAnim);
            _runAnim = (T2DAnimationData)TorqueObjectDatabase.Instance.FindObject(MBAnimation.AnimList.WalkBlueAnim);
            _jumpAnim = (T2DAnimationData)TorqueObjectDatabase.Instance.FindObject(MBAnimation.AnimList.JumpBlueAnim);
            _attackAnim = (T2DAnimationData)TorqueObjectDatabase.Instance.FindObject(MBAnimation.AnimList.HitBlueAnim);
        }
        #endregion

        #region Nested States Classes
        /// <summary>
        /// Runs the stock ground physics step, then the arena loop check on the scene object.
        /// </summary>
        protected class MBPlayerOnGroundState : ActorComponent.OnGroundState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                base.UpdatePhysics(actor, elapsed);

                ArenaPlatform.Arena.checkArenaLoop(actor.SceneObject);

                MBBaseEnemy curEnemy = actor as MBBaseEnemy;
                if (curEnemy == null)
                    return;
                // Only the first ground step changes the flag, and nothing shown sets it back.
                if (!curEnemy._nowMoving)
                {
                    curEnemy._nowMoving = true;
                }
            }
        }



        /// <summary>
        /// Adds only the arena loop check after each stock in-air physics step.
        /// </summary>
        protected class MBPlayerInAirState : ActorComponent.InAirState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                base.UpdatePhysics(actor, elapsed);

                ArenaPlatform.Arena.checkArenaLoop(actor.SceneObject);
            }
        }


        /// <summary>
        /// Skips the base dead-state physics and applies its own. A spawning enemy has its velocity
        /// zeroed and does nothing else. Otherwise a hidden sprite with lives left triggers a
        /// respawn, and then horizontal speed is zeroed while gravity pulls the body down. For
        /// example, a gravity of 100 and a step of 0.02 seconds add 2 to VelocityY per step.
        /// </summary>
        protected class MBPlayerDeadState : ActorComponent.DeadState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                ArenaPlatform.Arena.checkArenaLoop(actor.SceneObject);

                MBBaseEnemy curEnemy = actor as MBBaseEnemy;
                if (curEnemy == null)
                    return;
                if (curEnemy._spawning == true)
                {
                    curEnemy._actor.Physics.Velocity = Vector2.Zero;
                    return;
                }

                // Respawn waits for the sprite to become invisible and needs at least one life
                // left; with zero lives the body keeps falling.
                if (curEnemy.AnimatedSprite.Visible == false && curEnemy.Lives > 0)
                {
                    curEnemy._respawn();
                }
                curEnemy._actor.Physics.VelocityX = 0;
                curEnemy._actor.Physics.VelocityY += actor.Gravity * elapsed;

            }

            /// <summary>
            /// Leaves the dead state for "inAir" only once the enemy is alive again and no longer
            /// spawning; returning null keeps it dead.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                MBBaseEnemy curEnemy = obj as MBBaseEnemy;
                if (curEnemy.Alive && curEnemy._spawning == false)
                    return "inAir";
                else
                    return null;
            }
        }
        #endregion

        #region Nested Animation Classes
        public class MBPlayerAnimationManager : ActorComponent.ActorAnimationManager
        {
            /// <summary>
            /// Keeps a typed reference so the nested states can read enemy fields such as
            /// IsAttacking and SpawnAnim.
            /// </summary>
            private MBBaseEnemy _actorComponent;

            public MBPlayerAnimationManager(MBBaseEnemy actorComponent)
                : base(actorComponent)
            {
                _actorComponent = actorComponent;
            }

            protected override void _registerAnimStates()
            {
                base._registerAnimStates();

                // Registers the enemy's versions of the stock state names plus the new spawn,
                // attack and special states. The machine starts in "idle".
                FSM.Instance.RegisterState<IdleState>(this, "idle");
                FSM.Instance.RegisterState<RunState>(this, "run");
                FSM.Instance.RegisterState<JumpState>(this, "jump");
                FSM.Instance.RegisterState<FallState>(this, "fall");
                FSM.Instance.RegisterState<RunJumpState>(this, "runJump");
                FSM.Instance.RegisterState<RunFallState>(this, "runFall");
                FSM.Instance.RegisterState<ClimbJumpState>(this, "climbJump");
                FSM.Instance.RegisterState<SpawnState>(this, "spawn");
                FSM.Instance.RegisterState<AttackState>(this, "attack");
                FSM.Instance.RegisterState<SpecialMoveState>(this, "special");

                _currentState = FSM.Instance.GetState(this, "idle");
            }

            public class IdleState : ActorComponent.ActorAnimationManager.IdleState
            {
                /// <summary>
                /// Animation sound events stay off while idle and are turned back on in Exit, so
                /// they only run outside the idle and run states.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;
                    if (curAnimState._actorComponent == null)
                        return;
                    curAnimState._actorComponent._useAnimationManagerSoundEvents = false;
                }

                public override string Execute(IFSMObject obj)
                {
                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return null;

                    // Attack state check.
                    if (curAnimState._actorComponent.IsAttacking == true)
                    {
                        return "attack";
                    }

                    return base.Execute(obj);
                }

                public override void Exit(IFSMObject obj)
                {
                    base.Exit(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;
                    if (curAnimState._actorComponent == null)
                        return;
                    curAnimState._actorComponent._useAnimationManagerSoundEvents = true;
                }
            }

            public class RunState : ActorComponent.ActorAnimationManager.RunState
            {
                /// <summary>
                /// Same pattern as idle: sound events are off while running and restored on exit.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;
                    if (curAnimState._actorComponent == null)
                        return;
                    curAnimState._actorComponent._useAnimationManagerSoundEvents = false;
                }

                public override string Execute(IFSMObject obj)
                {
                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return null;

                    // Attack state check.
                    if (curAnimState._actorComponent.IsAttacking == true)
                    {
                        return "attack";
                    }

                    return base.Execute(obj);
                }
                public override void Exit(IFSMObject obj)
                {
                    base.Exit(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;
                    if (curAnimState._actorComponent == null)
                        return;
                    curAnimState._actorComponent._useAnimationManagerSoundEvents = true;
                }
            }

            //The next little bit of code are some major the auto animation logic for actors.
            //They can probably apply to most playesr that use mouse or dpad input.
            // Fixing faulty transition logic can go a long way towards making the game feel more polished.
            //They are states and accompaning pieces of data that drive animations for player actors. 

            public class JumpState : ActorComponent.ActorAnimationManager.JumpState
            {
                /// <summary>
                /// Checks in order: death, attack, climbing, then the physics state. Climbing picks
                /// its name from vertical input, with negative speed meaning up and zero meaning
                /// idle. In the air the jump animation holds while rising and gives way to "fall"
                /// once VelocityY is positive. On the ground it picks "run" when either direction
                /// is held, otherwise "idle".
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return null;


                    if (curAnimState._actorComponent._alive == false)
                    {
                        return "die";
                    }


                    // Attack state check.
                    if (curAnimState._actorComponent.IsAttacking == true)
                    {
                        return "attack";
                    }

                    if (curAnimState._actorComponent._Climbing == true)
                    {
                        if (curAnimState._actorComponent._moveSpeed.Y < 0)
                        {
                            return "climbUp";
                        }
                        else if (curAnimState._actorComponent._moveSpeed.Y > 0)
                        {
                            return "climbDown";
                        }

                        return "climbIdle";
                    }

                    if (curAnimState._actorComponent._onGround == false)
                    {
                        if (curAnimState._actorComponent._actor.Physics.VelocityY > 0)
                            return "fall";
                    }
                    else
                    {
                        if (curAnimState._actorComponent._moveLeft == true || curAnimState._actorComponent._moveRight == true)
                        {
                            return "run";
                        }

                        return "idle";
                    }
                    return null;
                }
            }

            public class FallState : ActorComponent.ActorAnimationManager.FallState
            {
                /// <summary>
                /// Same priority order as JumpState, except that in the air the fall animation
                /// holds no matter the vertical speed and only ends on landing.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return null;

                    if (curAnimState._actorComponent._alive == false)
                    {
                        return "die";
                    }


                    // Attack state check.
                    if (curAnimState._actorComponent.IsAttacking == true)
                    {
                        return "attack";
                    }

                    if (curAnimState._actorComponent._Climbing == true)
                    {
                        if (curAnimState._actorComponent._moveSpeed.Y < 0)
                        {
                            return "climbUp";
                        }
                        else if (curAnimState._actorComponent._moveSpeed.Y > 0)
                        {
                            return "climbDown";
                        }

                        return "climbIdle";
                    }

                    // The fall plays on until the enemy lands.
                    if (curAnimState._actorComponent._onGround == false)
                    {
                        return null;
                    }

                    if (curAnimState._actorComponent._moveLeft == true || curAnimState._actorComponent._moveRight == true)
                    {
                        return "run";
                    }

                    return "idle";
                }
            }

            public class RunJumpState : ActorComponent.ActorAnimationManager.RunJumpState
            {
                /// <summary>
                /// Same checks as JumpState, but a downward move in the air goes to "runFall" so
                /// the running version of the fall plays.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);// base AA class run execute

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return null;


                    if (curAnimState._actorComponent._alive == false)
                    {
                        return "die";
                    }


                    // Attack state check.
                    if (curAnimState._actorComponent.IsAttacking == true)
                    {
                        return "attack";
                    }

                    // Climb state checks.
                    if (curAnimState._actorComponent._Climbing == true)
                    {
                        if (curAnimState._actorComponent._moveSpeed.Y < 0)
                        {
                            return "climbUp";
                        }
                        else if (curAnimState._actorComponent._moveSpeed.Y > 0)
                        {
                            return "climbDown";
                        }

                        return "climbIdle";
                    }

                    if (curAnimState._actorComponent._onGround == false)
                    {
                        if (curAnimState._actorComponent._actor.Physics.VelocityY > 0)
                            return "runFall";
                    }
                    else
                    {
                        if (curAnimState._actorComponent._moveLeft == true || curAnimState._actorComponent._moveRight == true)
                        {
                            return "run";
                        }
                        return "idle";
                    }
                    return null;
                }
            }

            public class RunFallState : ActorComponent.ActorAnimationManager.RunFallState
            {
                /// <summary>
                /// Same checks as FallState; it stays put until landing and then picks "run" or
                /// "idle" from horizontal input.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return null;

                    if (curAnimState._actorComponent._alive == false)
                    {
                        return "die";
                    }


                    // Attack state check.
                    if (curAnimState._actorComponent.IsAttacking == true)
                    {
                        return "attack";
                    }

                    if (curAnimState._actorComponent._Climbing == true)
                    {
                        if (curAnimState._actorComponent._moveSpeed.Y < 0)
                        {
                            return "climbUp";
                        }
                        else if (curAnimState._actorComponent._moveSpeed.Y > 0)
                        {
                            return "climbDown";
                        }

                        return "climbIdle";
                    }

                    if (curAnimState._actorComponent._onGround == false)
                    {
                        return null;
                    }

                    if (curAnimState._actorComponent._moveLeft == true || curAnimState._actorComponent._moveRight == true)
                    {
                        return "run";
                    }

                    return "idle";
                }
            }

            public class ClimbJumpState : ActorComponent.ActorAnimationManager.ClimbJumpState
            {
                /// <summary>
                /// While rising it stays in the climb jump. Once descending it chooses the running
                /// or standing fall from horizontal input, so a held direction gives "runFall" and
                /// none gives "fall".
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return null;

                    if (curAnimState._actorComponent._alive == false)
                    {
                        return "die";
                    }


                    // Attack state check.
                    if (curAnimState._actorComponent.IsAttacking == true)
                    {
                        return "attack";
                    }

                    if (curAnimState._actorComponent._Climbing == true)
                    {
                        if (curAnimState._actorComponent._moveSpeed.Y < 0)
                        {
                            return "climbUp";
                        }
                        else if (curAnimState._actorComponent._moveSpeed.Y > 0)
                        {
                            return "climbDown";
                        }

                        return "climbIdle";
                    }

                    if (curAnimState._actorComponent._onGround == false)
                    {
                        if (curAnimState._actorComponent._actor.Physics.VelocityY > 0)
                        {
                            if (curAnimState._actorComponent._moveLeft == true || curAnimState._actorComponent._moveRight == true)
                            {
                                return "runFall";
                            }
                            else
                            {
                                return "fall";
                            }
                        }
                    }
                    else
                    {
                        if (curAnimState._actorComponent._moveLeft == true || curAnimState._actorComponent._moveRight == true)
                        {
                            return "run";
                        }
                        return "idle";
                    }
                    return null;
                }
            }
            //These states are driven by logic on the player controller rather than physics states.
            //The down side of these auto transitions is that they sometimes play when they aren't needed.
            //The upside is that they can seemlessly add those transitions in so that they don't have to be done by hand.

            public class SpawnState : ActorComponent.ActorAnimationManager.AnimationState
            {
                /// <summary>
                /// Queues the spawn animation as the transition target and plays it at once unless
                /// another transition is already running.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return;

                    curAnimState._transitioningTo = curAnimState._actorComponent.SpawnAnim;

                    if (curAnimState._transitioning == false)
                    {
                        curAnimState._playAnimation(curAnimState._transitioningTo);
                    }
                }

                /// <summary>
                /// Always returns null, so the spawn state never leaves by its own logic.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    return null;
                }
            }

            //These arent in use by many things yet, but probably will be.
            public class AttackState : ActorComponent.ActorAnimationManager.AnimationState
            {
                /// <summary>
                /// Plays the attack animation the same way SpawnState plays the spawn animation.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return;

                    curAnimState._transitioningTo = curAnimState._actorComponent.AttackAnim;

                    if (curAnimState._transitioning == false)
                    {
                        curAnimState._playAnimation(curAnimState._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return null;

                    // The attack ends when the sprite shows its last frame, so the animation must
                    // not cycle.
                    if (curAnimState._actorComponent.AnimatedSprite.CurrentFrame == curAnimState._actorComponent.AnimatedSprite.FinalFrame)
                    {
                        // Exit runs before "idle" is returned so IsAttacking is already false when
                        // idle checks it; otherwise idle would send the machine straight back to
                        // "attack".
                        this.Exit(obj);
                        return "idle";
                    }
                    return null;

                }
                public override void Exit(IFSMObject obj)
                {
                    // Restores the default collision mask and clears IsAttacking so gameplay can
                    // start a new attack.
                    base.Exit(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return;

                    curAnimState._actorComponent.ResetCollisionObjects();

                    curAnimState._actorComponent.IsAttacking = false;
                }
            }

            public class SpecialMoveState : ActorComponent.ActorAnimationManager.AnimationState
            {
                /// <summary>
                /// A held object makes Enter return early; in both cases no animation is started
                /// here.
                /// </summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return;

                    if (curAnimState._actorComponent.HoldingObject == true)
                    {
                        return;
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return null;

                    // Returning null keeps the machine in the special state until something
                    // outside it changes the state.
                    return null; /*we are lying to return back to where we want to go*/

                }
                public override void Exit(IFSMObject obj)
                {
                    // Only the base exit work is done; the enemy reference is checked but not
                    // used.
                    base.Exit(obj);

                    MBPlayerAnimationManager curAnimState = obj as MBPlayerAnimationManager;

                    if (curAnimState._actorComponent == null)
                        return;
                }
            }
        }
        #endregion
    }


}
