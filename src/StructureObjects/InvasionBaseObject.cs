/*
 * Runs a capturable, destructible base in invasion mode. StartControlTimer and StopControlTimer,
 * handed out as trigger delegates by BeginTiming and StopTiming, count players per team in the
 * zone and start or stop the capture or uncapture timer for the team with a strict majority. The
 * timer handlers step CapturePosition between 0 and CaptureAtValue and set the matching flag
 * frame. A finished capture hands control to the majority, and on a neutral base it lets enemies
 * collide and starts a timer back to neutral. Enemy collisions lower health through TakeDamage,
 * and _OnRegister must run first because it builds the timers and zeroes the counts.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Sim;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;

namespace StructureObjects
{
    [TorqueXmlSchemaType]
    class InvasionBaseObject : ActorComponent
    {
        #region Protected Members
        //Atributes
        protected bool _canBeDestroyed = false;
        protected bool _destroyed = false;
        protected bool _capturable = false;
        protected string _baseTeam;
        protected string _controllingTeam; 

        //Timer Code
        protected Packages.MBTimer _captureTimer;
        protected Packages.MBTimer _unCaptureTimer;
        protected Packages.MBTimer _returnToNeutralTimer;
        
        /// <summary>
        /// Capture progress in steps. captureBase raises it by one per capture-timer elapse up to
        /// _captureAtValue, and unCaptureBase lowers it by one per uncapture elapse down to 0. A
        /// completed capture sets it back to 0.
        /// </summary>
        protected int _capturePosition;
        protected int _captureAtValue;
        protected string _timerState;
        /// <summary>
        /// Players of each team inside the trigger zone. The counts are raised on enter, lowered on
        /// leave, and zeroed by _setupAttributes and ResetBase.
        /// </summary>
        protected int _redMembers;
        protected int _blueMembers;
        protected int _greenMembers;
        protected int _yellowMembers;
        /// <summary>
        /// Holds "None" when no team has a strict majority. The value it replaced is kept in
        /// _lastMajorityTeam, which unCaptureBase reads to pick the frame set while draining a
        /// neutral base.
        /// </summary>
        protected string _majorityTeam;
        protected string _lastMajorityTeam;

        /// <summary>
        /// Flag sprite whose frames show capture progress. _setupAttributes looks it up by name
        /// from BaseTeam, and it stays unset if BaseTeam is none of Red, Blue or Neutral.
        /// </summary>
        protected T2DAnimatedSprite _flagAnim;
        #endregion

        #region Collisions
        public override void OnCollision(T2DSceneObject ourObject,
                                    T2DSceneObject theirObject,
                                    T2DCollisionInfo info,
                                    ref T2DResolveCollisionDelegate resolve,
                                    ref T2DCollisionMaterial physicsMaterial)
        {
            // An enemy hit costs one health through TakeDamage. captureBase adds the enemy type to
            // the collides-with mask when a neutral base is captured, and resetNeutralBase removes
            // it again.
            if (theirObject.TestObjectType(PlatformerData.EnemyObjectType))
            {
                TakeDamage();
            }
        }
        /// <summary>
        /// These wrappers let the static trigger handlers drive this instance's timers. All three
        /// timers are created in _setupTimers, which _OnRegister calls.
        /// </summary>
        public void UnCaptureTimerStart()
        {
            _unCaptureTimer.StartTimer();
        }
        public void UnCaptureTimerStop()
        {
            _unCaptureTimer.StopTimer();
        }
        public void CaptureTimerStart()
        {
            _captureTimer.StartTimer();
        }
        public void CaptureTimerStop()
        {
            _captureTimer.StopTimer();
        }
        public void ReturnToNeutralTimerStart()
        {
            _returnToNeutralTimer.StartTimer();
        }
        public void ReturnToNeutralTimerStop()
        {
            _returnToNeutralTimer.StopTimer();
        }
        public void TakeDamage()
        {
            Console.WriteLine(Health);
            
            // Damage applies only while _canBeDestroyed is set, which _setupAttributes does in
            // Invasion mode. Otherwise the hit does nothing beyond printing the health.
            if (_canBeDestroyed)
            {
                _health--;

                // The sprite advances one frame per two health. Starting from 8, the drops to 6,
                // 4, 2 and 0 each advance a frame, so four advances cover the whole bar.
                if (_health % 2 == 0)
                { base.AnimatedSprite.AdvanceFrame(); }

                // Destruction is checked against exactly zero, which is reached by steps of one
                // from 8. Disabling collisions then stops further enemy hits from arriving here.
                if (_health == 0)
                {  
                    _destroyed = true;
                    SceneObject.CollisionsEnabled = false;
                }

            }

        }
        ////Here we search the collsion between the player and the base, checking in our timer
        ////which team is on the zone, if it is the base team, the base is going to start "captured" and if the team is
        ////different, the base is going to start the reset "uncapture"
        public static void StartControlTimer(T2DSceneObject ourObject,
                                    T2DSceneObject theirObject)
        {
            // The trigger's owner carries the base component, and the entering object may carry a
            // player. The null check below ignores objects that have no player component.
            InvasionBaseObject baseObject = ourObject.Components.FindComponent<InvasionBaseObject>();
            BelraDor.Player.MBBasePlayer player = theirObject.Components.FindComponent<BelraDor.Player.MBBasePlayer>();

            if (player != null)
            {
                
                // The locals stay zero unless the object is of player type. The majority check
                // below also requires player type, so a zero snapshot is never evaluated.
                int _blue_control = 0, _red_control = 0, _green_control = 0, _yellow_control = 0;

                if (theirObject.TestObjectType(PlatformerData.PlayerObjectType))
                {
                    // Each entering player adds one to its team's count. A TeamColor other than
                    // these four names changes no count.
                    if(player.TeamColor == "Blue")
                    { baseObject._blueMembers++; }
                    if(player.TeamColor == "Red")
                    { baseObject._redMembers++; }
                    if(player.TeamColor == "Green")
                    { baseObject._greenMembers++; }
                    if(player.TeamColor == "Yellow")
                    { baseObject._yellowMembers++; }
                    
                    _blue_control = baseObject._blueMembers;
                    _red_control = baseObject._redMembers;
                    _green_control = baseObject._greenMembers;
                    _yellow_control = baseObject._yellowMembers;

                }

                // Counting happens whether or not the base is capturable; only the timer decisions
                // below need Capturable.
                if (theirObject.TestObjectType(PlatformerData.PlayerObjectType)
                     && baseObject.Capturable)
                {
                    
                    // A team wins only with strictly more players than each of the other three.
                    // For example, Blue 2 and Red 1 gives Blue, while Blue 1 and Red 1 falls
                    // through to the no-majority branch.
                    if (_blue_control > _red_control && _blue_control > _green_control && _blue_control > _yellow_control)
                    { baseObject.UnCaptureTimerStop();
                    baseObject.MajorityTeam = "Blue";
                        // If the majority already controls the base, the uncapture timer drains
                        // any partial progress an opponent left. Otherwise the capture timer
                        // advances progress for the majority.
                        if (baseObject.ControlingTeam == "Blue")
                        { baseObject.UnCaptureTimerStart(); }
                        else
                        { baseObject.CaptureTimerStart(); }
                    }
                    else if (_red_control > _blue_control && _red_control > _green_control && _red_control > _yellow_control)
                    { baseObject.UnCaptureTimerStop();
                    baseObject.MajorityTeam = "Red";
                        if (baseObject.ControlingTeam == "Red")
                        { baseObject.UnCaptureTimerStart(); }
                        else
                        { baseObject.CaptureTimerStart(); }
                    }
                    else if (_green_control > _blue_control && _green_control > _red_control && _green_control > _yellow_control)
                    { baseObject.UnCaptureTimerStop();
                    baseObject.MajorityTeam = "Green";
                        if (baseObject.ControlingTeam == "Green")
                        { baseObject.UnCaptureTimerStart(); }
                        else
                        { baseObject.CaptureTimerStart(); }
                    }
                    else if (_yellow_control > _blue_control && _yellow_control > _red_control && _yellow_control > _green_control)
                    { baseObject.UnCaptureTimerStop();
                    baseObject.MajorityTeam = "Yellow";
                        if (baseObject.ControlingTeam == "Yellow")
                        { baseObject.UnCaptureTimerStart(); }
                        else
                        { baseObject.CaptureTimerStart(); }
                    }
                    else
                    { baseObject.LastMajorityTeam = baseObject.MajorityTeam;
                      baseObject.MajorityTeam = "None";
                        baseObject.CaptureTimerStop();
                        baseObject.UnCaptureTimerStop(); 

                        // Only a neutral base with an empty zone and some progress starts draining
                        // here.
                        if (_blue_control == 0 && _red_control == 0 && _green_control  == 0 && _yellow_control == 0)
                        {
                            if (baseObject.BaseTeam == "Neutral")
                            {
                                 if (baseObject.CapturePosition > 0)
                                 {baseObject.UnCaptureTimerStart(); }
                            }
                        }
                    }

                        Console.WriteLine("Start Timer");
                }
            }
        }

        /// <summary>
        /// Leave-side twin of StartControlTimer. It lowers the leaving player's team count and then
        /// re-runs the same majority decision, so a player walking out can hand the majority to
        /// another team or freeze progress.
        /// </summary>
        public static void StopControlTimer(T2DSceneObject ourObject,
                                    T2DSceneObject theirObject)
        {
            InvasionBaseObject baseObject = ourObject.Components.FindComponent<InvasionBaseObject>();
            BelraDor.Player.MBBasePlayer player = theirObject.Components.FindComponent<BelraDor.Player.MBBasePlayer>();


            if (player != null)
            {
                int _blue_control = 0, _red_control = 0, _green_control = 0, _yellow_control = 0;

                if (theirObject.TestObjectType(PlatformerData.PlayerObjectType))
                {
                    if (player.TeamColor == "Blue")
                    { baseObject._blueMembers--;}
                    if (player.TeamColor == "Red")
                    { baseObject._redMembers--;}
                    if (player.TeamColor == "Green")
                    { baseObject._greenMembers--; }
                    if (player.TeamColor == "Yellow")
                    { baseObject._yellowMembers--; }

                    _blue_control = baseObject._blueMembers;
                    _red_control = baseObject._redMembers;
                    _green_control = baseObject._greenMembers;
                    _yellow_control = baseObject._yellowMembers;
               
                
                }

                // Example: Red 2 and Blue 1, with Red capturing. If one Red player leaves, the
                // count is 1 to 1, so both timers stop and MajorityTeam becomes None.
                if (theirObject.TestObjectType(PlatformerData.PlayerObjectType)
                     && baseObject.Capturable)
                {

                    if (_blue_control > _red_control && _blue_control > _green_control && _blue_control > _yellow_control)
                    { baseObject.UnCaptureTimerStop();
                    baseObject.MajorityTeam = "Blue";
                        if (baseObject.ControlingTeam == "Blue")
                        { baseObject.UnCaptureTimerStart(); }
                        else
                        { baseObject.CaptureTimerStart(); }
                    }
                    else if (_red_control > _blue_control && _red_control > _green_control && _red_control > _yellow_control)
                    { baseObject.UnCaptureTimerStop();
                    baseObject.MajorityTeam = "Red";
                        if (baseObject.ControlingTeam == "Red")
                        { baseObject.UnCaptureTimerStart(); }
                        else
                        { baseObject.CaptureTimerStart(); }
                    }
                    else if (_green_control > _blue_control && _green_control > _red_control && _green_control > _yellow_control)
                    { baseObject.UnCaptureTimerStop();
                    baseObject.MajorityTeam = "Green";
                        if (baseObject.ControlingTeam == "Green")
                        { baseObject.UnCaptureTimerStart(); }
                        else
                        { baseObject.CaptureTimerStart(); }
                    }
                    else if (_yellow_control > _blue_control && _yellow_control > _red_control && _yellow_control > _green_control)
                    { baseObject.UnCaptureTimerStop();
                    baseObject.MajorityTeam = "Yellow";
                        if (baseObject.ControlingTeam == "Yellow")
                        { baseObject.UnCaptureTimerStart(); }
                        else
                        { baseObject.CaptureTimerStart(); }
                    }
                    else
                    { baseObject.LastMajorityTeam = baseObject.MajorityTeam;
                      baseObject.MajorityTeam = "None";
                        baseObject.CaptureTimerStop();
                        baseObject.UnCaptureTimerStop();

                        // When the last player leaves a neutral base that holds progress, the
                        // uncapture timer starts, and unCaptureBase draws the flag back using
                        // LastMajorityTeam.
                        if (_blue_control == 0 && _red_control == 0 && _green_control == 0 && _yellow_control == 0)
                        {
                            if (baseObject.BaseTeam == "Neutral")
                            {
                                if (baseObject.CapturePosition > 0)
                                { baseObject.UnCaptureTimerStart(); }
                            }
                        }
                    }
                    Console.WriteLine("Stop Timer");
                }
            }
        }

        /// <summary>
        /// Each read builds a new delegate around the static handler. The handler finds the base
        /// component through the ourObject argument it receives.
        /// </summary>
        public static T2DTriggerComponentOnEnterDelegate BeginTiming
        {
            get
            {
                return new T2DTriggerComponentOnEnterDelegate(StartControlTimer);
            }
        }
        public static T2DTriggerComponentOnLeaveDelegate StopTiming
        {
            get
            {
                return new T2DTriggerComponentOnLeaveDelegate(StopControlTimer);
            }
        }
        #endregion

        #region Public Access Members
        public bool CanBeDestroyed { set { _canBeDestroyed = value; } get { return _canBeDestroyed; } }
        public bool Destroyed { set { _destroyed = value; } get { return _destroyed; } }
        public bool Capturable { set { _capturable = value; } get { return _capturable; } }
        public int CaptureAtValue { set { _captureAtValue = value; } get { return _captureAtValue; } }
        public int CapturePosition { set { _capturePosition = value; } get { return _capturePosition; } }
        public string BaseTeam { set { _baseTeam = value; } get { return _baseTeam; } }
        public string ControlingTeam { set { _controllingTeam = value; } get { return _controllingTeam; } }
        public string MajorityTeam { set { _majorityTeam = value; } get { return _majorityTeam; } }
        public string LastMajorityTeam { set { _lastMajorityTeam = value; } get { return _lastMajorityTeam; } }
        /// <summary>
        /// Exposes the inherited health value, so setting it bypasses TakeDamage's frame advances
        /// and destroyed check.
        /// </summary>
        public float BaseHP { set { _health = value; } get { return _health; } }
        

        #endregion

        /// <summary>
        /// The object type is set first, then the attributes, then the timers. Every trigger and
        /// timer path above depends on the attributes and timers having been set up.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;
            SceneObject.SetObjectType(PlatformerData.InvasionBaseObjectType, true); 
            _setupAttributes();
            _setupTimers();
            
            return true;
        }
        protected void _setupAttributes()
        {
            _health = 8;
            _destroyed = false;
            _capturable = true;
            _capturePosition = 0;
            _captureAtValue = 4;
            _timerState = "Off";
            _redMembers = 0;
            _blueMembers = 0;
            _greenMembers = 0;
            _yellowMembers = 0;
            _majorityTeam = "None";
            _lastMajorityTeam = "None";
            //on load since we have a neutral base too we need to load the flags according to the 
            //neutral base
            if (BaseTeam == "Red")
            {
                _flagAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimatedSprite>("RedBaseFlag");
            }
            if (BaseTeam == "Blue") 
            {
                _flagAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimatedSprite>("BlueBaseFlag");
            }
            if (BaseTeam == "Neutral")
            {
                _flagAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimatedSprite>("NeutralBaseFlag");
            }
            AnimatedSprite.PlayOnLoad = false;
           
            //in this part we don't need all our pieces of codes, just the enemy code per now, that needs to register the 
            //new base too and set the bounds
            
            if ((BelraDor.Game.Instance.GetActiveGameMode == "Invasion"))
            {
                GameplayLogic.InvasionGame.Instance.Bases.Add(this);
                enemy.EnemyManager.Instance.SetupBounds(_actor);
                _canBeDestroyed = true;
                base.SceneObject.Physics.ProcessCollisionsAtRest = true;

            }
        }
        //We need this code specially after bein destroyed and then respawn to reactivate the bits of the neutral base
        public void ResetBase()
        {
            _health = 8;
            _destroyed = false;
            _capturable = true;
            _capturePosition = 0;
            _captureAtValue = 4;
            _timerState = "Off";
            _redMembers = 0;
            _blueMembers = 0;
            _greenMembers = 0;
            _yellowMembers = 0;
            _majorityTeam = "None";
            _lastMajorityTeam = "None";
            _controllingTeam = _baseTeam;
            SceneObject.CollisionsEnabled = true;
        }
        protected void _setupTimers()
        {
            // 1.5 seg capture timer setup 
            _captureTimer = new Packages.MBTimer();
            // Each elapse of the capture timer moves progress one step, so with CaptureAtValue 4 a
            // capture takes four elapses of this 1500 interval.
            _captureTimer.TimeInterval = 1500;
            _captureTimer.ElapsedHandler = captureBase;
            
            // 1.5 seg uncapture timer setup 
            _unCaptureTimer = new Packages.MBTimer();
            _unCaptureTimer.TimeInterval = 1500;
            _unCaptureTimer.ElapsedHandler = unCaptureBase;

            // 15 segs return to neutral base timer
            _returnToNeutralTimer = new Packages.MBTimer();
            // captureBase starts this timer when a neutral base finishes a capture, and its
            // handler restores the base to neutral.
            _returnToNeutralTimer.TimeInterval = 15000;
            _returnToNeutralTimer.ElapsedHandler = resetNeutralBase;

        }
        ///Here we are checking what team is capturing the base in order to place it in their animation
        ///This time we're checking if the base controling team is the opponent team or not
        protected void captureBase()
        {

             if (CapturePosition < CaptureAtValue)
                {   

                     CapturePosition = CapturePosition + 1;
                     // The frame is the new position plus a team offset. A team base held by Red
                     // uses frames 5 to 8 as the position runs from 1 to 4, and one held by Blue
                     // uses 0 to 3. On a neutral base, a Red majority uses 0 to 3 and a Blue
                     // majority uses 5 to 8.
                     uint frame = (uint)CapturePosition;
                     if ((ControlingTeam == "Red") && (BaseTeam != "Neutral"))
                     {
                         frame = frame + 4;
                     }
                     if ((ControlingTeam == "Blue") && (BaseTeam != "Neutral"))
                     {
                         // Subtracting one cannot wrap the unsigned frame, because the position
                         // was just raised to at least 1.
                         frame = frame - 1;
                     }
                    ////next, when the base it's neutral too we're doing the same
                     if ((MajorityTeam == "Red") && (BaseTeam == "Neutral"))
                     {
                         frame = frame - 1;
                     }
                     if ((MajorityTeam == "Blue") && (BaseTeam == "Neutral"))
                     {
                         frame = frame + 4;
                     }
                    _flagAnim.SetAnimationFrame(frame);

                }
             //Here after check and place our animation, we check if the capturing is finish completly
             //And the flag moving ate the last frame then we check what type of base it's; in that way we can discriminate
             //wich animation set do we need, then when is finish we stop our timers, and the collisions, by now just
             //the neutral base it's able to be capture outside of his team, and we pass in the loop the neutral team so we can
             //compare it on the update
            if (CapturePosition == CaptureAtValue)
            {
                // Because && binds tighter than ||, this reads as: control is currently Blue, or a
                // Red majority is on a neutral base. For example, Red completing a capture of a
                // Blue-held team base gives frame 4.
                if ((ControlingTeam == "Blue") || (MajorityTeam == "Red") && (BaseTeam == "Neutral"))
                {
                    _flagAnim.SetAnimationFrame(4);
                }
                else
                {
                    _flagAnim.SetAnimationFrame(9);
                }
                // A captured neutral base stops being capturable, becomes open to enemy
                // collisions, and starts the return timer that later restores it to neutral.
                if (BaseTeam == "Neutral")
                {
                    _capturable = (false);
                    _actor.Collision.CollidesWith += PlatformerData.EnemyObjectType;
                    ReturnToNeutralTimerStart();
                }
                CaptureTimerStop();
                // Control passes to the majority after the frame and neutral steps, and the
                // position goes back to 0 so the next capture starts from the beginning.
                ControlingTeam = MajorityTeam;
                CapturePosition = 0;
            
            }
        }
        ///Here we're doing the same but when we are taking out the control, also similar
        protected void unCaptureBase()
        {

            // This check comes before the decrement, so the resting frame and timer stop arrive
            // one elapse after the position reaches 0. From position 1, one elapse shows the last
            // progress frame and the next sets the controller's frame (14 for Neutral) and stops
            // the timer.
            if (CapturePosition == 0)
            {
                if (ControlingTeam == "Red")
                {
                    _flagAnim.SetAnimationFrame(4);
                }
                if (ControlingTeam == "Blue")
                {
                    _flagAnim.SetAnimationFrame(9);
                }
                if (ControlingTeam == "Neutral")
                {
                    _flagAnim.SetAnimationFrame(14);
                }
                UnCaptureTimerStop();

            }
            if (CapturePosition > 0)
            {
                
                CapturePosition = CapturePosition - 1;
                uint frame = (uint)CapturePosition;
                // On a neutral base the drain uses the last majority's frame set, with Red frames
                // starting at 0 and Blue at 5. For example, position 3 dropping to 2 after a Blue
                // majority shows frame 7. A team base uses the bare position.
                if ((LastMajorityTeam == "Red") && (BaseTeam == "Neutral"))
                {
                    frame = frame + 0;
                }
                if ((LastMajorityTeam == "Blue") && (BaseTeam == "Neutral"))
                {
                    frame = frame + 5;
                }

                _flagAnim.SetAnimationFrame(frame);
            }
        }
        /// <summary>
        /// Timer handler that returns a captured neutral base. Control goes to Neutral with frame
        /// 14, capture is allowed again, the enemy type leaves the collision mask, and all three
        /// timers stop.
        /// </summary>
        protected void resetNeutralBase()
        {
            ControlingTeam = "Neutral";
            _flagAnim.SetAnimationFrame(14);
            _capturable = true;
            _actor.Collision.CollidesWith -= PlatformerData.EnemyObjectType;
            ReturnToNeutralTimerStop();
            CaptureTimerStop();
            UnCaptureTimerStop();
            
        }
        /// <summary>
        /// Runs the same steps as resetNeutralBase, for callers outside the timer.
        /// </summary>
        public void ResetNeutralBase()
        {
            ControlingTeam = "Neutral";
            _flagAnim.SetAnimationFrame(14);
            _capturable = true;
            _actor.Collision.CollidesWith -= PlatformerData.EnemyObjectType;
            ReturnToNeutralTimerStop();
            CaptureTimerStop();
            UnCaptureTimerStop();

        }
    }
}
