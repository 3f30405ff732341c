/*
 * Implements the player actor for a Torque X platformer fighting game: it binds to a gamepad or AI
 * controller, tracks combat, carrying, gliding, bouncing and respawn state, and drives animation
 * through named FSM states. An attack starts when doAttack sets _isAttacking, which sends the
 * animation manager into "attack"; while that animation plays, _castAttack runs each update and
 * _attackPlayer chooses a clash or a knockback. PushedBack only stores a knockback, and the
 * physics states later apply it through _checkPush and _pushedBack. Death runs _die, which locks
 * movement and starts a timer whose handler either sends the reaper or respawns in place, ending
 * in _respawnAnimFinished. The nested physics and animation states read and reset the component's
 * flags (gotAttacked, CanAttack, MovementLock) as they enter and exit, and many methods use
 * _curPlayer and _myController, so _OnRegister must run before them.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using BelraDor.GUI;
using BelraDor.Platforms;


using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Materials;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Items;
using MBConfig;
using PickupObjects;

using BasePickup = PickupObjects.PickupObject;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using GameplayLogic;

using Packages;


#endregion

namespace BelraDor.Player
{
    [TorqueXmlSchemaType]
    public class MBBasePlayer: ActorComponent
    {



        #region Internal Members

        /// <summary>
        /// Created in _OnRegister: a gamepad controller for the first two registered players, an
        /// MBAIController for the rest. Movement locking, vibration and the heartbeat all go
        /// through it.
        /// </summary>
        private MBBaseController _myController;
        /// <summary>
        /// Taken from the animated sprite's animation data in _OnRegister and set to translucent
        /// and color-blended, so that the VisibilityLevel set in UpdateHealthState shows on screen.
        /// </summary>
        private SimpleMaterial material;

        //Variables for stats
        protected int _playerType;

        //STD vars
        protected string _playerName;
        /// <summary>
        /// Countdown in physics updates before a stored push is applied. _checkPush lowers it by
        /// one per update and applies the push once it reaches zero; the dead state pins it at -1.
        /// </summary>
        protected int _damageTime;

        //Attacking
        protected T2DSceneObject _theirObject;
        /// <summary>
        /// These fields, with _theirObject, hold the arguments of the last accepted PushedBack call
        /// until _checkPush replays them into _pushedBack.
        /// </summary>
        protected Vector2 _theirPosition;
        protected float _theirStrength;
        protected float _attackRange;
        protected float _grabRange;
        protected float _verticalForce;
        protected bool _nonDirectional;
        /// <summary>
        /// Set by PushedBack and cleared once the push is resolved. While it is set, later
        /// PushedBack calls are ignored, so only the first hit in a countdown counts.
        /// </summary>
        protected bool _isPushed;
        /// <summary>
        /// Set by doAttack. The idle, run and jump/fall animation states read it to enter "attack",
        /// a landed hit in _attackPlayer clears it, and AttackState.Exit clears it too.
        /// </summary>
        protected bool _isAttacking;

        //Attack Combos
        protected bool _canAttack;
        protected int _attackNumber;
        protected float _comboTime;
        /// <summary>
        /// Position in the current combo, 1 up to _maxCombo after doAttack. _attackPlayer compares
        /// the two players' counts to decide between a clash and a knockback.
        /// </summary>
        protected int _comboCount;

        //Attack Combo Animation Variables
        protected int _maxCombo;

        //Object picking up
        protected float _heavyObjectPenalty;
        /// <summary>
        /// Gate for Glide: while it is false, _glide is forced off.
        /// </summary>
        protected bool _allowGlide;
        /// <summary>
        /// Requested glide. In the in-air state, gliding with no horizontal input also folds
        /// inherited X velocity into _moveSpeed.
        /// </summary>
        protected bool _glide;
        /// <summary>
        /// Set each in-air update for a Defender whose shield is not in front and who is moving
        /// down. FallState and RunFallState use it to enter "glide", and GlideState leaves when it
        /// drops.
        /// </summary>
        protected bool _gliding;
        /// <summary>
        /// While false, checkCamera returns at once. DisableMovement clears it, and EnableMovement
        /// and _OnRegister set it.
        /// </summary>
        protected bool _bAdjustCamera = true;

        //For Bouncing
        protected float _lastBounceTime;
        /// <summary>
        /// _verticalThreshold and _horizontalThreshold serve as the throw momentum a holder gives
        /// to a player it throws in ThrowPlayer(MBBasePlayer).
        /// </summary>
        protected float _verticalThreshold;
        protected float _horizontalThreshold;
        /// <summary>
        /// Trampoline of the last bounce; it supplies JumpBounceMagnitude. A plain Bounce clears
        /// it, the trampoline overload sets it afterwards, and every on-ground update clears it
        /// again.
        /// </summary>
        protected TrampolinePlatformBehavior _trampoline;

        //Booleans
        protected bool _canMove = true;
        /// <summary>
        /// Must be true for PickUpObject to act, and PickUpObject clears it. The idle, run and
        /// jump/fall animation states enter "special" while it is set, and SpecialMoveState.Exit
        /// clears it.
        /// </summary>
        protected bool _canDoSpecial;
        /// <summary>
        /// Must be true for PickUpWeapon to act. Both PickUpWeapon and DropWeapon clear it.
        /// </summary>
        protected bool _canDoWeaponSwap;
        /// <summary>
        /// True while a pickup is carried. The jump and speed penalty that comes with it is applied
        /// in PickUpObject and undone in DropObject, so those two calls must stay paired.
        /// </summary>
        protected bool _holdingObject;
        protected bool _byObject;
        /// <summary>
        /// Defender shield stance, flipped by ToggleShieldPosition. While false, the head-shield
        /// platform is enabled, AttackState skips the attack, falls are capped at
        /// _maxGlideFallSpeed and ObjectHitPlayer returns at once.
        /// </summary>
        protected bool _shieldInFront = true;
        protected bool _holdingFlag;
        /// <summary>
        /// Set by GrabPlayer and cleared by DropPlayer. GrabPlayer returns early while it is true,
        /// so at most one player is grabbed at a time.
        /// </summary>
        protected bool _holdingPlayer;
        /// <summary>
        /// Set by PickUpWeapon and cleared by DropWeapon. doWeaponSwap and _die drop the weapon and
        /// revert the class only when it is set.
        /// </summary>
        protected bool _holdingWeapon;
        /// <summary>
        /// Set by both ThrowPlayer overloads and cleared by the on-ground state. While it is set,
        /// the in-air state does not merge inherited X velocity into _moveSpeed when the direction
        /// flips.
        /// </summary>
        protected bool _thrown;
        /// <summary>
        /// Set by _startDropPlayerTimer and cleared when that timer's handler runs.
        /// </summary>
        protected bool _dropTimerOn;
        /// <summary>
        /// Cleared by _checkKick once _kickTime has counted down to zero.
        /// </summary>
        protected bool _gotKicked;
        /// <summary>
        /// True for players given an MBAIController in _OnRegister. Only these track player
        /// contacts in OnCollision, and they start with 7 health instead of 10.
        /// </summary>
        protected bool _bAIPlayer;
        /// <summary>
        /// Set in OnCollision for AI players: true when the touched player has the same TeamColor
        /// as this one.
        /// </summary>
        protected bool _bCollideTeam;
        /// <summary>
        /// Set in OnCollision for AI players: true while the last contact was with an object of the
        /// player type, false after any other contact.
        /// </summary>
        protected bool _bPlayerCollide;
        protected int _curCamPosition = -1;
        /// <summary>
        /// Index returned by CameraMgr.CreateCamera in _OnRegister; checkCamera moves the camera
        /// with this index.
        /// </summary>
        protected int _camIndex;
        /// <summary>
        /// Player component found on an AI player's last player contact in OnCollision, or null
        /// after a contact with anything else.
        /// </summary>
        protected MBBasePlayer _CollidingPlayer;

        //Vars for glide control
        protected float _maxGlideFallSpeed = 20.0f;
        //vars for collision detection
        protected int _kickTime;

        //Anim things
        private List<string> hitAnimationList = new List<string>();
        /// <summary>
        /// Animation data for each animation state. The setters for the one-shot animations assert
        /// that the data does not cycle, because those states wait for IsAnimationPlaying to turn
        /// false before they leave.
        /// </summary>
        protected T2DAnimationData _getUpAnim;
        protected T2DAnimationData _spawnAnim;
        protected T2DAnimationData _glideAnim;
        protected T2DAnimationData _transformAnim;
        protected T2DAnimationData _landAnim;
        protected T2DAnimationData _specialAnim;
        private T2DAnimationData _clashAnim;
        private T2DAnimationData _attackAnim;
        private T2DAnimationData _hitAnim1;
        private T2DAnimationData _hitAnim2;
        private T2DAnimationData _hitAnim3;
        private T2DAnimationData _hitAnim4;

        protected WeaponComponent _myWeapon;
        /// <summary>
        /// True from _respawn until the spawn animation ends. While it is set, the dead state holds
        /// the body still and will not leave, and RespawnTimer_Elapsed skips its own call to
        /// _respawnAnimFinished.
        /// </summary>
        protected bool _spawning;

        /// <summary>
        /// Set to this in _OnRegister. KickPlayer, _castAttack, ToggleShieldPosition and
        /// _updateClassStatus act through it, so they need registration to have happened.
        /// </summary>
        protected MBBasePlayer _curPlayer;

        //for Specials
        protected T2DSceneObject _otherObject;

        //Head Shield
        protected T2DSceneObject _myHead;
        /// <summary>
        /// FloatingPlatform cloned and mounted by _attachShield. It starts disabled and hidden, and
        /// ToggleShieldPosition enables it while the Defender's shield is not in front.
        /// </summary>
        protected FloatingPlatform _headShield;

        //Team stuff
        protected string _teamColor = "";
        /// <summary>
        /// While false, both Bounce overloads return without any effect.
        /// </summary>
        protected bool _allowBounce = true;

        //Special Move Stuffw
        public delegate void SpecialMoveFunction(MBBasePlayer curP, T2DSceneObject otherObject);
        /// <summary>
        /// Invoked by doSpecial with _curPlayer and _otherObject and no null check, so it has to be
        /// assigned through SpecialMoveHandler before a special is triggered.
        /// </summary>
        protected SpecialMoveFunction _specialMoveHandler;

        //Sounds
        protected WaveBank _pWaveBank;
        /// <summary>
        /// Sound bank loaded in _OnRegister; PlaySound looks up cues by name in it.
        /// </summary>
        protected SoundBank _playerBank;
        /// <summary>
        /// Cue most recently started by PlaySound, which stops it at once before starting the next
        /// one, so each player plays one sound at a time.
        /// </summary>
        protected Cue _playerSounds;
        /// <summary>
        /// Object name that RespawnTimer_Elapsed looks up in the object database; when no object
        /// matches, the player respawns in place.
        /// </summary>
        protected string _reaperName;

        /// <summary>Respawn position of this actor. used when the actor is respawning.</summary>
        protected Vector2 _diedAt;

        /// <summary>
        /// One-shot 3000-interval timer created by _startDropPlayerTimer; each call replaces the
        /// previous instance.
        /// </summary>
        protected Packages.MBTimer DropPlayerTimer;
        /// <summary>
        /// First collision image of the actor, cast with as, so it is null if that image is not a
        /// T2DPolyImage.
        /// </summary>
        protected T2DPolyImage _CollisionPoly;

        /// <summary>
        /// Set in _OnRegister for the player-1 controller, and in two-player mode also for player
        /// 2. When true, the physics states and DisableMovement call checkCamera.
        /// </summary>
        protected bool isSinglePlayer = false;
        /// <summary>
        /// Marks a target that has already taken the plain-hit branch of _attackPlayer, so the rest
        /// of the same swing cannot push it again. Many animation states clear it in Enter.
        /// </summary>
        protected bool gotAttacked = false;


        #endregion

        #region Properties

        public String ReaperName
        {
            get
            {
                return _reaperName;
            }
            set
            {
                _reaperName = value;
            }
        }

        #region Standard Properties

        public int PlayerType
        {
            get
            {
                return _playerType;
            }
            set
            {
                _playerType = value;
            }
        }

        public String PlayerName
        {
            get
            {
                return _playerName;
            }
            set
            {
                _playerName = value;
            }
        }

        public String TeamColor
        {
            get
            {
                return _teamColor;
            }

            set
            {
                _teamColor = value;
            }
        }

        public bool TeamCollide
        {
            get
            {
                return _bCollideTeam;
            }
            set
            {
                _bCollideTeam = value;
            }
        }

        public bool CanMove
        {
            get
            {
                return _canMove;
            }
            set
            {
                _canMove = value;
            }
        }

        public bool PlayerCollide
        {
            get
            {
                return _bPlayerCollide;
            }
            set
            {
                _bPlayerCollide = value;
            }
        }

        public MBBasePlayer CollidingPlayer
        {
            get
            {
                return _CollidingPlayer;
            }
            set
            {
                _CollidingPlayer = value;
            }            
        }

        public int DamageTime
        {
            get
            {
                return _damageTime;
            }
            set
            {
                _damageTime = value;
            }
        }

        public bool IsAttacking
        {
            get
            {
                return _isAttacking;
            }
            set
            {
                _isAttacking = value;
            }
        }

        public float AttackRange
        {
            get
            {
                return _attackRange;
            }
            set
            {
                _attackRange = value;
            }
        }

        public float GrabRange
        {
            get
            {
                return _grabRange;
            }
            set
            {
                _grabRange = value;
            }
        }

        public bool CanAttack
        {
            get
            {
                return _canAttack;
            }
            set
            {
                _canAttack = value;
            }
        }

        public bool GotAttacked
        {
            get
            {
                return gotAttacked;
            }
            set
            {
                gotAttacked = value;
            }
        }

        public bool AllowGlide
        {
            get
            {
                return _allowGlide;
            }
            set
            {
                _allowGlide = value;
            }
        }

        public bool CanDoSpecial
        {
            get
            {
                return _canDoSpecial;
            }
            set
            {
                _canDoSpecial = value;
            }
        }

        public bool CanDoWeaponSwap
        {
            get
            {
                return _canDoWeaponSwap;
            }
            set
            {
                _canDoWeaponSwap = value;
            }
        }

        public bool HoldingObject
        {
            get
            {
                return _holdingObject;
            }
            set
            {
                _holdingObject = value;
            }
        }

        public bool ByObject
        {
            get
            {
                return _byObject;
            }
            set
            {
                _byObject = value;
            }
        }

        public bool ShieldInFront
        {
            get
            {
                return _shieldInFront;
            }
            set
            {
                _shieldInFront = value;
            }
        }

        public bool HoldingFlag
        {
            get
            {
                return _holdingFlag;
            }
            set
            {
                _holdingFlag = value;
            }
        }

        public bool HoldingPlayer
        {
            get
            {
                return _holdingPlayer;
            }
            set
            {
                _holdingPlayer = value;
            }
        }

        public int MaxCombo
        {
            get
            {
                return _maxCombo;
            }
            set
            {
                _maxCombo = value;
            }
        }

        public int ComboCount
        {
            get
            {
                return _comboCount;
            }
            set
            {
                _comboCount = value;
            }
        }

        public float ComboTime
        {
            get
            {
                return _comboTime;
            }
            set
            {
                _comboTime = value;
            }
        }

        public int AttackNumber
        {
            get
            {
                return _attackNumber;
            }
            set
            {
                _attackNumber = value;
            }
        }

        public float HeavyObjectPenalty
        {
            get
            {
                return _heavyObjectPenalty;
            }
            set
            {
                _heavyObjectPenalty = value;
            }
        }

        /// <summary>
        /// Reads and writes the inherited _pushForce. _attackPlayer passes it as both the knockback
        /// strength and the damage, and half of it, rounded up, as the vertical force.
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

        public float HorizontalThreshold
        {
            get
            {
                return _horizontalThreshold;
            }
            set
            {
                _horizontalThreshold = value;
            }
        }

        public float VerticalThreshold
        {
            get
            {
                return _verticalThreshold;
            }
            set
            {
                _verticalThreshold = value;
            }
        }

        /// <summary>
        /// Hands out the list itself, not a copy; CopyTo therefore leaves the clone sharing the
        /// same list instance.
        /// </summary>
        public List<String> HitAnimationList
        {
            get
            {
                return hitAnimationList;
            }
            set
            {
                hitAnimationList = value;
            }
        }

        public T2DSceneObject MyHead
        {
            get
            {
                return _myHead;
            }
            set
            {
                _myHead = value;
            }
        }

        public T2DAnimationData HitAnim1
        {
            get
            {
                return _hitAnim1;
            }
            set
            {
                _hitAnim1 = value;
            }
        }

        public T2DAnimationData HitAnim2
        {
            get
            {
                return _hitAnim2;
            }
            set
            {
                _hitAnim2 = value;
            }
        }

        public T2DAnimationData HitAnim3
        {
            get
            {
                return _hitAnim3;
            }
            set
            {
                _hitAnim3 = value;
            }
        }

        public T2DAnimationData HitAnim4
        {
            get
            {
                return _hitAnim4;
            }
            set
            {
                _hitAnim4 = value;
            }
        }

        public T2DAnimationData GlideAnim
        {
            get
            {
                return _glideAnim;
            }
            set
            {
                _glideAnim = value;
            }
        }

        public T2DAnimationData TransformAnim
        {
            get
            {
                return _transformAnim;
            }
            set
            {
                _transformAnim = value;
            }
        }

        public T2DAnimationData LandAnim
        {
            get
            {
                return _landAnim;
            }
            set
            {
                _landAnim = value;
            }
        }

        public T2DAnimationData SpecialAnim
        {
            get
            {
                return _specialAnim;
            }
            set
            {
                _specialAnim = value;
            }
        }

        public T2DAnimationData AttackAnim
        {
            get
            { return
                _attackAnim; }
            set
            {
                // A null value skips the assert, so the animation can still be cleared.
                if (value != null)
                    Assert.Fatal(!value.AnimationCycle, 
                        "AttackAnim should not cycle. Specify an animation that doesn't cycle.");

                 _attackAnim = value;
            }
        }

        public T2DAnimationData ClashAnim
        {
            get
            {
                return _clashAnim;
            }
            set
            {
                if (value != null)
                    Assert.Fatal(!value.AnimationCycle, 
                       "ClashAnim should not cycle. Specify an animation that doesn't cycle.");

                 _clashAnim = value;
            }
        }

        public T2DAnimationData GetUpAnim
        {
            get
            {
                return _getUpAnim;
            }
            set
            {
                if (value != null)
                    Assert.Fatal(!value.AnimationCycle,
                        "GetUpAnim should not cycle. Specify an animation that doesn't cycle.");

                _getUpAnim = value;
            }
        }

        public T2DAnimationData SpawnAnim
        {
            get
            {
                return _spawnAnim;
            }
            set
            {
                if (value != null)
                    Assert.Fatal(!value.AnimationCycle,
                        "SpawnAnim should not cycle. Specify an animation that doesn't cycle.");

                _spawnAnim = value;
            }
        }

        public FloatingPlatform HeadShield
        {
            get
            {
                return _headShield;
            }
            set
            {
                _headShield = value;
            }
        }

        public MBBasePlayer CurPlayer
        {
            get
            {
                return _curPlayer;
            }
        }

        public T2DPolyImage CollisionPoly
        {
            get
            {
                return _CollisionPoly;
            }
        }

        public SpecialMoveFunction SpecialMoveHandler
        {
            get
            {
                return _specialMoveHandler;
            }
            set
            {
                _specialMoveHandler = value;
            }
        }

        /// <summary>
        /// True while jumping and within _jumpTimeThreshold seconds of the last bounce; the
        /// threshold is scaled by 1000 to match TorqueTime. With a threshold of 0.25 and a bounce
        /// at 5000, it stays true until 5250.
        /// </summary>
        protected bool JumpBouncing
        {
            get
            {
                return _Jumping && TorqueEngineComponent.Instance.TorqueTime - _lastBounceTime < _jumpTimeThreshold * 1000.0f;
            }
        }

        /// <summary>
        /// Falls back to the ordinary _jumpForce when no trampoline is recorded.
        /// </summary>
        protected float JumpBounceMagnitude
        {
            get
            {
                if (_trampoline == null)
                    return _jumpForce;

                return _trampoline.JumpBounceMagnitude;
            }
        }
        #endregion
        #endregion

        #region Public Methods & Functions

        /// <summary>
        /// Starts or continues a combo. It restores the default collision mask, drops any carried
        /// object, then advances _comboCount and raises the attack flag for the animation states.
        /// With _maxCombo 3 and continueCombo true, successive calls give counts 1, 2, 3, 1, 2;
        /// with false, every call gives 1.
        /// </summary>
        public virtual void doAttack(bool continueCombo)
        {
            // Returns while _canAttack is true. AttackState sets it for the whole attack
            // animation, so a new press cannot restart a swing that is still running.
            if (_canAttack)
                return;

            ResetCollisionObjects();
   
            if (HoldingObject)
            {
                DropObject();
            }

            // The wrap to 0 happens before the increment, so a full combo restarts at 1, never at
            // 0.
            if (continueCombo)
            {
                if (_comboCount >= _maxCombo)
                    _comboCount = 0;
            }
            else
                _comboCount = 0;

            _comboCount++;

            _isAttacking = true;
        }

        /// <summary>
        /// Queues a knockback instead of applying it. The on-ground and in-air states call
        /// _checkPush every update while _isPushed is set, and _checkPush applies the push once
        /// _damageTime counts down to zero.
        /// </summary>
        public virtual void PushedBack(T2DSceneObject theirObject, Vector2 theirPosition, float theirStrength, float verticalForce, bool nonDirectional)
        {
            // Only the first push is kept until it is resolved; later ones are dropped, not
            // merged.
            if (_isPushed)
                return;

            _isPushed = true;
            _theirObject = theirObject;
            _theirPosition = theirPosition;
            _theirStrength = theirStrength;
            _verticalForce = verticalForce;
            _nonDirectional = nonDirectional;
        }

        /// <summary>
        /// Puts the animation FSM into "clash", which plays ClashAnim and returns to "idle" when it
        /// ends. _attackPlayer and a Defender's block in _pushedBack call it.
        /// </summary>
        public virtual void Clash()
        {
            FSM.Instance.SetState(this._animationManager, "clash");
        }

        /// <summary>
        /// Grabs the first other player within _grabRange found in the controllers' mover lists,
        /// then GrabPlayer refuses further grabs.
        /// </summary>
        public virtual void CheckGrabPlayer() //This acts as both a KickPlayer and a Throw
        {

            // Scans the movers of every controller, AI ones included. Distances are measured
            // between actor positions, and this player is excluded by the reference check, not by
            // distance.
            foreach (MBBaseController _playerController in Game.Instance.Players)
            {
                foreach (MBBasePlayer otherPlayer in _playerController.Movers)
                {
      
                    float theDistance = Vector2.Distance(otherPlayer._actor.Position, _actor.Position);
                    if (theDistance <= _grabRange && otherPlayer != this)
                    {
                        GrabPlayer(otherPlayer.Actor);
                    } 
                }
            }
        }

        /// <summary>
        /// Mounts the other player's actor on ours, with rotation 90 and inherited flip, and clears
        /// that player's _onGround so it no longer counts as grounded while held.
        /// </summary>
        public virtual void GrabPlayer(T2DSceneObject theirPlayer)
        {
            if (_holdingPlayer)
                return;

            // Objects without an MBBasePlayer component cannot be grabbed, and the held flag stays
            // unchanged.
            MBBasePlayer _CollPlayer = theirPlayer.Components.FindComponent<MBBasePlayer>();
            if (_CollPlayer == null)
                return;

            // Negative Y points up in this scene (jumps use negative Y velocity), so the held
            // player sits 0.7 units above our origin.
            Vector2 _offset = new Vector2(0.0f, -0.7f);

            _CollPlayer._onGround = false;
            theirPlayer.Mount(_actor, "", _offset, 90.0f, false);
            theirPlayer.InheritMountFlip = true;
            this._holdingPlayer = true;
        }

        /// <summary>
        /// Knocks back every other mover within _attackRange, except those whose controller has
        /// MovementLock set, and every free pickup in range. Players go to ThrowPlayer(bool) and
        /// pickups to ThrowBomb, with the side taken from the sign of the X offset.
        /// </summary>
        public virtual void KickPlayer()
        {

            foreach (MBBaseController _playerController in Game.Instance.Players)
            {
                // MovementLock is set while a player is dead, damaged or transforming, so players
                // in those states cannot be kicked again.
                if (_playerController.MovementLock)
                    continue;

                foreach (MBBasePlayer otherPlayer in _playerController.Movers)
                {
                    if (otherPlayer == this._curPlayer)
                        continue;

                    // direction = us minus them. A negative X means the target is to our right, so
                    // ThrowPlayer(false) sends it right.
                    float theDistance = Vector2.Distance(this._curPlayer._actor.Position, otherPlayer._actor.Position);
                    if (theDistance <= _attackRange)
                    {
                        Vector2 direction;
                        direction = this._curPlayer._actor.Position - otherPlayer._actor.Position;
                        direction.Normalize();
                        if (direction.X < 0)
                            otherPlayer.ThrowPlayer(false);
                        else
                            otherPlayer.ThrowPlayer(true);
                    }
                }
            }
            // Pickups that are exploding or already mounted (held) are skipped; the others are
            // sent away by the same X-sign rule used for players.
            foreach (BasePickup _curInstance in Game.Instance.PickupObjects)
            {

                if (_curInstance.IsExploding || _curInstance.SceneObject.IsMounted)
                    continue;

                float theDistance = Vector2.Distance(this._curPlayer._actor.Position, _curInstance.Actor.Position);
                if (theDistance <= _attackRange)
                {
                    Vector2 direction;
                    direction = this._curPlayer._actor.Position - _curInstance.Actor.Position;
                    direction.Normalize();
                    if (direction.X < 0)
                        _curInstance.ThrowBomb(false);
                    else
                        _curInstance.ThrowBomb(true);
                }
            }
        }

        /// <summary>
        /// Throws every mounted object that carries an MBBasePlayer component, using our thresholds
        /// as momentum, then clears the held flag even when nothing was found.
        /// </summary>
        public virtual void DropPlayer()
        {

            List<T2DSceneObject> MountedList = new List<T2DSceneObject>();

            // The list holds everything mounted on the actor, including the head shield and
            // carried pickups, so the component check filters out what is not a player.
            _actor.GetMountedObjects("*", MountedList);
            for (int i = 0; i < MountedList.Count; i++)
            {
                MBBasePlayer heldPlayer = MountedList[i].Components.FindComponent<MBBasePlayer>();
                if(heldPlayer!=null)
                    heldPlayer.ThrowPlayer(this);
            }

            this._holdingPlayer = false;
        }

        /// <summary>
        /// Releases a held player: it dismounts, moves the actor 6 units up, then launches it using
        /// the holder's thresholds. X velocity is 100 times the horizontal threshold, Y velocity is
        /// -200 times the vertical one, and inherited velocity is 3000 times each. Thresholds (2,
        /// 1) give velocity (200, -200) and inherited velocity (6000, 3000).
        /// </summary>
        public virtual void ThrowPlayer(MBBasePlayer holdingPlayer)
        {
            float MomentumX = 0.0f;
            float MomentumY = 0.0f;

            base._actor.Dismount();

            // Lifting by 6 (negative Y is up) before the launch puts the released actor above the
            // spot where it was mounted.
            base._actor.WarpToPosition(new Vector2(base._actor.Position.X, base._actor.Position.Y - 6.0f), 0.0f);

            if (holdingPlayer != null)
            {
                MomentumX = holdingPlayer.HorizontalThreshold;
                MomentumY = holdingPlayer.VerticalThreshold;
            }
            // A holder with no horizontal movement speed drops the thrown player with no sideways
            // momentum.
            if (holdingPlayer != null && holdingPlayer.MoveSpeed.X == 0)
                MomentumX = 0.0f;

            _moveSpeed = Vector2.Zero;
            _actor.Physics.VelocityX = 100.0f * MomentumX;

            // A zero vertical threshold still gives a small upward pop of -20.
            if (MomentumY == 0.0f)
                _actor.Physics.VelocityY = -20.0f;
            else
                _actor.Physics.VelocityY = -200.0f * MomentumY;


            // Inherited velocity is reset before the throw momentum is added, so earlier knockback
            // does not stack with it.
            _inheritedVelocity = Vector2.Zero;
            _inheritedVelocity.X += (3000.0f * MomentumX);
            _inheritedVelocity.Y += (3000.0f * MomentumY);
            _onGround = false;
            _thrown = true;


        } //End ThrowPlayer

        /// <summary>
        /// Knockback used by KickPlayer. It drops anything carried or held and marks the player
        /// airborne and thrown; unless movement is locked, it also launches the player at -2000
        /// vertically and 1000 sideways and enters "damage".
        /// </summary>
        public virtual void ThrowPlayer(bool isObjectRight)
        {
            if (HoldingObject)
                DropObject();
            if (HoldingPlayer)
                DropPlayer();

            _onGround = false;
            _thrown = true;

            float throwDirection = 0.0f;
            // isObjectRight true means the kicker is to our right, so we fly left (-1); false
            // sends us right (+1).
            if (isObjectRight)
                throwDirection = -1.0f;
            else
                throwDirection = 1.0f;

            // Under MovementLock only the airborne and thrown flags change; no velocity is applied
            // and the animation state is kept.
            if (!_myController.MovementLock)
            {
                _actor.Physics.VelocityY = -2000.0f;
                _moveSpeed = Vector2.Zero;
                _actor.Physics.VelocityX = 1000.0f * throwDirection;
                _inheritedVelocity = Vector2.Zero;
                _inheritedVelocity.X += (10000.0f * throwDirection);
                _inheritedVelocity.Y += 10000.0f;
                FSM.Instance.SetState(this._animationManager, "damage");
            }
        }

        /// <summary>
        /// Hit from an object. Upward speed scales with damage (damage 4 gives VelocityY -20),
        /// sideways speed is 10 plus 1000 inherited, away from the object. It then applies the
        /// damage with our own actor as the source and vibrates at 0.8 for 8 if the player
        /// survives. Under MovementLock nothing happens at all, not even damage.
        /// </summary>
        public virtual void ObjectHitPlayer(int i_Damage, bool isObjectRight)
        {

            //If the player is a Defender...make him not fall in that case
            if (_playerType == ConfigGame.classDefender && _shieldInFront == false)
                return;

            if (HoldingObject)
                DropObject();

            float throwDirection = 0.0f;
            if (isObjectRight)
                throwDirection = -1.0f;
            else
                throwDirection = 1.0f;
            
            if (!_myController.MovementLock)
            {
                // Only the vertical part depends on damage; the horizontal push is the same for
                // every object.
                _actor.Physics.VelocityY = -5.0f * i_Damage;
                _moveSpeed = Vector2.Zero;
                _actor.Physics.VelocityX = 10.0f * throwDirection;
                _inheritedVelocity = Vector2.Zero;
                _inheritedVelocity.X += (1000.0f * throwDirection);
                _inheritedVelocity.Y += 1000.0f;
                _onGround = false;
                TakeDamage(i_Damage, _actor);


                if (_alive) _vibrateController(0.8f, 8);

                return;
            }
        }

        public MBBaseController MyController
        {
            get { return _myController; }
        }

        /// <summary>
        /// Applies damage at most once per _damageTimeout seconds; hits that arrive sooner are
        /// ignored. Health is clamped to [0, _maxHealth] and reaching 0 calls _die. Every applied
        /// hit, lethal ones included, then sets "damage", whose Execute moves a dead player on to
        /// "die".
        /// </summary>
        public virtual void TakeDamage(float i_Damage)
        {
            if (!_alive)
            {
                return;
            }

            // Check for damage timeout
            float time = TorqueEngineComponent.Instance.TorqueTime;
            // TorqueTime and _lastDamageTime are compared against the timeout scaled by 1000. With
            // a 0.5 s timeout, a hit at 1200 after one at 1000 is dropped, while one at 1600
            // lands.
            float timeElapsedSinceLastDamage = time - _lastDamageTime;
            if (timeElapsedSinceLastDamage < _damageTimeout * 1000.0f)
            {
                return;
            }

            // Update time of last damage
            _lastDamageTime = time;

            // Keeping the value from before the hit lets _die receive the damage actually taken
            // after clamping: 3 health hit for 5 reports 3.
            float healthBeforeHit = _health;

            // Apply damage
            _health -= i_Damage;

            // Clamp health to [0, maxHealth].
            _health = MathHelper.Clamp(_health, 0.0f, _maxHealth);

            // kill this actor?
            if (_health == 0.0f)
            {
                _die(healthBeforeHit - _health, _actor);
            }
            // Any applied hit knocks the player off a ladder.
            base._Climbing = false;
            FSM.Instance.SetState(_animationManager, "damage");
  
        }
        #region Respawn

        /// <summary>
        /// Public entry to _respawn, which does nothing while _allowRespawn is false.
        /// </summary>
        public virtual void Respawn()
        {
            _respawn();
        }

        #endregion
        #region Shield and Explosions

        /// <summary>
        /// Swaps the Defender's shield stance. Taking the shield out of front enables the
        /// head-shield platform, and bringing it back disables it. The animation set is then
        /// reassigned and the FSM reset to "idle". _headShield must exist, which _attachShield in
        /// _OnRegister ensures.
        /// </summary>
        public virtual void ToggleShieldPosition()
        {



            if (this._shieldInFront)
            {
                _shieldInFront = false;
                _headShield.PlatformEnabled = true;
               
            }

            else
            {
                _shieldInFront = true;
                _headShield.PlatformEnabled = false;
            }

            // Runs after the flag change, so AssignAnimation sees the new stance.
            Packages.AnimationMgr.AssignAnimation(_curPlayer);

            //Set the animation FSM back to idle
            FSM.Instance.SetState(_animationManager, "idle");

        }

        /// <summary>
        /// Applies an explosion as a non-directional push when the player is within explodeRange.
        /// Vertical force grows as distance shrinks: range / (distance + 1), so range 20 at
        /// distance 4 gives 4. With level looping on, it also measures the distance across the wrap
        /// seam in both directions through CheckLoopExplosion.
        /// </summary>
        public virtual void CheckIfExploded(T2DSceneObject explodingObject, float explodingForce, float explodeRange)
        {
            float _VerticalForce = 0.0f;

            float _ExplodingDistance = Vector2.Distance(explodingObject.Position, _actor.Position);
            if (_ExplodingDistance < explodeRange)
            {
                // The +1 keeps the divisor at least 1, so an explosion at zero distance gives a
                // force equal to the range, not a division by zero.
                _VerticalForce = explodeRange / (_ExplodingDistance + 1);
                _pushedBack(explodingObject, explodingObject.Position, explodingForce, _VerticalForce, true);
            }
            else if (ConfigGame.EnableLevelLoop)
            {
                // First wrap case: object near ArenaStart and player near ArenaEnd. The push
                // origin is set at ArenaEnd, on the player's side of the seam.
                float ObjectToStartDist = Vector2.Distance(explodingObject.Position, new Vector2(ArenaPlatform.Arena.ArenaStart, 0.0f));
                float PlayerToEndDist = Vector2.Distance(_actor.Position, new Vector2(ArenaPlatform.Arena.ArenaEnd, 0.0f));
                if (CheckLoopExplosion(ObjectToStartDist, PlayerToEndDist, explodeRange, ref _VerticalForce))
                {
                    _pushedBack(explodingObject, new Vector2(ArenaPlatform.Arena.ArenaEnd, 0.0f), explodingForce, _VerticalForce, true);
                }
                else
                {
                    // Mirror case: player near ArenaStart and object near ArenaEnd, with the push
                    // origin at ArenaStart.
                    ObjectToStartDist = Vector2.Distance(_actor.Position, new Vector2(ArenaPlatform.Arena.ArenaStart, 0.0f));
                    PlayerToEndDist = Vector2.Distance(explodingObject.Position, new Vector2(ArenaPlatform.Arena.ArenaEnd, 0.0f));
                    if (CheckLoopExplosion(ObjectToStartDist, PlayerToEndDist, explodeRange, ref _VerticalForce))
                    {
                        _pushedBack(explodingObject, new Vector2(ArenaPlatform.Arena.ArenaStart, 0.0f), explodingForce, _VerticalForce, true);
                    }
                }
            }

            return;
        }

        #endregion

        /// <summary>
        /// Restores the default collision mask, then invokes the assigned special-move delegate on
        /// _curPlayer and _otherObject.
        /// </summary>
        public virtual void doSpecial()
        {
            this.ResetCollisionObjects();
            
            _specialMoveHandler(_curPlayer, _otherObject);
        }

        /// <summary>
        /// Acts only while a weapon is held: it drops the weapon and reverts to classBase
        /// attributes, which also enters the "transform" state.
        /// </summary>
        public virtual void doWeaponSwap()
        {
            this.ResetCollisionObjects();
            if (_holdingWeapon)
            {
                this.DropWeapon();
                _updateClassStatus(ConfigGame.classBase);
            }
        }

        /// <summary>Ready to pickup something. Is it ours?</summary>
        public virtual void PickUpObject(PickupObject obj)
        {
            // Refuses unless a special is armed and nothing is carried, and the object is free, is
            // not a weapon and is not mounted; weapons go through PickUpWeapon.
            if (!CanDoSpecial || HoldingObject || obj.IsHeld || obj.IsWeapon || obj.SceneObject.IsMounted)
                return;


            // Clearing CanDoSpecial consumes the press, so the idle and run states do not also
            // enter "special" from it.
            CanDoSpecial = false;
            // HolderTeam is what _die reads to credit or charge deathmatch kills made with this
            // object.
            obj.HolderTeam = _teamColor;
            obj.ObjectCollected(_actor);
            _holdingObject = true;
            obj.SceneObject.Visible = false;

            // Jump force and top speed are divided by the penalty, and DropObject multiplies them
            // back. A penalty of 2 halves both while carrying, and a penalty of 1 leaves them
            // unchanged.
            _jumpForce = (_jumpForce/ _heavyObjectPenalty);
            _maxMoveSpeed = (_maxMoveSpeed / _heavyObjectPenalty);


            Packages.AnimationMgr.AssignAnimation(this.CurPlayer);

            //Set the animation FSM back to idle
            FSM.Instance.SetState(this._animationManager, "idle");
        }

        /// <summary>Ready to pickup something. Is it ours?</summary>
        public virtual void PickUpWeapon( PickupObject weaponObj )
        {
            // Only objects with a WeaponPickup component count as weapons.
            WeaponPickup _curWeapon = weaponObj.SceneObject.Components.FindComponent<WeaponPickup>();
            if (_curWeapon == null)
                return;

            // Ignored if the weapon is already held, if weapon swapping is not armed, or if the
            // weapon's type equals our current class.
            if ((_curWeapon.IsHeld) || (!_canDoWeaponSwap) || (_curWeapon.WeaponType == _playerType))
                return;

            // A weapon already held is dropped first; DropWeapon clears _canDoWeaponSwap, and the
            // next line clears it in the other case too.
            if (_holdingWeapon)
                DropWeapon();

            _canDoWeaponSwap = false;
            _curWeapon.ObjectCollected(_actor);
            _holdingWeapon = true;
            // Switches attributes to the weapon's class and plays "transform", which locks
            // movement until that animation ends.
            _updateClassStatus(_curWeapon.WeaponType);

            
        }



        /// <summary>
        /// Undoes the carry penalty and releases every mounted pickup through ResolveDrop, making
        /// it visible again. The multiply happens even when nothing is mounted, so it must only
        /// follow a matching PickUpObject. doAttack, both ThrowPlayer overloads, ObjectHitPlayer
        /// and _pushedBack call it only when HoldingObject is set.
        /// </summary>
        public virtual void DropObject()
        {
            _jumpForce = (_jumpForce * _heavyObjectPenalty);
            _maxMoveSpeed = (_maxMoveSpeed * _heavyObjectPenalty);

            List<T2DSceneObject> MountedList = new List<T2DSceneObject>();

            _actor.GetMountedObjects("*", MountedList);
            for (int i = 0; i < MountedList.Count; i++)
            {
                PickupObject pickup = MountedList[i].Components.FindComponent<PickupObject>();
                if (pickup == null)
                    continue;

                pickup.ResolveDrop(this);
                pickup.SceneObject.Visible = true;
            }
            _holdingObject = false;
            

            Packages.AnimationMgr.AssignAnimation(this.CurPlayer);

            //Set the animation FSM back to idle
            FSM.Instance.SetState(this._animationManager, "idle");
        }

        /// <summary>
        /// Releases every mounted WeaponPickup through ResolveDrop and clears both weapon flags.
        /// Class attributes are not touched here; doWeaponSwap and _die revert them with
        /// _updateClassStatus afterwards.
        /// </summary>
        public virtual void DropWeapon()
        {
            List<T2DSceneObject> MountedList = new List<T2DSceneObject>();

            _actor.GetMountedObjects("*", MountedList);
            for (int i = 0; i < MountedList.Count; i++)
            {
                WeaponPickup weapon = MountedList[i].Components.FindComponent<WeaponPickup>();
                if (weapon == null)
                    continue;

                weapon.ResolveDrop(this);
            }

            CanDoWeaponSwap = false;
            _holdingWeapon = false;           
        }

        #region Collision Handling



        /// <summary>
        /// Chooses how each contact is resolved. Platform contacts add ResolveActorCollision to the
        /// resolve delegate, and any other contact sets it to null. Touching a ladder enables that
        /// ladder's component. AI players also record whether the contact is a player and whether
        /// it is a teammate.
        /// </summary>
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            if (ourObject == theirObject)
                return;

            // the code below is similar to the code in PlatformerActorComponent::OnCollision

            // if we are colliding with a platform, setup platform resolution
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType))
            {
                // Added with += so any resolver already in the delegate is kept as well.
                resolve += new T2DResolveCollisionDelegate(ResolveActorCollision);
            }

            else
                resolve = null;

            // if we are colliding with a ladder, enable it for climbing behavior
            if (theirObject.TestObjectType(PlatformerData.LadderObjectType))
            {
                LadderComponent ladder = theirObject.Components.FindComponent<LadderComponent>();
                if (ladder != null) ladder.Enabled = true;
             
            }

            // Only AI players update _bPlayerCollide, _bCollideTeam and _CollidingPlayer; for
            // human players these keep whatever values they last had.
            if(this._bAIPlayer)
                if (theirObject.TestObjectType(PlatformerData.PlayerObjectType))
                {
                    this._bPlayerCollide = true;
                    MBBasePlayer otherPlayer = theirObject.Components.FindComponent<MBBasePlayer>();
                    if (otherPlayer.TeamColor == _teamColor)
                        _bCollideTeam = true;
                    else
                        _bCollideTeam = false;

                    this._CollidingPlayer = otherPlayer;
                        
                }
                else
                {
                    _bPlayerCollide = false;
                    _CollidingPlayer = null;
                }

        } // OnCollision

        /// <summary>
        /// Replaces the actor's whole velocity with the given one rather than adding to it.
        /// </summary>
        public virtual void InheritShieldVelocity(Vector2 i_ShieldVelocity)
        {
              _actor.Physics.Velocity = i_ShieldVelocity;
        }



        #endregion
        #region Movement

        /// <summary>
        /// Freezes this player: collisions off and _canMove false. For players with a camera,
        /// checkCamera runs once on focus_object before camera tracking is turned off, so the order
        /// of these two steps matters.
        /// </summary>
        public void DisableMovement(T2DSceneObject focus_object)
        {
            _actor.CollisionsEnabled = false;
            _canMove = false;

            if(isSinglePlayer)
                checkCamera(focus_object);
            _bAdjustCamera = false;
        }

        /// <summary>
        /// Reverses DisableMovement. If the actor is more than 40 units from its respawn point it
        /// is warped back there, keeping its rotation, before camera tracking resumes.
        /// </summary>
        public void EnableMovement()
        {
            _actor.CollisionsEnabled = true;
            _canMove = true;

            // Distances of 40 or less leave the actor where it is.
            if (Vector2.Distance(_actor.Position, _respawnPosition) > 40.0f) //Big distance
                _actor.WarpToPosition(_respawnPosition, _actor.Rotation);
            _bAdjustCamera = true;
        }

        /// <summary>Bounce off a trampoline (via our onGround state) with a bounce magnitude.</summary>
        public virtual void Bounce(float bounceMagnitude)
        {
            if (!_allowBounce)
            {
                return;
            }

            // Negative Y is upward, so the magnitude becomes an upward velocity.
            _actor.Physics.VelocityY = -bounceMagnitude;

            FSM.Instance.SetState(_animationManager, "jump");
            _onGround = false;
            // This time stamp opens the JumpBouncing window that the in-air state checks every
            // update.
            _lastBounceTime = TorqueEngineComponent.Instance.TorqueTime;
            // Cleared here; the trampoline overload sets it again after this call returns.
            _trampoline = null;
        }

        /// <summary>Bounce off a trampoline (via our onGround state). </summary>
        public virtual void Bounce(TrampolinePlatformBehavior trampoline)
        {
            if (!_allowBounce)
            {
                return;
            }

            // The order matters: Bounce(float) sets _trampoline to null, so it is assigned only
            // after that call.
            Bounce(trampoline.BounceMagnitude);

            _trampoline = trampoline;
        }
        #endregion
        #region HealthAndState
        /// <summary>
        /// Fades the sprite as health drops: visibility is health × 1.8 / max, with a floor of 0.6.
        /// For max 10, health 5 gives 0.9, health 2 gives 0.36 raised to 0.6, and full health gives
        /// 1.8.
        /// </summary>
        public void UpdateHealthState( )
        {
            float visibilityLevel = (_health * 1.8f) / _maxHealth;  //This allows the 'dead' animation to play

            if (visibilityLevel < 0.6f)
                visibilityLevel = 0.6f;

            _actor.VisibilityLevel = visibilityLevel; //Change health state
        }
        #endregion
        #region Miscellaneous

        /// <summary>Just reset all the collision objects in the action set to the platformer default.
        /// is called from places such as on startup of the actor object, etc. </summary>
        public void ResetCollisionObjects()
        {
            // Replaces the whole mask, including changes made during an attack, with the default
            // set that covers platforms, triggers, collectibles, pickups, other players and flags.
            _actor.Collision.CollidesWith = (
                                            PlatformerData.PlatformObjectType +
                                            PlatformerData.ActorTriggerObjectType +
                                            PlatformerData.CollectibleObjectType +
                                            PlatformerData.PickupTriggerType +
                                            PlatformerData.DamageTriggerObjecType + 
                                            PlatformerData.PlayerObjectType +
                                            PlatformerData.FlagTriggerType);
            if (PlayerType == ConfigGame.classDefender && ShieldInFront)
                _actor.Collision.CollidesWith += PlatformerData.PlayerObjectType;
        }

        #endregion

        #region Save and Load

        /// <summary>
        /// Copies animation settings onto a clone after the base copy. The setters run, so the
        /// non-cycling asserts apply to the copied data, and the clone receives the same
        /// HitAnimationList instance.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            MBBasePlayer copy = (MBBasePlayer)obj;

            copy.AttackAnim = AttackAnim;
            copy.ClashAnim = ClashAnim;
            copy.GetUpAnim = GetUpAnim;
            copy.DamageAnim = DamageAnim;
            copy.SpawnAnim = SpawnAnim;
            copy.GlideAnim = GlideAnim;
            copy.HitAnimationList = HitAnimationList;
        }

        /// <summary>
        /// Stores the glide request, forced to false while gliding is not allowed.
        /// </summary>
        public virtual void Glide(bool value)
        {
            if (!_allowGlide)
                _glide = false;
            else
                _glide = value;
        }

        #endregion
        /// <summary>Play sound.</summary>
        public virtual void PlaySound( string curSound )
        {
            // Stopping the previous cue immediately means a new sound always cuts off the last
            // one.
            if( _playerSounds != null && _playerSounds.IsPlaying )
            {
                _playerSounds.Stop( AudioStopOptions.Immediate );
            }

            // A new cue is looked up by name in _playerBank on every call.
            _playerSounds = _playerBank.GetCue( curSound );

            if (!_playerSounds.IsPlaying)
                _playerSounds.Play();

        }

        #endregion

        #region Internal Methods

        /// <summary>Called if something important happens.</summary>
        protected void _updateClassStatus( int weaponType )
        {

            //Set the Shield for the Defender
            if (_playerType == ConfigGame.classDefender)
                MBDefenderBehavior.DisableShield(_curPlayer);

            //Set the Attributes of the new type, which might change _playerType
            switch (weaponType)
            {
                // Only these three classes change attributes; any other value still goes on to
                // "transform".
                case ConfigGame.classBase:
                    MBBaseBehavior.SetAttributes(_curPlayer);
                    break;
                case ConfigGame.classHeavy:
                    MBHeavyBehavior.SetAttributes(_curPlayer);
                    break;
                case ConfigGame.classDefender:
                    MBDefenderBehavior.SetAttributes(_curPlayer);
                    break;
            }

            // The transform state locks movement and stops the actor until its animation ends, and
            // its Exit clears the lock.
            FSM.Instance.SetState(this._animationManager, "transform");
            return;
        }

        protected void DrawAttackCollisionBox()
        {
        }

        /// <summary>
        /// Adds the two distances to opposite arena edges to measure the path across the wrap seam.
        /// If the sum is under explodeRange + 10, it sets verticalForce to range / (sum + 1) and
        /// returns true. Range 20 with distances 6 and 9: sum 15 is under 30, so the force is 20 /
        /// 16 = 1.25.
        /// </summary>
        protected bool CheckLoopExplosion(float distObjectToStart, float distObjectToEnd, float explodeRange, ref float verticalForce)
        {
            float _TotalDistance = distObjectToStart + distObjectToEnd;
            if (_TotalDistance < (explodeRange + 10.0f))
            {
                verticalForce = explodeRange / (_TotalDistance + 1.0f);
                return true;
            }

            return false;
        }

        /// <summary>Alright, do we still have a velocity?  A "kick" gives an initial velocity to a player.</summary>
        protected void _checkKick()
        {
            //Inertia must reside until the next fixedUpdate
            if (_kickTime == 0)
               _gotKicked = false;
            else
                _kickTime--;
        }

        /// <summary>Alright, still got the smack time...  Keep smacking him.</summary>
        protected void _checkPush()
        {
            // When the countdown ends, the stored push is replayed: a push that lands plays the
            // stab sound, and a blocked or missed one plays the swish. With _damageTime 3, the
            // push lands on the fourth update.
            if (_damageTime == 0)
            {
                //Two Sounds may occur
                if (_pushedBack(_theirObject, _theirPosition, _theirStrength, _verticalForce, _nonDirectional))
                    PlaySound("SwordStab");
                else
                    PlaySound("SwordSwish");
                // _pushedBack already clears this flag when a push lands; clearing it here covers
                // the missed and blocked cases, so PushedBack accepts new pushes again.
                _isPushed = false;

                return;
            }

            _damageTime--;
        }

        /// <summary>
        /// Applies a push from theirObject and returns whether it landed. A directional push misses
        /// when we are left of an attacker whose FlipX is false, or right of one whose FlipX is
        /// true, and a Defender facing the attacker with shield in front blocks it. A push that
        /// lands drops carried things, sets VelocityY to -50 × verticalForce and inherited velocity
        /// to direction.X × (100 / verticalForce + strength), enters "damage" and deals
        /// theirStrength.
        /// </summary>
        protected virtual bool _pushedBack(T2DSceneObject theirObject, Vector2 theirPosition, float theirStrength, float verticalForce, bool nonDirectional)
        {
            // The direction points from the attacker to us, so a negative X means we are left of
            // it.
            Vector2 direction;
            direction = _actor.Position - theirObject.Position;
            direction.Normalize();

            // theirPlayer is null for sources without a player component, such as an exploding
            // object; it is used only to make the attacker clash.
            MBBasePlayer theirPlayer = theirObject.Components.FindComponent<MBBasePlayer>();

            //Go a certain direction
            if (!nonDirectional && direction.X < 0 && theirObject.FlipX == false)
                return false;
            else if (!nonDirectional && direction.X > 0 && theirObject.FlipX == true)
                return false;
            //Defender Bots need to know when they are being hit front and center. Ouch!
            else if (!nonDirectional && this._playerType == ConfigGame.classDefender)
                if ((theirObject.FlipX == true && _actor.FlipX == false) || (theirObject.FlipX == false && _actor.FlipX == true))
                    if (this._shieldInFront)
                    {
                        // Reached only for a Defender facing the attacker (opposite FlipX values)
                        // with shield in front. The attacker plays the clash, and returning false
                        // makes _checkPush play the swish.
                        if (theirPlayer != null)
                        {
                            theirPlayer.PlaySound("SwordClash");
                            theirPlayer.Clash();
                        }
                        return false;
                    }


            // Non-directional pushes such as explosions ignore facing and push away from
            // theirPosition on X, at unit strength.
            if (nonDirectional)
            {
                if (theirPosition.X > _actor.Position.X)
                    direction.X = -1.0f;
                else direction.X = 1.0f;
            }

            // Under MovementLock no upward or inherited velocity is added, but the animation
            // change and the damage still happen.
            if (!_myController.MovementLock)
                _actor.Physics.VelocityY = (-50.0f * verticalForce);

            _moveSpeed = Vector2.Zero;

            if (HoldingObject)
                DropObject();
            if (HoldingPlayer)
                DropPlayer();
            if (!_myController.MovementLock)
                _inheritedVelocity = new Vector2(direction.X * (100.0f / verticalForce + theirStrength));
            _onGround = false;

            // "damage" is set before TakeDamage, which sets "damage" again or, through _die, "die"
            // first.
            FSM.Instance.SetState(_animationManager, "damage");
            //Damage and then trigger animation
            TakeDamage(theirStrength, theirObject);

            // Vibrates at full strength for 8 only if the hit did not kill the player.
            if (_alive) _vibrateController(1.0f, 8);

            _isPushed = false;
            return true;
        }

        protected virtual void _vibrateController(float i_Intensity, int i_Duration)
        {
            _myController.SetVibrate(i_Intensity, i_Duration);
        }
        /// <summary>
        /// Resolves one attacker–target pair while the attacker's hit window (CanAttack) is open.
        /// If both are in their window, equal combo counts make both clash (except when the
        /// attacker is Heavy), and a lower attacker count pushes the target. A target still flagged
        /// as attacking but outside its window is pushed only when the attacker's count is lower.
        /// Any other target not yet hit is pushed with a class-based delay. The vertical force is
        /// Ceiling(strength / 2), so strength 5 gives 3.
        /// </summary>
        protected virtual void _attackPlayer(MBBasePlayer _myPlayer, MBBasePlayer theirPlayer)
        {

            // A player never attacks itself.
            if (theirPlayer == _myPlayer)
                return;

            // Outside the attack window nothing happens, so calls after a clash or a landed hit do
            // nothing.
            if (_myPlayer.CanAttack)
            {
                //If the other player is attacking with a combo-time less than this player's...
                //Make them still do dmg, but don't do particular attack
                //Also, if they're already being attacked, don't attack
                if (theirPlayer.CanAttack)
                {


                    //If the other Player is attacking with the same thing as this player than meet together
                    //Don't do this with Heavies
                    if ((_myPlayer.ComboCount == theirPlayer.ComboCount) && (_myPlayer.PlayerType != ConfigGame.classHeavy))
                    {

                        _myPlayer.PlaySound("SwordClash");

                        _myPlayer.Clash();
                        theirPlayer.Clash();


                        // Both attack flags and windows are cleared, so neither player can land
                        // this swing on the other afterwards.
                        _myPlayer.IsAttacking = false;
                        theirPlayer.IsAttacking = false;
                        theirPlayer.CanAttack = false;
                        _myPlayer.CanAttack = false;
                    }
                        //If the other player's attack takes precedence...
                    else if (_myPlayer.ComboCount < theirPlayer.ComboCount)
                    {
                        // DamageTime counts physics updates and is set here to the attacker's
                        // remaining animation frames: final frame 9 at current frame 5 delays the
                        // push by 4 updates.
                        theirPlayer.DamageTime = _myPlayer.AnimatedSprite.FinalFrame - _myPlayer.AnimatedSprite.CurrentFrame;
                        theirPlayer.PushedBack(_myPlayer.Actor, _myPlayer.Actor.Position, _myPlayer.Strength, (float)Math.Ceiling(_myPlayer.Strength / 2.0), false);


                        _myPlayer.IsAttacking = false;
                        theirPlayer.CanAttack = false;
                    }
             
                }
                else if (theirPlayer.IsAttacking && !theirPlayer.CanAttack) //Player can't attack
                {
                    // Same lower-count rule as above, applied to a target whose own window has
                    // already closed.
                    if (_myPlayer.ComboCount < theirPlayer.ComboCount)
                    {
                        theirPlayer.DamageTime = _myPlayer.AnimatedSprite.FinalFrame - _myPlayer.AnimatedSprite.CurrentFrame;
                        theirPlayer.PushedBack(_myPlayer.Actor, _myPlayer.Actor.Position, _myPlayer.Strength, (float)Math.Ceiling(_myPlayer.Strength / 2.0), false);


                        _myPlayer.IsAttacking = false;
                        theirPlayer.CanAttack = false;
                    }
                }
                else if (!theirPlayer.gotAttacked)
                {
                    // Heavy attackers delay their knockback by 3 updates; Base and Defender
                    // attackers let the next _checkPush apply it. Other class values leave the
                    // target's DamageTime unchanged.
                    switch (_myPlayer.PlayerType)
                    {
                        case ConfigGame.classBase:
                            theirPlayer.DamageTime = 0;
                            break;
                        case ConfigGame.classHeavy:
                            theirPlayer.DamageTime = 3;
                            break;
                        case ConfigGame.classDefender:
                            theirPlayer.DamageTime = 0;
                            break;
                    }

                 
                    theirPlayer.PushedBack(_myPlayer.Actor, _myPlayer.Actor.Position, _myPlayer.Strength, (float)Math.Ceiling(_myPlayer.Strength / 2.0), false);


                    _myPlayer.IsAttacking = false;
                    // _castAttack calls this every update of the attack animation, so gotAttacked
                    // keeps the same target from being pushed again during that swing.
                    theirPlayer.gotAttacked = true;

                }
            }
        }

        /// <summary>Starts an annonymous timer.</summary>
        protected virtual void _startRespawnTimer()
        {
            // One-shot timer with interval 1000 whose handler is RespawnTimer_Elapsed; the only
            // reference to it is this local.
            Packages.MBTimer timer = new MBTimer();
            timer.TimeInterval = 1000;
            timer.RepeatTimer = false;
            timer.ElapsedHandler = new MBTimer.TimerElapsedFunction(RespawnTimer_Elapsed);
            timer.StartTimer();
        }

        /// <summary>Respawn Variables</summary>
        protected virtual void RespawnTimer_Elapsed()
        {
            // Finds the reaper by ReaperName. With no reaper, or when the body is within 50 units
            // of the spawn X, the player respawns in place. Otherwise the reaper is warped to the
            // ReaperWarpCenter object and sent the shorter way round the looping arena, from the
            // death X to the spawn point.
            T2DSceneObject reaper = TorqueObjectDatabase.Instance.FindObject(ReaperName) as T2DSceneObject;
            if (reaper != null)
            {
                ReaperMovement reaperMove = reaper.Components.FindComponent<ReaperMovement>();

                T2DSceneObject ReaperCenter = TorqueObjectDatabase.Instance.FindObject("ReaperWarpCenter") as T2DSceneObject;

                reaperMove.WarpTo(ReaperCenter.Position);
                reaperMove.SetVDirection(-1);

                // With spawn X 100, body positions from 50 to 150 count as at the spawn and
                // respawn in place.
                float xTieBuffer = 50.0f;

                if (this.SceneObject.Position.X < _respawnPosition.X - xTieBuffer ||
                    this.SceneObject.Position.X > _respawnPosition.X + xTieBuffer)
                {
                    // The Red and Blue branches compute the same thing. A player with any other
                    // team color gets no direction set, though the reaper is still warped and
                    // moved.
                    if (this.TeamColor == "Red")
                    {
                        // Body to the right of the spawn: going straight left (directDistance) is
                        // compared with wrapping, which is spawn to ArenaStart plus body to
                        // ArenaEnd. With spawn -300, body 200 and arena -400..400: direct is 500
                        // and wrap is 100 + 200 = 300, so direction 1 is chosen.
                        float offsetFromSpawn = this.SceneObject.Position.X - _respawnPosition.X;
                        if (offsetFromSpawn > 0)
                        {
                            float directDistance = Math.Abs(offsetFromSpawn);

                            float spawnToEdge = Math.Abs(ArenaPlatform.Arena.ArenaStart - _respawnPosition.X);
                            float deathToEdge = Math.Abs(this.SceneObject.Position.X - ArenaPlatform.Arena.ArenaEnd);
                            float wrapDistance = spawnToEdge + deathToEdge;

                            if (directDistance < wrapDistance)
                                reaperMove.SetDirection(-1);
                            else
                                reaperMove.SetDirection(1);

                        }
                        else
                        {
                            // Body to the left of the spawn: the wrap path is spawn to ArenaEnd
                            // plus body to ArenaStart, and the test is reversed. In both branches
                            // -1 picks the route heading toward ArenaStart: with spawn 300, body
                            // -200, wrap 300 beats direct 500 and gives -1.
                            float directDistance = Math.Abs(offsetFromSpawn);

                            float spawnToEdge = Math.Abs(ArenaPlatform.Arena.ArenaEnd - _respawnPosition.X);
                            float deathToEdge = Math.Abs(this.SceneObject.Position.X  - ArenaPlatform.Arena.ArenaStart);

                            float wrapDistance = spawnToEdge + deathToEdge;

                            if (wrapDistance < directDistance)
                                reaperMove.SetDirection(-1);
                            else
                                reaperMove.SetDirection(1);
                        }
                    }
                    else if (this.TeamColor == "Blue")
                    {
                        float offsetFromSpawn = this.SceneObject.Position.X - _respawnPosition.X;
                        if (offsetFromSpawn > 0)
                        {
                            float directDistance = Math.Abs(offsetFromSpawn);

                            float spawnToEdge = Math.Abs(ArenaPlatform.Arena.ArenaStart - _respawnPosition.X);
                            float deathToEdge = Math.Abs(this.SceneObject.Position.X - ArenaPlatform.Arena.ArenaEnd);
                            float wrapDistance = spawnToEdge + deathToEdge;

                            if (directDistance < wrapDistance)
                                reaperMove.SetDirection(-1);
                            else
                                reaperMove.SetDirection(1);
                        }
                        else
                        {
                            float directDistance = Math.Abs(offsetFromSpawn);

                            float spawnToEdge = Math.Abs(ArenaPlatform.Arena.ArenaEnd - _respawnPosition.X);
                            float deathToEdge = Math.Abs(this.SceneObject.Position.X - ArenaPlatform.Arena.ArenaStart);

                            float wrapDistance = spawnToEdge + deathToEdge;

                            if (wrapDistance < directDistance)
                                reaperMove.SetDirection(-1);
                            else
                                reaperMove.SetDirection(1);
                        }
                    }
                    // The reaper path starts at the death X recorded in _diedAt, 10 units above
                    // the spawn height, and ends at _respawnPosition.
                    Vector2 warpTo;
                    warpTo = new Vector2();
                    warpTo.X = this._diedAt.X;
                    warpTo.Y = _respawnPosition.Y - 10.0f;
                    reaperMove.WarpToX(warpTo, ReaperCenter.Position);
                    reaperMove.DualMove(warpTo, _respawnPosition, this);
                   
                }
                else
                {
                    _respawn();
                }
            }
            else
            {
                _respawn();
            }

            
            
            
            
            // While the reaper carries the body, collisions and the player object type are restored
            // here; a respawn in place restores them when its spawn animation ends.
            if (!_spawning)
                _respawnAnimFinished();
        }

        /// <summary>Starts an annonymous timer.</summary>
        protected virtual void _startDropPlayerTimer()
        {
            // Sets _dropTimerOn and arms a one-shot timer with interval 3000; each call replaces
            // the timer stored in DropPlayerTimer.
            this._dropTimerOn = true;
            this.DropPlayerTimer = new MBTimer();
            this.DropPlayerTimer.TimeInterval = 3000;
            this.DropPlayerTimer.RepeatTimer = false;
            this.DropPlayerTimer.ElapsedHandler = new MBTimer.TimerElapsedFunction(DropPlayerTimer_Elapsed);
            this.DropPlayerTimer.StartTimer();
        }

        /// <summary>This is for throwing and such</summary>
        protected virtual void DropPlayerTimer_Elapsed()
        {
            // Ends the drop window and clears any movement input.
            _dropTimerOn = false;
            _moveSpeed = Vector2.Zero;
            return;
        }

        /// <summary>
        /// Moves this player's camera X to the centre of the 200-wide band that holds the object's
        /// X and keeps its Y: X -250 moves it to -300, and X 150 to 100. Positions outside the four
        /// bands leave the camera where it is.
        /// </summary>
        protected void checkCamera(T2DSceneObject cur_object)
        {
            if (!_bAdjustCamera)
                return;
            // A dead player's own actor does not move the camera, though another focus object
            // passed by DisableMovement still can.
            if (cur_object == _actor && _alive == false)
                return;


            if (cur_object.Position.X > -401.0f && cur_object.Position.X <= -200.0f)
            {
                CameraMgr.setCameraPosition(_camIndex, -300.0f, CameraMgr.GetCameraPosition(_camIndex).Y);
            }
            else if (cur_object.Position.X > -199.0f && cur_object.Position.X <= 0.0f)
            {
                CameraMgr.setCameraPosition(_camIndex, -100.0f, CameraMgr.GetCameraPosition(_camIndex).Y);
            }
            else if (cur_object.Position.X > 1.0f && cur_object.Position.X <= 200.0f)
            {
                CameraMgr.setCameraPosition(_camIndex, 100.0f, CameraMgr.GetCameraPosition(_camIndex).Y);
            }
            else if (cur_object.Position.X > 201.0f && cur_object.Position.X <= 400.0f)
            {
                CameraMgr.setCameraPosition(_camIndex, 300.0f, CameraMgr.GetCameraPosition(_camIndex).Y);
            }
        }


        /// <summary>
        /// Records the death point for the reaper, runs the base death, stops the heartbeat, drops
        /// any weapon and reverts to classBase, starts "die" with an upward hop of _jumpForce,
        /// scores deathmatch kills, then locks movement and starts the respawn timer.
        /// </summary>
        protected override void _die(float damage, T2DSceneObject sourceObject)
        {
            // Stored before base._die runs, so the reaper route starts where the player actually
            // died.
            _diedAt = _actor.Position;
           base._die(damage, sourceObject);


           _myController.StopHeartBeat(); //Alert the Radar and Player

           _damageTime--;

           if (_holdingWeapon)
               DropWeapon();

           // _updateClassStatus sets "transform", which the "die" state set right after replaces.
           _updateClassStatus(ConfigGame.classBase);
           

           
            //Start the death animation
           FSM.Instance.SetState(_animationManager, "die");
           gotAttacked = false;
           // Negative Y is up, so the body hops upward at jump speed as the death animation
           // starts.
           _actor.Physics.VelocityY = -_jumpForce;
           // In Deathmatch, a killer from another team scores for its team and a same-team
           // killer's team loses a point. For a thrown object the object's HolderTeam takes the
           // credit instead.
           if (Game.Instance.GetActiveGameMode == "Deathmatch")
           {
               MBBasePlayer _KillerPlayer = sourceObject.Components.FindComponent<MBBasePlayer>();

               if (_KillerPlayer != null)
               {
                   if (_KillerPlayer.TeamColor != this.TeamColor)
                       GameplayLogic.DeathmatchGame.Instance.AddPoint(_KillerPlayer.TeamColor);
                   else
                       GameplayLogic.DeathmatchGame.Instance.SubtractPoint(_KillerPlayer.TeamColor);
               }

               PickupObject _KillerObject = sourceObject.Components.FindComponent<PickupObject>();

               if (_KillerObject != null)
               {
                   if (_KillerObject.HolderTeam != this.TeamColor)
                       GameplayLogic.DeathmatchGame.Instance.AddPoint(_KillerObject.HolderTeam);
                   else
                       GameplayLogic.DeathmatchGame.Instance.SubtractPoint(_KillerObject.HolderTeam);
               }
           }
           // The lock stays on until _respawn or WarpBackToBase(true) clears it.
           _myController.MovementLock = true;
           _startRespawnTimer(); 
        }

        /// <summary>
        /// Clears all motion and the hit flag. Only with warp true does it also unlock movement and
        /// move the actor to _respawnPosition.
        /// </summary>
        public virtual void WarpBackToBase(bool warp)
        {
            _actor.FlipX = false;

            _actor.Physics.Velocity = Vector2.Zero;
            gotAttacked = false;
            _moveSpeed = Vector2.Zero;
            _inheritedVelocity = Vector2.Zero;

            if (warp)
            {
                _myController.MovementLock = false;
                _actor.WarpToPosition(_respawnPosition, _actor.Rotation);
            }
        }

        /// <summary>
        /// Puts the player back at _respawnPosition with full health and no motion, marks it alive
        /// and spawning, and starts "spawn". Collisions and the player object type come back later,
        /// in _respawnAnimFinished.
        /// </summary>
        protected override void _respawn()
        {
            if (!_allowRespawn)
                return;

            _actor.FlipX = false;
            _actor.Physics.Velocity = Vector2.Zero;
            _moveSpeed = Vector2.Zero;
            _inheritedVelocity = Vector2.Zero;
            _actor.WarpToPosition(_respawnPosition, _actor.Rotation);
            _myController.MovementLock = false;
            _alive = true;
            _health = _maxHealth;
            gotAttacked = false;
            // Keeps the dead state holding the body still, and stops it leaving, until SpawnState
            // sees the animation end.
            _spawning = true;
           
           FSM.Instance.SetState(_animationManager, "spawn");
        }

        /// <summary>
        /// Finishes a respawn: restores collisions and the player object type, then tells the
        /// controller through ActorSpawned. SpawnState calls it when the spawn animation ends, and
        /// RespawnTimer_Elapsed calls it when no spawn is in progress.
        /// </summary>
        protected virtual void _respawnAnimFinished()
        {
            _spawning = false;
            _actor.CollisionsEnabled = true;
            _actor.SetObjectType(PlatformerData.PlayerObjectType, true);
            if (Controller != null)
                (Controller as MBBaseController).ActorSpawned(this);
        }

        /// <summary>Register the actors physics states.</summary>
        protected override void _registerPhysicsStates()
        {
            // The nested MBPlayer physics states are registered after the base states, under the
            // names onGround, inAir and dead.
            base._registerPhysicsStates();

            // register physics states that we use
            FSM.Instance.RegisterState<MBPlayerOnGroundState>(this, "onGround");
            FSM.Instance.RegisterState<MBPlayerInAirState>(this, "inAir");
            FSM.Instance.RegisterState<MBPlayerDeadState>(this, "dead");

        } // _registerPhysicsStates

        /// <summary>Create the animation manager.</summary>
        protected override void _createAnimationManager()
        {
            // The manager keeps a reference back to this component, which every nested animation
            // state reaches through _actorComponent.
            _animationManager = new MBPlayerAnimationManager(this);

        } // _createAnimationManager
        #region TriggerFunctions
        /// <summary>
        /// Runs on each update of the attack animation: every mover on another team within
        /// _attackRange of _curPlayer goes to _attackPlayer. Players with the same TeamColor are
        /// skipped, so this path never hits a teammate.
        /// </summary>
        protected virtual void _castAttack()
        {
            foreach (MBBaseController _playerController in Game.Instance.Players)
            {
                foreach (MBBasePlayer otherPlayer in _playerController.Movers)
                {
                    if (otherPlayer.TeamColor == this._teamColor)
                        continue;

                    float theDistance = Vector2.Distance(this._curPlayer._actor.Position, otherPlayer._actor.Position);
                    if (theDistance <= _attackRange)
                    {
                        _attackPlayer(this._curPlayer, otherPlayer);
                    }
                }
            }
        }

        #endregion

        /// <summary>Clone the head shield and mount it on top of the player.</summary>
        protected virtual void _attachShield()
        {
            T2DSceneObject shieldObject = TorqueObjectDatabase.Instance.CloneObject<T2DSceneObject>("HeadShieldTemplate");
            Assert.Fatal(shieldObject != null, "No template found for player's Head Shield");

            shieldObject.Layer = _actor.Layer + 1;
            TorqueObjectDatabase.Instance.Register(shieldObject);

            _headShield = shieldObject.Components.FindComponent<FloatingPlatform>();
            Assert.Fatal(_headShield != null, "No Platform component assigned to shield");

            // The shield is mounted 0.5 units above the actor with inherited flip; it starts
            // disabled and hidden, and ToggleShieldPosition enables it as a platform.
            Vector2 _offset = new Vector2(0.0f, -0.5f);
            _headShield.SceneObject.Mount(_actor, "", _offset, 0.0f, false);
            _headShield.SceneObject.Physics.ProcessCollisionsAtRest = true;
            _headShield.SceneObject.InheritMountFlip = true;
            _headShield.SceneObject.Collision.SceneObject.InheritMountFlip = true;
            _headShield.CanClimbThrough = false;
            _headShield.PlatformEnabled = false;
            _headShield.SceneObject.Visible = false;
        }

        /// <summary>
        /// Sets up a newly registered player: material translucency, object type, controller by
        /// registration order, camera views, name by controller ID, health, sound banks, head
        /// shield, collision polygon, base attributes and collision mask.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);

            // Translucent, color-blended material lets UpdateHealthState fade the sprite through
            // VisibilityLevel.
            material = null;
            if (_actor is T2DAnimatedSprite)
                material = (SimpleMaterial)((T2DAnimatedSprite)_actor).AnimationData.Material;

            material.IsTranslucent = true;
            material.IsColorBlended = true;

            // Marks the owner as a player object, which _castAttack-style scans, OnCollision and
            // the collision masks rely on.
            owner.SetObjectType(PlatformerData.PlayerObjectType, true);

            _bAdjustCamera = true;
            _bAIPlayer = false;

            //The first two players get a gamepad, the rest are driven by the AI
            if (Game.Instance.Players.Count == Game.Instance.Player1ID)
            {
                // Players.Count at the moment of registration decides the slot, so the order in
                // which players register assigns the gamepads.
                _myController = new MBBaseController();
                _myController.Initialize(Game.Instance.Player1PadID);
            }
            else if (Game.Instance.Players.Count == Game.Instance.Player2ID)
            {
                _myController = new MBBaseController();
                _myController.Initialize(Game.Instance.Player2PadID);
            }
            else
            {
                _bAIPlayer = true;
                _myController = new MBAIController();
                // AI controllers are initialized with -1 instead of a gamepad ID.
                _myController.Initialize(-1);
            }

            // Links the controller back to this component.
            _myController.SetPlayer(this);

            //Set up the cameras
            if (!Game.Instance.bTwoPlayerMode && ConfigGame.SinglePlayerMode)
            {
                // On keyboard, player 1 is flagged for camera tracking but no new camera is
                // created, so _camIndex keeps its default.
                if (ConfigGame.UsingKeyboard)
                {
                    if (_myController.ControllerID == Game.Instance.Player1ID)
                        isSinglePlayer = true;
                }
                else if (_myController.ControllerID == Game.Instance.Player1ID)
                {
                    int screenWidth = Game.Instance.GraphicsDeviceManager.PreferredBackBufferWidth;
                    int screenHeight = Game.Instance.GraphicsDeviceManager.PreferredBackBufferHeight;

                    isSinglePlayer = true;
                    // A 200 by 112.5 camera area has a 16:9 shape and fills the whole screen.
                    Vector2 cameraSize = new Vector2(200.0f, 112.5f);
                    Vector2 viewPosition = new Vector2(0.0f, 0.0f);
                    Vector2 viewSize = new Vector2(screenWidth, screenHeight);
                    _camIndex = CameraMgr.CreateCamera(viewSize, viewPosition, cameraSize);
                }
            }
            else if (Game.Instance.bTwoPlayerMode && ConfigGame.SinglePlayerMode)
            {
                if (ConfigGame.UsingKeyboard)
                {
                    if (_myController.ControllerID == Game.Instance.Player1ID)
                        isSinglePlayer = true;
                }
                else
                {
                    int screenWidth = Game.Instance.GraphicsDeviceManager.PreferredBackBufferWidth;
                    int screenHeight = Game.Instance.GraphicsDeviceManager.PreferredBackBufferHeight;

                    if (_myController.ControllerID == Game.Instance.Player1ID)
                    {
                        isSinglePlayer = true;
                        // Split screen: each view is 80% of the width and half the height. Player
                        // 1's view is on top, 5% in from the left, and player 2's is below, 15%
                        // in, both with a 200 by 91.6 camera area.
                        Vector2 cameraSize = new Vector2(200.0f, 91.6f);
                        Vector2 viewPosition = new Vector2(screenWidth * 0.05f, 0.0f);
                        Vector2 viewSize = new Vector2(screenWidth * 0.8f, screenHeight / 2);
                        _camIndex = CameraMgr.CreateCamera(viewSize, viewPosition, cameraSize);
                    }
                    else if (_myController.ControllerID == Game.Instance.Player2ID)
                    {
                        isSinglePlayer = true;
                        Vector2 cameraSize = new Vector2(200.0f, 91.6f);
                        Vector2 viewPosition = new Vector2(screenWidth * 0.15f, screenHeight / 2);
                        Vector2 viewSize = new Vector2(screenWidth * 0.8f, screenHeight / 2);
                        _camIndex = CameraMgr.CreateCamera(viewSize, viewPosition, cameraSize);
                    }
                }
            }

            // Names are fixed for controller IDs 0 to 3; any other ID leaves _playerName as it
            // was.
            switch (_myController.ControllerID)
            {
                case 0:
                    _playerName = "RED_KNI";
                    break;
                case 1:
                    _playerName = "RED_TRJ";
                    break;
                case 2:
                    _playerName = "BLUE_GMN";
                    break;
                case 3:
                    _playerName = "BLUE_VIK";
                    break;
            }

            _curPlayer = this;

            // Human players get 10 health and AI players 7, with the maximum set equal to the
            // starting value.
            if (!_bAIPlayer)
            {
                _maxHealth = 10.0f;
                _health = 10.0f;
            }
            else
            {
                _maxHealth = 7.0f;
                _health = 7.0f;
            }

            //Sounds
            _pWaveBank = new WaveBank(Game.Instance.Engine.SFXDevice, "data\\sounds\\PlayerBank.xwb");
            _playerBank = new SoundBank(Game.Instance.Engine.SFXDevice, "data\\sounds\\Sound Bank.xsb");

            _attachShield();

            // Only the first collision image is used.
            _CollisionPoly = _actor.Collision.Images[0] as T2DPolyImage;

            // _curPlayer has to be set before this point because SetAttributes receives it; the
            // default collision mask is applied last.
            MBBaseBehavior.SetAttributes(_curPlayer);
            ResetCollisionObjects();

            return true;
        }

        #endregion

        #region AnimatedStates

        /// <summary>On ground state.</summary>
        protected class MBPlayerOnGroundState : OnGroundState
        {

            /// <summary>
            /// On each on-ground update: base physics, arena wrap, camera tracking, the pending
            /// push countdown and a trampoline reset. Players standing on this player's head shield
            /// then lose inherited vertical velocity and become immovable, and the thrown flag is
            /// cleared.
            /// </summary>
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                base.UpdatePhysics(actor, elapsed);

                // The arena wrap runs before the MBBasePlayer cast, so it applies to any actor
                // that uses this state.
                ArenaPlatform.Arena.checkArenaLoop(actor.SceneObject);

                MBBasePlayer MyPlayer = actor as MBBasePlayer;

                if (MyPlayer == null)
                    return;

                if (MyPlayer.isSinglePlayer)
                    MyPlayer.checkCamera(actor.SceneObject);

                if (MyPlayer._isPushed)
                    MyPlayer._checkPush();

                //Always set Trampoline variable to null when in an OnGround state
                if (MyPlayer._trampoline != null)
                {
                    MyPlayer._trampoline = null;
                }
                //So that players can mount
                if (MyPlayer._headShield.PlatformInUse == true)
                {
                    // ActorsCarrying lists the actors on the shield platform; each one that has a
                    // player component gets the same treatment here as in the in-air state.
                    foreach (ActorComponent player in MyPlayer._headShield.ActorsCarrying)
                    {
                        MBBasePlayer theirPlayer = player.Components.FindComponent<MBBasePlayer>();
                        if (theirPlayer != null)
                        {
                            theirPlayer._inheritedVelocity.Y = 0.0f;
                            theirPlayer.Actor.Physics.Immovable = true;
                        }
                    }
                }

                // Landing ends the thrown state, which lets the in-air state merge inherited X
                // velocity again.
                MyPlayer._thrown = false;
                return;

            } // UpdatePhysics
        } // OnGroundState

        /// <summary>In air state.</summary>
        protected class MBPlayerInAirState : InAirState
        {
            /// <summary>
            /// On each in-air update: arena wrap, the fall-out reset, camera tracking, the push
            /// countdown, merging inherited X velocity when direction flips, shield riders, the
            /// trampoline bounce and the Defender glide cap.
            /// </summary>
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                base.UpdatePhysics(actor, elapsed);

                ArenaPlatform.Arena.checkArenaLoop(actor.SceneObject);


                // An actor that falls past Y 200 reappears at Y -100 with the same X, so falling
                // out of the arena brings it back from the top.
                if (actor.SceneObject.Position.Y > 200.0f)
                    actor.SceneObject.Position = new Vector2(actor.SceneObject.Position.X, -100.0f);

                MBBasePlayer MyPlayer = actor as MBBasePlayer;
                if (MyPlayer == null)
                    return;

                if (MyPlayer.isSinglePlayer)
                    MyPlayer.checkCamera(actor.SceneObject);


                if (MyPlayer._isPushed)
                    MyPlayer._checkPush();

                // When not thrown, inherited X is merged into _moveSpeed once the total horizontal
                // velocity changes sign from the previous update; gliding with no horizontal input
                // merges it too. Previous total 30 and now _moveSpeed -50 with inherited 10 gives
                // -40, so the signs differ: _moveSpeed becomes -40 and inherited X becomes 0.
                if ((MyPlayer._thrown == false && ((MyPlayer._moveSpeed.X + MyPlayer._inheritedVelocity.X) < 0 != MyPlayer._previousTotalVelocityX < 0)) ||
                    (MyPlayer._glide == true && MyPlayer._moveSpeed.X == 0.0f))
                {
                    MyPlayer._moveSpeed.X += MyPlayer._inheritedVelocity.X;
                    MyPlayer._inheritedVelocity.X = 0.0f;
                }
                //Have the FloatingPlatform object inherit the same velocity as the player
                //You must do this so that the player can follow the floating platform
                if (MyPlayer._headShield.PlatformInUse == true)
                {
                    foreach (ActorComponent player in MyPlayer._headShield.ActorsCarrying)
                    {
                        MBBasePlayer theirPlayer = player.Components.FindComponent<MBBasePlayer>();
                        if (theirPlayer != null)
                        {
                            theirPlayer._inheritedVelocity.Y = 0.0f;
                            theirPlayer.Actor.Physics.Immovable = true;
                        }
                    }
                }

                //The player is jumping, or at least received a herk and a jerk...
                if (MyPlayer.JumpBouncing)
                {
                    // While JumpBouncing is true, the upward bounce speed is applied again each
                    // update and the jump input is cleared.
                    MyPlayer._actor.Physics.VelocityY = -MyPlayer.JumpBounceMagnitude;
                    MyPlayer._jump = false;
                }

                if (MyPlayer.PlayerType == ConfigGame.classDefender && MyPlayer.ShieldInFront == false && MyPlayer._actor.Physics.VelocityY > 0.0f)
                {

                    // A Defender with shield out of front falls no faster than _maxGlideFallSpeed
                    // (20 by default): a fall speed of 35 becomes 20.
                    MyPlayer._actor.Physics.VelocityY = MathHelper.Clamp(MyPlayer._actor.Physics.VelocityY, 0.0f, MyPlayer._maxGlideFallSpeed);
                    MyPlayer._gliding = true;
                }
                else
                    MyPlayer._gliding = false;

            } // UpdatePhysics
        } // InAirState

        /// <summary>Player is in a Dead state.</summary>
        protected class MBPlayerDeadState : DeadState
        {
            /// <summary>In deadstate.</summary>
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                // While dead, the arena wrap and camera keep running and pending hits are cleared.
                // The body falls with gravity and no sideways motion, except during spawning, when
                // it is held still.
                ArenaPlatform.Arena.checkArenaLoop(actor.SceneObject);



                MBBasePlayer MyPlayer = actor as MBBasePlayer;
                if (MyPlayer == null)
                    return;
                if (MyPlayer.isSinglePlayer)
                    MyPlayer.checkCamera(actor.SceneObject);
                //Clear Attacking Vars
                MyPlayer._damageTime = -1;
                // Clearing _isPushed as well as pinning _damageTime at -1 stops a knockback queued
                // before death from firing on the body.
                MyPlayer._isPushed = false;
                if (MyPlayer._spawning == true)
                {
                    MyPlayer._actor.Physics.Velocity = Vector2.Zero;
                    return;
                }

                MyPlayer._actor.Physics.VelocityX = 0;
                // This state does not call base.UpdatePhysics; gravity is added here as velocity
                // += gravity × elapsed.
                MyPlayer._actor.Physics.VelocityY += actor.Gravity * elapsed;

            } // UpdatePhysics
            /// <summary>In the dead state, only transition out of it if we are respawning.</summary>
            public override string Execute(IFSMObject obj)
            {
                // Leaves for "inAir" only once the player is alive and spawning has finished,
                // which happens after _respawnAnimFinished.
                MBBasePlayer MyPlayer = obj as MBBasePlayer;
                if(MyPlayer.Alive == true && MyPlayer._spawning == false)
                    return "inAir";

              return null;
            } // Execute
        } // DeadState

        /// <summary>Animation manager.</summary>
        public class MBPlayerAnimationManager : ActorAnimationManager
        {
            /// <summary>
            /// Typed back-reference that the nested states use to reach the player's flags and
            /// animations.
            /// </summary>
            private MBBasePlayer _actorComponent;

            /// <summary>Constructor</summary>
            public MBPlayerAnimationManager(MBBasePlayer actorComponent)
                : base(actorComponent)
            {
                _actorComponent = actorComponent;
            }

            /// <summary>Register animation states.</summary>
            protected override void _registerAnimStates()
            {
                // Call the Parent Class's _registerAnimStates()
                base._registerAnimStates();

                // Register animations that we use
                FSM.Instance.RegisterState<IdleState>(this, "idle");
                FSM.Instance.RegisterState<DieState>(this, "die");
                FSM.Instance.RegisterState<RunState>(this, "run");
                FSM.Instance.RegisterState<JumpState>(this, "jump");
                FSM.Instance.RegisterState<FallState>(this, "fall");
                FSM.Instance.RegisterState<RunJumpState>(this, "runJump");
                FSM.Instance.RegisterState<RunFallState>(this, "runFall");
                FSM.Instance.RegisterState<ClimbJumpState>(this, "climbJump");

                //MB Only States
                FSM.Instance.RegisterState<SpawnState>(this, "spawn");
                // Component code enters "clash", "damage", "die", "idle", "jump", "spawn" and
                // "transform" directly with SetState, so these names must match those calls.
                FSM.Instance.RegisterState<AttackState>(this, "attack");
                FSM.Instance.RegisterState<DamageState>(this, "damage");
                FSM.Instance.RegisterState<GetUpState>(this, "getUp");
                FSM.Instance.RegisterState<LandState>(this, "land");
                FSM.Instance.RegisterState<GlideState>(this, "glide");
                FSM.Instance.RegisterState<SpecialMoveState>(this, "special");
                FSM.Instance.RegisterState<AttackClashState>(this, "clash");
                FSM.Instance.RegisterState<TransformState>(this, "transform");

                // Set the default state to the idle state.
                _currentState = FSM.Instance.GetState(this, "idle");
            }

            /// <summary>Idle State.</summary>
            public class IdleState : ActorAnimationManager.IdleState
            {
                /// <summary>Enter.</summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return;

                    // Manager sound events are off while idle and turned back on in Exit.
                    MyAnimObj._actorComponent._useAnimationManagerSoundEvents = false;
                    MyAnimObj._actorComponent.gotAttacked = false;

                }

                /// <summary>Execute.</summary>
                public override string Execute(IFSMObject obj)
                {
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return null;

                    // An attack takes priority over a special, and both take priority over the
                    // base idle transitions.
                    if (MyAnimObj._actorComponent.IsAttacking)
                        return "attack";
                    else if (MyAnimObj._actorComponent.CanDoSpecial)
                        return "special";
                    else return base.Execute(obj);

                }

                /// <summary>Exit.</summary>
                public override void Exit(IFSMObject obj)
                {
                    base.Exit(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return;

                    // Restores the sound events that Enter turned off.
                    MyAnimObj._actorComponent._useAnimationManagerSoundEvents = true;

                } // Exit
            } // IdleState

            /// <summary>Dying state.</summary>
            public class DieState : ActorAnimationManager.DieState
            {
                /// <summary>Enter.</summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return;

                    MyAnimObj._actorComponent._useAnimationManagerSoundEvents = false;
                    MyAnimObj._actorComponent.gotAttacked = false;
                    
                }

                /// <summary>Execute.</summary>
                public override string Execute(IFSMObject obj)
                {
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return null;
                    else return base.Execute(obj);

                }
            } // DieState

            /// <summary>Run state.</summary>
            public class RunState : ActorAnimationManager.RunState
            {
                /// <summary>Enter.</summary>
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return;

                    MyAnimObj._actorComponent._useAnimationManagerSoundEvents = false;
                    MyAnimObj._actorComponent.gotAttacked = false;
                }

                /// <summary>Execute.</summary>
                public override string Execute(IFSMObject obj)
                {
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return null;
                    else if (MyAnimObj._actorComponent.IsAttacking)
                        return "attack";
                    else if (MyAnimObj._actorComponent.CanDoSpecial)
                        return "special";

                    else return base.Execute(obj);

                }

                /// <summary>Exit.</summary>
                public override void Exit(IFSMObject obj)
                {
                    base.Exit(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return;

                    MyAnimObj._actorComponent._useAnimationManagerSoundEvents = true;
                } // Exit
            } // RunState

            /// <summary>Jumping state.</summary>
            public class JumpState : ActorAnimationManager.JumpState
            {
                /// <summary></summary>
                public override string Execute(IFSMObject obj)
                {
                    // The base result is discarded; this override picks the next state itself:
                    // die, attack, special, climbing, fall on downward speed, and run or idle on
                    // landing.
                    base.Execute(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return null;

                    // the first thing that can happen is that the actor has died.
                    if (!MyAnimObj._actorComponent._alive)
                    {
                        return "die";
                    }
                    else if (MyAnimObj._actorComponent.IsAttacking)
                        return "attack";
                    else if (MyAnimObj._actorComponent.CanDoSpecial)
                        return "special";
                    // then we need to see if the actor is climbing
                    if (MyAnimObj._actorComponent._Climbing)
                    {
                        if (MyAnimObj._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (MyAnimObj._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }

                    // Positive VelocityY is downward, so a jump turns into a fall at the top of
                    // its arc; while still rising it stays in "jump".
                    if (!MyAnimObj._actorComponent._onGround)
                    {
                        if (MyAnimObj._actorComponent._actor.Physics.VelocityY > 0.0f)
                        {
                            return "fall";
                        }
                    }
                    else // we have collided with the ground
                    {
                        if (MyAnimObj._actorComponent._moveLeft || MyAnimObj._actorComponent._moveRight)
                        {
                            return "run";
                        }
                        else
                        {
                            return "idle";
                        }
                    }

                    // Null keeps the current state.
                    return null;
                } // Execute
            } // JumpState

            /// <summary>Falling state.</summary>
            public class FallState : ActorAnimationManager.FallState
            {
                /// <summary></summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return null;

                    // the first thing that can happen is that the actor has died.
                    if (!MyAnimObj._actorComponent._alive)
                    {
                        return "die";
                    }
                    else if (MyAnimObj._actorComponent.IsAttacking)
                        return "attack";
                    else if (MyAnimObj._actorComponent.CanDoSpecial)
                        return "special";

                    // then we need to see if the actor is climbing
                    if (MyAnimObj._actorComponent._Climbing)
                    {
                        if (MyAnimObj._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (MyAnimObj._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }

                    // A fall becomes "glide" only while _gliding is set by the in-air state;
                    // landing with no movement key goes to "land" rather than "idle".
                    if (!MyAnimObj._actorComponent._onGround)
                    {
                        if (MyAnimObj._actorComponent._actor.Physics.VelocityY > 0.0f && MyAnimObj._actorComponent._gliding)
                        {
                            return "glide";
                        }
                    }
                    else
                    {
                        if (MyAnimObj._actorComponent._moveLeft || MyAnimObj._actorComponent._moveRight)
                        {
                            return "run";
                        }
                        else
                        {
                            // "land" plays LandAnim once and then goes to "idle".
                            return "land";
                        }
                    }

                    return null;
                } // Execute
            } // FallState

            /// <summary>Run and Jump state.</summary>
            public class RunJumpState : ActorAnimationManager.RunJumpState
            {
                /// <summary></summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return null;

                    // the first thing that can happen is that the actor has died.
                    if (!MyAnimObj._actorComponent._alive)
                    {
                        return "die";
                    }
                    else if (MyAnimObj._actorComponent.IsAttacking)
                        return "attack";
                    else if (MyAnimObj._actorComponent.CanDoSpecial)
                        return "special";


                    // then we need to see if the actor is climbing
                    if (MyAnimObj._actorComponent._Climbing)
                    {
                        if (MyAnimObj._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (MyAnimObj._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }

                    // Same checks as JumpState, but a downward speed leads to "runFall".
                    if (!MyAnimObj._actorComponent._onGround)
                    {
                        if (MyAnimObj._actorComponent._actor.Physics.VelocityY > 0.0f)
                        {
                            return "runFall";
                        }
                    }
                    else // we have collided with the ground
                    {
                        if (MyAnimObj._actorComponent._moveLeft || MyAnimObj._actorComponent._moveRight)
                        {
                            return "run";
                        }
                        else
                        {
                            return "idle";
                        }
                    }

                    return null;
                } // Execute
            } // RunJumpState

            /// <summary>Run and falling state.</summary>
            public class RunFallState : ActorAnimationManager.RunFallState
            {
                /// <summary></summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return null;

                    // the first thing that can happen is that the actor has died.
                    if (!MyAnimObj._actorComponent._alive)
                    {
                        return "die";
                    }
                    else if (MyAnimObj._actorComponent.IsAttacking)
                        return "attack";
                    else if (MyAnimObj._actorComponent.CanDoSpecial)
                        return "special";


                    // then we need to see if the actor is climbing
                    if (MyAnimObj._actorComponent._Climbing)
                    {
                        if (MyAnimObj._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (MyAnimObj._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }

                    // Same as FallState: "glide" while gliding, and "run" or "land" on touching
                    // the ground.
                    if (!MyAnimObj._actorComponent._onGround)
                    {
                        if (MyAnimObj._actorComponent._actor.Physics.VelocityY > 0.0f && MyAnimObj._actorComponent._gliding)
                        {
                            return "glide";
                        }
                    }
                    else // we have collided with the ground
                    {
                        if (MyAnimObj._actorComponent._moveLeft || MyAnimObj._actorComponent._moveRight)
                        {
                            return "run";
                        }
                        else
                        {
                            return "land";
                        }
                    }

                    return null;
                } // Execute
            } // RunFallState

            /// <summary>Climbing and jumping state.</summary>
            public class ClimbJumpState : ActorAnimationManager.ClimbJumpState
            {
                /// <summary></summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return null;

                    // the first thing that can happen is that the actor has died.
                    if (!MyAnimObj._actorComponent._alive)
                    {
                        return "die";
                    }
                    else if (MyAnimObj._actorComponent.IsAttacking)
                        return "attack";
                    else if (MyAnimObj._actorComponent.CanDoSpecial)
                        return "special";

                    // then we need to see if the actor is climbing
                    if (MyAnimObj._actorComponent._Climbing)
                    {
                        if (MyAnimObj._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (MyAnimObj._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }

                    // On a downward speed it picks "runFall" or "fall" depending on whether a
                    // movement key is held.
                    if (!MyAnimObj._actorComponent._onGround)
                    {
                        if (MyAnimObj._actorComponent._actor.Physics.VelocityY > 0.0f)
                        {
                            if (MyAnimObj._actorComponent._moveLeft || MyAnimObj._actorComponent._moveRight)
                            {
                                return "runFall";
                            }
                            return "fall";
                        }
                    }
                    else // we have collided with the ground
                    {
                        if (MyAnimObj._actorComponent._moveLeft || MyAnimObj._actorComponent._moveRight)
                        {
                            return "run";
                        }
                        else
                        {
                            return "idle";
                        }
                    }

                    return null;
                } // Execute
            } // ClimbJumpState

            public class SpawnState : AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;
                    if (MyAnimObj._actorComponent == null)
                        return;

                    // If a transition is already in progress, SpawnAnim is only stored in
                    // _transitioningTo and is not played at once.
                    MyAnimObj._transitioningTo = MyAnimObj._actorComponent.SpawnAnim;

                    MyAnimObj._actorComponent.gotAttacked = false;
                    // we transition to the new state if we aren't already doing so
                    if (!MyAnimObj._transitioning)
                    {
                        MyAnimObj._playAnimation(MyAnimObj._transitioningTo);
                    }
                } // Enter

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                        // When SpawnAnim stops playing, _respawnAnimFinished restores collisions
                        // and clears _spawning, and the state moves to "fall"; SpawnAnim must not
                        // cycle, as its setter asserts.
                        if(!MyAnimObj._actorComponent._animatedSprite.IsAnimationPlaying)
                            {
                                MyAnimObj._actorComponent._respawnAnimFinished();
                                return "fall";
                            }
                    return null;
                } // Execute
            } // SpawnState

            public class AttackState : AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return;

                    // A Defender with shield out of front returns without playing AttackAnim or
                    // opening the hit window.
                    if (MyAnimObj._actorComponent.PlayerType == ConfigGame.classDefender && MyAnimObj._actorComponent.ShieldInFront == false)
                        return;

                    MyAnimObj._transitioningTo = MyAnimObj._actorComponent.AttackAnim;

                    MyAnimObj._actorComponent.gotAttacked = false;
                    // we transition to the new state if we aren't already doing so
                    if (!MyAnimObj._transitioning)
                    {
                        MyAnimObj._playAnimation(MyAnimObj._transitioningTo);
                    }

                    // Opens the hit window: _attackPlayer acts only while it is set, and doAttack
                    // refuses new attacks until it closes.
                    MyAnimObj._actorComponent._canAttack = true;

                } // Enter

                public override string Execute(IFSMObject obj)
                {
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return null;

                        // When the animation ends, the window closes. A swish plays if the attack
                        // is still flagged, because a landed hit clears IsAttacking. Exit is
                        // called directly and the state returns to "idle".
                        if (!MyAnimObj._actorComponent._animatedSprite.IsAnimationPlaying)
                        {
                            MyAnimObj._actorComponent.CanAttack = false;
                            if (MyAnimObj._actorComponent.IsAttacking)
                                MyAnimObj._actorComponent.PlaySound("SwordSwish");
                            Exit(obj);
                            return "idle";

                        }
                        // Targets in range are tested again on every update while the animation
                        // plays; gotAttacked and CanAttack stop one swing from hitting the same
                        // target twice.
                        MyAnimObj._actorComponent._castAttack();

                    return null;
                } // Execute

                public override void Exit(IFSMObject obj)
                {
                    base.Exit(obj);

                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return;

                    // Clears both attack flags and restores the default collision mask.
                    MyAnimObj._actorComponent.CanAttack = false;
                    MyAnimObj._actorComponent.IsAttacking = false;
                    MyAnimObj._actorComponent.ResetCollisionObjects();
                }
            } // AttackState
            public class DamageState : AnimationState
            {
                public override void Enter( IFSMObject obj )
                {
                    base.Enter( obj );

                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return;

                    // DamageAnim comes from the base actor component.
                    MyAnimObj._transitioningTo = MyAnimObj._actorComponent.DamageAnim;

                    // we transition to the new state if we aren't already doing so
                    if( !MyAnimObj._transitioning )
                    {
                        MyAnimObj._playAnimation( MyAnimObj._transitioningTo );
                    }

                    // Movement stays locked for the whole damage animation; Execute sets the lock
                    // again on every update until it leaves.
                    MyAnimObj._actorComponent._myController.MovementLock = true;
                } // Enter

                public override string Execute( IFSMObject obj )
                {
                    base.Execute( obj );
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return null;
                    //Before ending the 'damage' state, you must first check if the player has died


                    if( !MyAnimObj._actorComponent._alive )
                    {
                        // Death is checked first, so a lethal hit goes straight to "die" with
                        // movement still locked.
                        MyAnimObj._actorComponent._myController.StopVibration();
                        MyAnimObj._actorComponent.gotAttacked = false;
                        return "die";
                    }
                    else if( !MyAnimObj._actorComponent._animatedSprite.IsAnimationPlaying && MyAnimObj._actorComponent._onGround )
                    {
                        MyAnimObj._actorComponent.gotAttacked = false;
                        MyAnimObj._actorComponent._myController.MovementLock = false;
                        MyAnimObj._actorComponent._myController.StopVibration();
                        return "idle";
                    }

                    // Setting the lock again each update keeps input off even if other code
                    // cleared it during the animation.
                    MyAnimObj._actorComponent._myController.MovementLock = true;
                    return null;
                } // Execute

                public override void Exit(IFSMObject obj)
                {
                    base.Exit(obj);

                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if (MyAnimObj._actorComponent == null)
                        return;

                    // Restores the default collision mask on leaving damage.
                    MyAnimObj._actorComponent.ResetCollisionObjects();
                }
            } // DamageState
            public class GetUpState : AnimationState
            {
                public override void Enter( IFSMObject obj )
                {
                    base.Enter( obj );
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return;

                    MyAnimObj._transitioningTo = MyAnimObj._actorComponent.GetUpAnim;

                    // we transition to the new state if we aren't already doing so
                    if( !MyAnimObj._transitioning )
                    {
                        MyAnimObj._playAnimation( MyAnimObj._transitioningTo );
                    }
                } // Enter

                public override string Execute( IFSMObject obj )
                {
                    base.Execute( obj );
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return null;

                    // Returns to "idle" once GetUpAnim has finished.
                    if( !MyAnimObj._actorComponent._animatedSprite.IsAnimationPlaying )
                    {
                        return "idle";
                    }

                    return null;
                } // Execute
            } // GetUpState

            public class LandState : AnimationState
            {
                public override void Enter( IFSMObject obj )
                {
                    base.Enter( obj );

                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return;

                    // Plays LandAnim, which FallState, RunFallState and GlideState pick when
                    // landing with no movement key held.
                    MyAnimObj._transitioningTo = MyAnimObj._actorComponent.LandAnim;

                    // we transition to the new state if we aren't already doing so
                    if( !MyAnimObj._transitioning )
                    {
                        MyAnimObj._playAnimation( MyAnimObj._transitioningTo );
                    }
                } // Enter

                public override string Execute( IFSMObject obj )
                {
                    base.Execute( obj );
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return null;

                    if( !MyAnimObj._actorComponent._animatedSprite.IsAnimationPlaying )
                    {
                        return "idle";
                    }

                    return null;
                } // Execute
            } // LandState

            public class GlideState : AnimationState
            {
                public override void Enter( IFSMObject obj )
                {
                    base.Enter( obj );

                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return;

                    MyAnimObj._transitioningTo = MyAnimObj._actorComponent.GlideAnim;

                    // we transition to the new state if we aren't already doing so
                    if( !MyAnimObj._transitioning )
                    {
                        MyAnimObj._playAnimation( MyAnimObj._transitioningTo );
                    }
                } // Enter

                public override string Execute( IFSMObject obj )
                {
                    base.Execute( obj );
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return null;

                    // the first thing that can happen is that the actor has died.
                    if( !MyAnimObj._actorComponent._alive )
                    {
                        return "die";
                    }

                    // then we need to see if the actor is climbing
                    if( MyAnimObj._actorComponent._Climbing )
                    {
                        if( MyAnimObj._actorComponent._moveSpeed.Y < 0.0f )
                        {
                            return "climbUp";
                        }
                        else if( MyAnimObj._actorComponent._moveSpeed.Y > 0.0f )
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }

                    if( !MyAnimObj._actorComponent._onGround )
                    {
                        // Leaves glide for "fall" once _gliding drops while the player is still
                        // moving down.
                        if( MyAnimObj._actorComponent._actor.Physics.VelocityY > 0.0f && !MyAnimObj._actorComponent._gliding)
                        {
                            return "fall";
                        }
                    }
                    else // we have collided with the ground
                    {
                        if( MyAnimObj._actorComponent._moveLeft || MyAnimObj._actorComponent._moveRight )
                        {
                            return "run";
                        }
                        else
                        {
                            return "land";
                        }
                    }

                    return null;
                } // Execute
            } // GlideState

            public class SpecialMoveState : AnimationState
            {
                public override void Enter( IFSMObject obj )
                {
                    base.Enter( obj );

                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return;

                    MyAnimObj._transitioningTo = MyAnimObj._actorComponent.SpecialAnim;

                    MyAnimObj._actorComponent.gotAttacked = false;
                    // we transition to the new state if we aren't already doing so
                    if( !MyAnimObj._transitioning )
                    {
                        MyAnimObj._playAnimation( MyAnimObj._transitioningTo );
                    }
                } // Enter

                public override string Execute( IFSMObject obj )
                {
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return null;

                    // No death or climbing checks here; the state lasts as long as SpecialAnim
                    // plays.
                    if( !MyAnimObj._actorComponent._animatedSprite.IsAnimationPlaying )
                    {
                        return "idle";
                    }

                    return null;
                } // Execute

                public override void Exit( IFSMObject obj )
                {
                    base.Exit( obj );

                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return;

                    // Clearing CanDoSpecial on exit stops the idle and run states from entering
                    // "special" again right away.
                    if( MyAnimObj._actorComponent.CanDoSpecial )
                        MyAnimObj._actorComponent.CanDoSpecial = false;
                } // Exit
            } // SpecialMoveState


            #region Clash and Transform States

            public class AttackClashState : AnimationState
            {
                public override void Enter( IFSMObject obj )
                {
                    base.Enter( obj );
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return;

                    MyAnimObj._transitioningTo = MyAnimObj._actorComponent.ClashAnim;

                    MyAnimObj._actorComponent.gotAttacked = false;
                    // we transition to the new state if we aren't already doing so
                    if( !MyAnimObj._transitioning )
                    {
                        MyAnimObj._playAnimation( MyAnimObj._transitioningTo );
                    }


                } // Enter

                public override string Execute( IFSMObject obj )
                {
                    base.Execute( obj );
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return null;

                    // Returns to "idle" when ClashAnim ends; _attackPlayer has already cleared the
                    // attack flags of both players.
                    if( !MyAnimObj._actorComponent._animatedSprite.IsAnimationPlaying )
                    {
                        return "idle";
                    }


                    return null;
                } // Execute
            } // AttackClashState

            public class TransformState : AnimationState
            {

                public override void Enter( IFSMObject obj )
                {
                    base.Enter( obj );
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return;

                    MyAnimObj._transitioningTo = MyAnimObj._actorComponent.TransformAnim;

                    MyAnimObj._actorComponent.gotAttacked = false;
                    // we transition to the new state if we aren't already doing so
                    if( !MyAnimObj._transitioning )
                    {
                        // Movement is locked and the actor stopped only when the animation starts
                        // at once; Exit clears the lock either way.
                        MyAnimObj._playAnimation( MyAnimObj._transitioningTo );
                        MyAnimObj._actorComponent._myController.MovementLock = true;
                        MyAnimObj._actorComponent.HorizontalStop();
                        MyAnimObj._actorComponent.VerticalStop();
                    }


                } // Enter

                public override string Execute( IFSMObject obj )
                {
                    base.Execute( obj );
                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return null;

                    if( !MyAnimObj._actorComponent._animatedSprite.IsAnimationPlaying )
                    {
                        return "idle";
                    }

                    return null;
                } // Execute

                public override void Exit( IFSMObject obj )
                {
                    base.Exit( obj );

                    MBPlayerAnimationManager MyAnimObj = obj as MBPlayerAnimationManager;

                    if( MyAnimObj._actorComponent == null )
                        return;

                    // Exit always clears MovementLock, whichever code set it.
                    MyAnimObj._actorComponent._myController.MovementLock = false;
                }
            } // TransformState
            #endregion

        } // PlayerAnimationManager
        #endregion



      
    }
}
