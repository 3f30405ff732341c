/*
 * Turns each tick's input move into actions on the players this controller possesses, and drives
 * gamepad rumble, a heartbeat rumble pattern, help cards and a pause when the pad disconnects. The
 * constructor registers the controller for ticks and adds it to the game's player list. Initialize
 * then builds its move manager and input map, and SetPlayer hands it a player to steer.
 * ProcessTick reads sticks and buttons and calls the movement and attack helpers, which loop over
 * Movers. Pausing and the help cards rebind the same input map and push a copy of it onto the
 * input stack.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;

// Math
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BelraDor.Player
{
  /// <summary>
  /// Controls The Actors
  /// </summary>
  public partial class MBBaseController : ActorController, ITickObject
  {
    /// <summary>
    /// These flags remember whether each button was down on the previous processed tick, so an
    /// action fires once per press rather than on every tick the button is held.
    /// </summary>
    protected bool _jumpButton;
    protected bool _attackButton;
    protected bool _specialButton;
    protected bool _weaponButton;
    /// <summary>
    /// While true, ProcessTick skips all stick and button handling; rumble and the game-over check
    /// still run.
    /// </summary>
    protected bool _movementLocked;
    protected bool _helpCardsOn;

    /// <summary>
    /// These hold the latest stick deflection on each axis, which is passed to the players as their
    /// horizontal or vertical threshold.
    /// </summary>
    protected float _moveThreshold;
    protected float _vertThreshold;
    protected double _maxJumpTime = 250d;

    /// <summary>
    /// Rumble state: _vibrateDuration counts down by one each tick in _vibrate while _isVibrating
    /// is set.
    /// </summary>
    protected bool _isVibrating;
    /// <summary>
    /// Only _pauseGame sets this. It is true while this controller holds the game paused, and it
    /// gates the restart and menu commands.
    /// </summary>
    protected bool _bPaused;
    protected int _vibrateDuration;
    protected float _vibrationIntensity;
    /// <summary>
    /// Counts processed ticks since the last attack press; prepareAttack compares it with each
    /// player's ComboTime.
    /// </summary>
    protected int _cur_time;
    protected int _prev_time;

    protected float _prevGravity;
    protected float _originalGravity;
    protected double _originalJumpTime;
    protected double _elapsedJumpTime;
    protected double _currentJumpTime; 

    /// <summary>
    /// This is null when no heartbeat runs, which StartHeartBeat relies on to avoid starting a
    /// second timer.
    /// </summary>
    protected Packages.MBTimer _heartBeatTimer;

    /// <summary>
    /// This becomes true the first time the pad is seen connected, so a pad that was never
    /// connected cannot raise the disconnect pause.
    /// </summary>
    protected bool _bConnected;
    /// <summary>
    /// These flags mark which step of the two-pulse heartbeat comes next.
    /// </summary>
    protected bool _firstBeat;
    protected bool _secondBeat;
    /// <summary>
    /// Cast to PlayerIndex for rumble and connection checks, and used to look up the "gamepad"
    /// input device when pausing.
    /// </summary>
    protected int _myPadID;
    private int[] _buttonList = new int[3];
    private int _myKeyId;

    private T2DAnimatedSprite _helpCards;
    /// <summary>
    /// The current help card frame, kept between 0 and _maxFrame by the shift methods.
    /// </summary>
    private int _selectedCard;
    private int _maxFrame;
    
    // Controller Property 
    protected int _myId;
    private InputMap inputMap;
    private MBBasePlayer m_pPlayer;
    
    #region PUBLIC_METHODS
    /// <summary>
    /// Constructor
    /// </summary>
    public MBBaseController()
    {
      // Because registration happens here, the controller is ticked and counted in Players before
      // Initialize runs.
      ProcessList.Instance.AddTickCallback(this, this);
      Game.Instance.Players.Add(this);
    }

    /// <summary>
    /// Initialize All Variables
    /// </summary>
    public virtual void Initialize(int i_PadID)
    {
      // Create a MoveManager for this object.     
      MoveManager moveManager = new MoveManager();
      ProcessList.Instance.SetMoveManager(this, moveManager);

      // Setup the InputMap to bind our Player to button presses.
      // We'll push this onto the input stack.
      inputMap = new InputMap();
      inputMap.MoveManager = moveManager;
      _bConnected = false;

      // The constructor already added this controller to Players, so the count minus one is its
      // own index if no other controller was constructed in between. For example, the second
      // controller made gets id 1.
      _myId = Game.Instance.Players.Count - 1;
      _setupInputMap(i_PadID);
      _cur_time = 0;
      _isVibrating = false;

      // Create the HelpCards
      T2DAnimatedSprite prototype = (T2DAnimatedSprite)TorqueObjectDatabase.Instance.FindObject("HelpCards");
      // Each controller registers its own clone of the "HelpCards" template, so it can move and
      // show its copy independently. The copy starts hidden on frame 0.
      _helpCards = prototype.Clone() as T2DAnimatedSprite;
      TorqueObjectDatabase.Instance.Register(_helpCards);
      _helpCards.Visible = false;
      _selectedCard = 0;
      _maxFrame = 3;

      _setCardPosition();      
    }

    /// <summary>
    /// Set the Player this Controller Controls
    /// </summary>
    public void SetPlayer(MBBasePlayer i_Player)
    {
      m_pPlayer = i_Player;
      PossessMover(i_Player);
    }

    /// <summary>
    /// Retrieve the Player this Controls
    /// </summary>
    public MBBasePlayer GetPlayer()
    {
      return m_pPlayer;
    }
 
    public virtual bool MovementLock
    {
      get { return _movementLocked; }
      set { _movementLocked = value; }
    }

    /// <summary>
    /// Will Start the Controller Vibrating
    /// </summary>
    public virtual void SetVibrate(float i_Intensity, int i_Duration)
    {
      // Rumble begins on the next tick and lasts i_Duration minus one ticks; see _vibrate for the
      // countdown.
      _isVibrating = true;
      _vibrationIntensity = i_Intensity;
      _vibrateDuration = i_Duration;      
    }

    public virtual void StartHeartBeat()
    {
      // Does nothing while a heartbeat is running.
      if (_heartBeatTimer != null)
        return;

      _heartBeatTimer = new Packages.MBTimer();

      // don't repeat, we'll do a harta-beat versus a double-heartBeat.
      _heartBeatTimer.RepeatTimer = false;   
      // The timer does not repeat, so each elapsed call restarts it itself with the next interval.
      _heartBeatTimer.ElapsedHandler = new Packages.MBTimer.TimerElapsedFunction(_heartBeatTimer_Elapsed);

      _firstBeat   = false;
      _secondBeat  = false;

      // start with super fast tick so we can guarantee a hit.
      _heartBeatTimer.TimeInterval = 1L;

      _heartBeatTimer.StartTimer();
    }

    public virtual void StopHeartBeat()
    {
      if (_heartBeatTimer != null)
      {
        _heartBeatTimer.StopTimer();
        // Clearing the field lets a later StartHeartBeat create a fresh timer.
        _heartBeatTimer = null;
      }
    }

    #region HEARTBEATTIMERCALLBACK

    /// <summary>
    /// The timer runs a three-step cycle. The first call rumbles and waits 300, the second rumbles
    /// and waits 800, and the third only clears both flags and waits 1. The result is two pulses
    /// 300 apart, then a gap of about 801 before the next pair. Each pulse uses a duration of 3,
    /// which gives two ticks of full rumble.
    /// </summary>
    private void _heartBeatTimer_Elapsed()
    {  
      if (!_firstBeat)
      {
        _vibrateDuration = 3;
        _vibrationIntensity = 1f;
        _isVibrating = true;
        _heartBeatTimer.TimeInterval = 300L;
        _firstBeat = true;
        _heartBeatTimer.StartTimer();
      }
      else if (!_secondBeat)
      {
        _vibrateDuration = 3;
        _vibrationIntensity = 1f;
        _isVibrating = true;
        _heartBeatTimer.TimeInterval = 800L;
        _secondBeat = true;
        _heartBeatTimer.StartTimer();
      }
      else
      {
        _heartBeatTimer.TimeInterval = 1L;
        _firstBeat = false;
        _secondBeat = false;
        _heartBeatTimer.StartTimer();
      }
    }
    #endregion
    
    /// <summary>
    /// Called Every Tick
    /// </summary>
    public virtual void ProcessTick(Move move, float elapsed)
    {
      // Rumble is serviced before the lock check, so it keeps counting down while movement is
      // locked or no move arrives.
      if (_isVibrating)
      {
        _vibrate();
      }
     
      // We must have a move to process, and be a valid game state to process this information.
      if (!_movementLocked && move != null)
      {
        // Process Movement X and Y Along with Jump
         if (move.Buttons.Count > 3)
        {
           // Reset Players Attack Variables
          foreach (MBBasePlayer curPlayer in Movers) 
          {
            // ok if we're attempting to be do just default state controls, then reset and squelch any input
            curPlayer.GotAttacked = false;
            // Each tick first clears every player's per-tick attack and collision state and
            // refreshes its health animation, before any input is applied.
            curPlayer.ResetCollisionObjects();
            curPlayer.ByObject = false;

            // Assign Proper Animation
            curPlayer.UpdateHealthState();

            // One player who cannot move ends the tick's input, so no stick, button or
            // pad-connection handling happens this tick.
            if (!curPlayer.CanMove)
              goto stopHeartBeat;
          }

          // Horizontal input reacts to any nonzero X, with no dead zone, and the second stick is
          // read only when the first is exactly centred. Example: left stick X 0 and right stick X
          // 0.6 move right with threshold 0.6.
          _moveThreshold = 0f;

          // move right or move left, or stop
          if (move.Sticks[0].X < 0f )
          {
            _moveThreshold = move.Sticks[0].X;
            _moveLeft();
          }
          else if (move.Sticks[0].X > 0f )
          {
            _moveThreshold = move.Sticks[0].X;
            _moveRight();
          }
          else
          {
            // Allow Movement To Be Controlled By Either Control Stick
            // Left Then Right
            if (move.Sticks.Count > 1 &&
                move.Sticks[1].X < 0f)
            {
              _moveThreshold = move.Sticks[1].X;
              _moveLeft();
            }
            else if (move.Sticks.Count > 1 &&
                move.Sticks[1].X > 0f)
            {
              _moveThreshold = move.Sticks[1].X;
              _moveRight();
            }
            else
            {
              _horizontalStop();
            }
          }

          // Handle Jumping
          bool isJumpingDown = false;
          
          // move up or down
          if (move.Sticks[0].Y < -0.25f)
          {
            // Vertical input needs a deflection beyond 0.25 either way; anything smaller counts as
            // centred and stops vertical movement. Holding down also marks a jump pressed this
            // tick as a jump-down.
            _vertThreshold = move.Sticks[0].Y;
            _moveDown();
            isJumpingDown = true;
          }
          else if (move.Sticks[0].Y > 0.25f)
          {
            _vertThreshold = move.Sticks[0].Y;
            _moveUp();
          }
          else
          {
            if (move.Sticks.Count > 1 &&
                move.Sticks[1].Y < -0.25f)
            {
              _vertThreshold = move.Sticks[1].Y;
              _moveDown();
              isJumpingDown = true;
            }
            else if (move.Sticks.Count > 1 &&
                move.Sticks[1].Y > 0.25f)
            {
              _vertThreshold = move.Sticks[1].Y;
              _moveUp();
            }
            else
            {
              _verticalStop();
            }
          }
          
          // Handle Jump
          if (move.Buttons[0].Pushed)
          {
            // On the press edge, _jump runs, then _jumpDown if the stick is held down.
            // _jumpButtonPressed reports both press and release so gliding can start and stop.
            if (!_jumpButton)
            {
              _jump();
              if (isJumpingDown)
                _jumpDown();

              _jumpButton = true;
              _jumpButtonPressed(true);
            }
          }
          else if (_jumpButton)
          {
            _jumpButton = false;
            _jumpButtonPressed(false);
          }

          // Handle Attack
          if (move.Buttons[1].Pushed)
          {
            if (!_attackButton)
            {
              // Only the press edge attacks; holding the button does not repeat the attack.
              prepareAttack();
              _attackButton = true;
            }            
          }
          else if (_attackButton)
          {
            _attackButton = false;
          }
          
          // Handle Specials
          if (move.Buttons[2].Pushed)
          {
            if (!_specialButton)
            {
              prepareSpecial();
              _specialButton = true;
            }
          }
          else if (_specialButton)
          {
            _specialButton = false;
            // Releasing the special or weapon button clears the permission flag that
            // prepareSpecial or prepareWeaponSwap set on the press.
            foreach (MBBasePlayer curPlayer in Movers)
              curPlayer.CanDoSpecial = false;
          }

          // Handle Weapon
          if (move.Buttons[3].Pushed)
          {
            if (!_weaponButton)
            {
              prepareWeaponSwap();
              _weaponButton = true;
            }
          }
          else if (_weaponButton)
          {
            _weaponButton = false;
            foreach (MBBasePlayer curPlayer in Movers)
              curPlayer.CanDoWeaponSwap = false;
          }

          // This counter only advances on ticks whose input was fully processed, so locked or
          // blocked ticks do not count toward the combo window.
          _cur_time++;

          // A disconnect pauses only after the pad has been seen connected once and only while
          // this controller has not already paused. That way, one disconnect raises the pause
          // once.
          if (!GamePad.GetState(((PlayerIndex)_myPadID)).IsConnected 
            && !_bPaused
            && _bConnected)
          {
            _pauseGame();
          }
          else if (GamePad.GetState(((PlayerIndex)_myPadID)).IsConnected
            && !_bConnected)
          {
            _bConnected = true;
          }
        }
      }

      // This point is reached after input handling or directly from the goto. The heartbeat stops
      // once the mode reports game over or the game is resetting.
      stopHeartBeat:
      if (Game.Instance.CurrentMode != null)
      {
        if (Game.Instance.CurrentMode.GameOver)
        {
          StopHeartBeat();
        }
        else if(Game.Instance._reset)
        {
          StopHeartBeat();
        }
      }
    }

    /// <summary>
    /// Create Attack Game Object
    /// </summary>
    public virtual void prepareAttack()
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        // An attack within ComboTime ticks of the previous one continues the combo. Example: with
        // ComboTime 24, a press 10 ticks after the last attack calls doAttack(true), while one 30
        // ticks after calls doAttack(false).
        if (_cur_time < curPlayer.ComboTime)
        { 
          curPlayer.doAttack(true); // increment the combo count
        }
        else
        {
          curPlayer.doAttack(false); // Basic attack, dont' increment combo.
        }
     
        _cur_time = 0;
      }
    }

    /// <summary>
    /// Create Special Object
    /// </summary>
    public virtual void prepareSpecial()
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        // The flag is raised before doSpecial and lowered again in ProcessTick when the special
        // button is released.
        curPlayer.CanDoSpecial = true;
        curPlayer.doSpecial();
      }
    }

    /// <summary>
    /// Create WeaponSwap Object
    /// </summary>
    public virtual void prepareWeaponSwap()
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        curPlayer.CanDoWeaponSwap = true;
        curPlayer.doWeaponSwap();
      }
    }
  
    public virtual int ControllerID
    {
      get { return _myId; }
    }

    /// <summary>
    /// Iterate Through Players and Check if They Were Exploded
    /// </summary>
    public virtual void CheckExplosion(T2DSceneObject explodingObject,
      float explodingForce, float explodeRange)
    {
      // Every possessed player tests itself against the explosion's position, force and range.
      foreach (MBBasePlayer curPlayer in Movers)
      {
        curPlayer.CheckIfExploded(explodingObject, explodingForce, explodeRange);
      }
    }

    // Callback Needed to Control GUI
    public virtual void AdminPause()
    {
      System.Console.WriteLine("Pause Game"); 
    }

    /// <summary>
    /// Unused
    /// </summary>
    public virtual void InterpolateTick(float k)
    {
    } 

    #endregion

    #region PROTECTED_METHODS
    protected void _setCardPosition()
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        // Places the card 40 units lower in Y than the player's actor and shows the selected
        // frame.
        Vector2 pos = curPlayer.Actor.Position;
        pos.Y -= 40f;
        _helpCards.Position = pos;
        _helpCards.SetAnimationFrame((uint)_selectedCard);
      }
    }

    protected void _toggleCards(bool visible)
    {
      // Each switch between card browsing and normal movement pushes a fresh copy of the input map
      // onto the input stack.
      _helpCards.Visible = visible;

      if (visible)
      {
        // Showing the cards locks movement and rebinds left and right on the pad and keyboard to
        // card commands. It also stops the players so they do not keep moving while locked.
        _movementLocked = visible;
        _helpCardsOn = visible;
        // Change the Input Map
        inputMap.BindCommand(_myId, 262144, null, new InputMap.BreakDelegate(this._shiftCardLeft));
        inputMap.BindCommand(_myId, 524288, null, new InputMap.BreakDelegate(this._shiftCardRight));

        inputMap.BindCommand(_myKeyId, (int)Keys.Left, null, new InputMap.BreakDelegate(this._shiftCardLeft));
        inputMap.BindCommand(_myKeyId, (int)Keys.Right, null, new InputMap.BreakDelegate(this._shiftCardRight));

        InputManager.Instance.PushInputMap(inputMap.CloneInputMap());

        foreach (MBBasePlayer curPlayer in Movers)
        {
          curPlayer.VerticalStop();
          curPlayer.HorizontalStop();
        }
      }
      else if (_helpCardsOn)
      {
        // Hiding only acts if the cards were shown; it unlocks movement and binds those inputs
        // back to stick moves.
        _movementLocked = visible;
        _helpCardsOn = visible;
        inputMap.BindMove(_myId, 16384, MoveMapTypes.StickDigitalUp, 0);
        inputMap.BindMove(_myId, 32768, MoveMapTypes.StickDigitalDown, 0);

        inputMap.BindMove(_myKeyId, (int)Keys.Right, MoveMapTypes.StickDigitalRight, 0);
        inputMap.BindMove(_myKeyId, (int)Keys.Left, MoveMapTypes.StickDigitalLeft, 0);

        InputManager.Instance.PushInputMap(inputMap.CloneInputMap());
      }
    }

    protected void _shiftCardRight()
    {
      // Selection wraps at both ends: with _maxFrame 3, shifting right from 3 gives 0, and
      // shifting left from 0 gives 3.
      _selectedCard++;
      if (_selectedCard > _maxFrame)
      {
        _selectedCard = 0;
      }
    }

    protected void _shiftCardLeft()
    {
      _selectedCard--;
      if (_selectedCard < 0)
      {
        _selectedCard = _maxFrame;
      }
    }

    protected void _vibrate()
    {
      // The decrement comes before the test, so a duration of 3 rumbles on two ticks and switches
      // off on the third. A duration of 1 or less switches off at once.
      _vibrateDuration--;
      if (_vibrateDuration <= 0)
      {
        GamePad.SetVibration((PlayerIndex)_myPadID, 0, 0);
        _isVibrating = false;
      }
      else
      {
        GamePad.SetVibration((PlayerIndex)_myPadID, _vibrationIntensity, _vibrationIntensity);
      }
    }

    public void StopVibration()
    {
      // Stops the rumble immediately, whatever duration remains.
      GamePad.SetVibration((PlayerIndex)_myPadID, 0, 0);
      _isVibrating = false;
    }

    protected void _restartGame()
    {
      // Acts only while this controller holds the pause.
      if (_bPaused)
      {
        Game.Instance.ReloadLevel();
      }
    }

    protected void _returnMenu()
    {
      if (_bPaused)
      {
        Game.Instance.MainMenu();
      }
    }

    protected void _pauseGame()
    {
      // Nothing happens once the mode is over, or if the game is paused by something other than
      // this controller. If this controller paused it, the call goes through again.
      if ( Game.Instance.CurrentMode != null && Game.Instance.CurrentMode.GameOver)
        return;

      if (Game.Instance._paused && !_bPaused)
        return;
     
      // The outcome is read back from Game.Instance._paused, which decides the GUI update and the
      // bindings below.
      Game.Instance.PauseGame();
      // Only the pads recorded as player 1 or player 2 update a pause display.
      if (_myPadID == Game.Instance.Player1PadID)
      {
        BelraDor.GUI.MBGUI.Instance.toggleP1Pause(Game.Instance._paused);
      }
      else if (_myPadID == Game.Instance.Player2PadID)
      {
        BelraDor.GUI.MBGUI.Instance.toggleP2Pause(Game.Instance._paused);
      }

      if (Game.Instance._paused)
      {
        // ok here this can be 1:1 in the sense that once a controller becomes disconnected
        // just pause and if there are no further inputs or changes we don't need to modify
        // the gui/game state or anything else.
        _bPaused = true;

        int padDevice = InputManager.Instance.FindDevice("gamepad" + _myPadID);

        // While paused, A restarts the level and B returns to the main menu. The else branch binds
        // them back as move buttons 0 and 2.
        inputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_A, null, new InputMap.BreakDelegate(this._restartGame));
        inputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_B, null, new InputMap.BreakDelegate(this._returnMenu));
        
        InputManager.Instance.PushInputMap(inputMap.CloneInputMap());
      }
      else
      {
        _bPaused = false;
        int padDevice = InputManager.Instance.FindDevice("gamepad" + _myPadID);
        inputMap.BindMove(padDevice, (int)GamepadInputCode.BUTTON_A, MoveMapTypes.Button, 0);
        inputMap.BindMove(padDevice, (int)GamepadInputCode.BUTTON_B, MoveMapTypes.Button, 2);
        
        InputManager.Instance.PushInputMap(inputMap.CloneInputMap());
      }
    }

    protected override void _moveRight()
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        // The player receives the raw stick value, so the threshold is positive when moving right.
        curPlayer.HorizontalThreshold = _moveThreshold;

        // Not in Air - Can Possibly Adjust Based on Player Status
        if (curPlayer.OnGround)
        {
          // Ground speed scales with how far the stick is tilted. Example: stick X -0.5 with
          // MaxMoveSpeed 55 gives -27.5; the vertical speed is kept. In the air the existing
          // speed is kept.
          curPlayer.MoveSpeed = new Vector2(
            _moveThreshold * curPlayer.MaxMoveSpeed, 
            curPlayer.MoveSpeed.Y); 
        }     
       
        curPlayer.MoveRight();
      }
    }

    protected override void _moveLeft()
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        curPlayer.HorizontalThreshold = _moveThreshold;
        
        // Not in Air - Can Possibly Adjust Based on Player Status
        if (curPlayer.OnGround) 
        {
          curPlayer.MoveSpeed = new Vector2(
            _moveThreshold * curPlayer.MaxMoveSpeed, 
            curPlayer.MoveSpeed.Y); 
        }        
 
        curPlayer.MoveLeft();
      }
    }

    protected override void _moveUp()
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        // The vertical threshold carries the stick Y, which is past the 0.25 dead zone in one
        // direction or the other.
        curPlayer.VerticalThreshold = _vertThreshold;
        curPlayer.MoveUp();
      }
    }

    protected override void _moveDown()
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        curPlayer.VerticalThreshold = _vertThreshold;
        curPlayer.MoveDown();
      }
    }

    protected override void _horizontalStop()
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        // Stopping zeroes the stored threshold as well as halting the motion.
        curPlayer.HorizontalThreshold = 0f;
        curPlayer.HorizontalStop();
      }
    }

    protected override void _verticalStop()
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        curPlayer.VerticalThreshold = 0f;
        curPlayer.VerticalStop();
      }
    }

    protected virtual void _jumpButtonPressed(bool value)
    {
      foreach (MBBasePlayer curPlayer in Movers)
      {
        // Gliding
        if (curPlayer.PlayerType == MBConfig.ConfigGame.classDefender && !curPlayer.ShieldInFront)
        {
          curPlayer.Glide(value);
        }
      }
    }
    #endregion
  }
}
