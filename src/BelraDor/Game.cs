/*
 * Runs the game shell as one global instance: at start it loads the sound banks, an empty scene
 * and the splash screen, and later it builds and tears down matches. LoadLevel unloads the
 * previous scene, creates the season, respawn, item and environment managers, creates a gameplay
 * mode from the selected mode name and sets up its arena. ResetForNewGame stops those managers and
 * sets them back to null. LoadLevel must run before ResetForNewGame, ReloadLevel or MainMenu,
 * because those dereference the managers and the mode. Each frame, Update adds up elapsed time,
 * advances timers and sets gamer presence.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.GFX;
using GarageGames.Torque.Platform;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.SFX;
using GarageGames.Torque.Util;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace BelraDor
{
    class Game : TorqueGame
    {
        /// <summary>
        /// Static backing for Instance. The constructor sets it once, and Instance casts it to Game
        /// on each read, so Instance is null before construction.
        /// </summary>
        private static TorqueGame _game;
        #region Random
        private Random _random;
        #endregion
        #region Singleton
        public static Game Instance { get { return _game as Game; } }
        #endregion
        #region Member Data
        /// <summary>
        /// Player objects of the current match, emptied in LoadLevel. StopControllerVibration and
        /// _checkLock treat every entry as an MBBaseController.
        /// </summary>
        private List<TorqueObject> _players = new List<TorqueObject>();
        private List<PickupObjects.PickupObject> _pickupObjects = new List<PickupObjects.PickupObject>();
        #region GUI STUFF
        public GUI.PlayScreen PlayScreen;
        public GUI.OptionsScreen OptionsScreen;
        public GUI.SplashScreen SplashScreen;
        public GUI.ObjectivesScreen ObjectivesScreen;
        WaveBank _musicBank;
        private GUIBitmap _GameOverlay;
        private SoundBank _soundBank;
        /// <summary>
        /// Milliseconds of game time summed in Update, exposed as Time.
        /// </summary>
        private float totalTime = 0;
        string _titleMusicName, _gameMusicName;
        Cue _music;

        /// <summary>
        /// The value of Time captured in BeginRun, exposed as GameStart.
        /// </summary>
        private float _gameStart = 0f;

        #endregion
        /// <summary>
        /// Selected mode name. LoadLevel switches on it and CastleObject compares it with "Castle
        /// Bomb", so the strings must match exactly.
        /// </summary>
        private string _gameMode;

        private int _numGameModes;
        private int _selectedGameMode;
        /// <summary>
        /// Stays -1 until LoadLevel copies the player IDs chosen on the options screen.
        /// </summary>
        public int Player1ID = -1;
        public int Player2ID = -1;
        public int Player1PadID = -1;
        public int Player2PadID = -1;

        #region GAMEZONE MANAGERS
        public Player.respawnManager respawnMgr;
        /// <summary>
        /// Null whenever no match is running. IsGameActive and the per-frame presence call both
        /// test it.
        /// </summary>
        protected GameplayLogic.BaseGame _curMode;
        public Items.ItemSpawnManager itemMgr;

        #endregion
        /// <summary>
        /// Static, unlike the other managers, yet LoadLevel creates it with them and
        /// ResetForNewGame clears it with them.
        /// </summary>
        public static SeasonObjects.SeasonManager seasonMgr;
        public EnvEffects.EnvEffectsManager envMgr;

        #region GUI OPTION MEMBER DATA
        /// <summary>
        /// Set by _checkLock when the level contains a Referee object. CastleObject.TakeDamage
        /// reads it to decide whether to lock players and send them back to base.
        /// </summary>
        public bool Lockable;
        /// <summary>
        /// _paused tracks the time scale that PauseGame sets. _reset is true from ResetForNewGame
        /// until the next LoadLevel.
        /// </summary>
        public bool _reset, _paused, bTwoPlayerMode;

        #endregion
        #endregion

        #region ObjectModel Data
        #region Accessors/Mutators

        public GameplayLogic.BaseGame CurrentMode
        {
            get { return _curMode; }
        }

        public float Time
        {
            get { return totalTime; }
        }
        public float GameStart
        {
            get { return _gameStart; }
        }
        public List<TorqueObject> Players
        {
            get { return _players; }
        }
        public List<PickupObjects.PickupObject> PickupObjects
        {
            get { return _pickupObjects; }
        }
        public string GetActiveGameMode
        {
            get { return _gameMode; }
        }
        public bool IsGameActive()
        {
            if (_curMode == null)
                return false;
            else
                return true;
        }

        public int NumberOfGameModes
        {
            get { return _numGameModes; }
        }

        #endregion
        #endregion

        public Game()
        {
            // Only one Game may exist, because Instance has a single static slot, so a second
            // construction fails this assertion. Config values are read here, before BeginRun
            // checks EnableFullScreen.
            Assert.Fatal(_game == null, "doh");
            _game = this;
            _random = new Random();
            MBConfig.ConfigGame.GetXmlValues();
        }

        public Random Random
        {
            get { return _random; }
        }

        #region FESTIVAL
        /// <summary>
        /// Opens the marketplace for the gamer on pad i_PadID if that gamer is signed in to Live
        /// and allowed to buy content. Otherwise, if i_bAllowSignIn is set, it shows the one-pane,
        /// online-only sign-in guide. Every Guide call is wrapped so that an exception from it is
        /// swallowed and nothing further happens.
        /// </summary>
        public void OfferPurchase(int i_PadID, bool i_bAllowSignIn)
        {
            //See if they're already signed in
            int iFoundId = 5;
            // Looks for a signed-in gamer whose PlayerIndex, cast to int (PlayerIndex.One gives
            // 0), equals the pad number; the last match wins. If none matches, iFoundId keeps its
            // start value, and only the comparison with Count below decides whether a gamer was
            // found.
            for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
            {                
                if (i_PadID == (int)Gamer.SignedInGamers[i].PlayerIndex)
                    iFoundId = i;
            }

            //Found Gamer
            if (iFoundId < Gamer.SignedInGamers.Count)
            {
                if (Gamer.SignedInGamers[iFoundId] != null && Gamer.SignedInGamers[iFoundId].IsSignedInToLive &&
                    Gamer.SignedInGamers[iFoundId].Privileges.AllowPurchaseContent)
                {

                    try
                    {
                        //Pad needs to be signed in for this to work..
                        Guide.ShowMarketplace(Gamer.SignedInGamers[iFoundId].PlayerIndex);
                    }
                    catch
                    {
                    }
                }
                //Try To Log In
                else
                {
                    if (i_bAllowSignIn)
                    {
                        try
                        {
                            Guide.ShowSignIn(1, true);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            //Didn't find gamer
            else
            {
                if (i_bAllowSignIn)
                {
                    try
                    {
                        Guide.ShowSignIn(1, true);
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        #region Engine overrides
        protected override void SetupEngineComponent()
        {
            base.SetupEngineComponent();

            // Registers the assembly that holds PlatformerData with the engine, so that types from
            // that assembly can be used by the engine.
            _engineComponent.RegisterAssembly(typeof(PlatformerData).Assembly);

        }
        #region UPDATE
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // ElapsedGameTime is read in milliseconds, so Time and GameStart are in milliseconds.
            // At a 60 Hz step each frame adds about 16.7.
            totalTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (Packages.MBTimerMgr.Active())
            {
                Packages.MBTimerMgr.Update();
            }
            // The trial check runs only while the options menu background is visible.
            if (OptionsScreen != null && OptionsScreen.m_MenuBG.Visible)
            {
                OptionsScreen.CheckTrial();
            }
            
            // Presence is set every frame for every signed-in gamer: in-game whenever a mode
            // object exists.
            SetGamerPresence(_curMode != null);
        }
        #endregion

        #region Run Begin
        protected override void BeginRun()
        {

            #region Console; GamerServices

            
            // The gamer services component is added before base.BeginRun, because the Gamer and
            // Guide calls in this class need gamer services running.
            Components.Add(new GamerServicesComponent(this));


            #endregion
            base.BeginRun();
            // Starts idle: not paused, Castle Bomb preselected and no managers or mode, so
            // IsGameActive stays false until LoadLevel.
            _paused = false;
            _numGameModes = 4;
            _selectedGameMode = 0;
            _gameMode = "Castle Bomb";
            seasonMgr = null;
            respawnMgr = null;
            itemMgr = null;
            _curMode = null;
            #region Music Loading
            // An empty scene is loaded so that the first LoadLevel has a scene for UnloadLevel to
            // remove.
            SceneLoader.Load("data\\levels\\Empty_new.txscene");
            // The wave bank holds the audio that the sound bank's cues play. It is created first
            // and kept in a field for the life of the game.
            _musicBank = new WaveBank(Engine.SFXDevice, "data\\sounds\\MusicBank.xwb");
            _soundBank = new SoundBank(Engine.SFXDevice, "data\\sounds\\Sound Bank.xsb");
            _titleMusicName = "MB_TitleMusic";
            _gameMusicName = "MB_GameMusic2";
            _gameStart = Time;
            PlaySound(_titleMusicName);
            if (MBConfig.ConfigGame.EnableFullScreen)
            {
                GraphicsDeviceManager.ToggleFullScreen();
            }
            #endregion

            // The screens must exist before the overlay is attached to one and before the splash
            // screen becomes the canvas content.
            _initializeGUI();
            CreateScreenOverlay();
            ToggleOverlay(SplashScreen, true);
            GUICanvas.Instance.SetContentControl(SplashScreen);
        }
        #endregion

        #region UI Construction
        private void _initializeGUI()
        {
            OptionsScreen = new BelraDor.GUI.OptionsScreen();//Options screen first so that the sound works. 
            SplashScreen = new BelraDor.GUI.SplashScreen();
            PlayScreen = new BelraDor.GUI.PlayScreen();
        }
        #endregion

        #region Music & Sound
        /// <summary>
        /// Stops any cue that is still playing, at once, then fetches a fresh cue by name and plays
        /// it, so only one music cue runs at a time. The sound bank must already have been loaded
        /// by BeginRun.
        /// </summary>
        public virtual void PlaySound(string curSound)
        {
            if (_music != null && _music.IsPlaying)
                _music.Stop(AudioStopOptions.Immediate);
            _music = _soundBank.GetCue(curSound);
            _music.Play();
        }
        #endregion
                
        #region Utilities
        /// <summary>
        /// Tears down a running match. LoadLevel must have run first, because seasonMgr, itemMgr
        /// and _curMode are dereferenced here. Seasons, spawns and packages stop and the castle
        /// lists are cleared before the level scene is unloaded. An empty scene then takes its
        /// place, the mode is flagged as over and every manager is set to null.
        /// </summary>
        public void ResetForNewGame()
        {
            #region GUI
            _reset = true;
            StopControllerVibration();
            seasonMgr.stopSeasons();
            itemMgr.StopSpawns();
            Packages.PackageMgr.Cleanup();
            StructureObjects.CastleTowerMgr.BlueCastle.Clear();
            StructureObjects.CastleTowerMgr.RedCastle.Clear();
            UnloadLevel();
            SceneLoader.Load("data\\levels\\Empty_new.txscene");
            _curMode.GameOver = true;
            _curMode = null;
            seasonMgr = null;
            respawnMgr = null;
            itemMgr = null;
            GUI.MBGUI.Instance.ResetGUI();
            #endregion
        }

        public void SetGameMode(int GameMode)
        {
            _selectedGameMode = GameMode;
            // Maps the index to the name LoadLevel switches on: 0 Castle Bomb, 1 Invasion, 2
            // Deathmatch, 3 CTF. Any other index throws IndexOutOfRangeException;
            // _selectedGameMode has already been set by then, while _gameMode is left unchanged.
            _gameMode = new string[] { "Castle Bomb", "Invasion", "Deathmatch", "CTF" }[GameMode];
        }
        /// <summary>
        /// Each call flips the pause state. GameTimeScale 0 freezes game time and 1 restores normal
        /// speed; vibration is stopped in both cases.
        /// </summary>
        public void PauseGame()
        {
            StopControllerVibration();
            _paused = !_paused;
            if (_paused == true)
                Instance.Engine.GameTimeScale = 0;
            else
                Instance.Engine.GameTimeScale = 1;
        }
        public bool isTrial()
        {
            return Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;
        }
        public void SetGamerPresence(bool i_bInGame)
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (i_bInGame)
                {
                    gamer.Presence.PresenceMode = (GamerPresenceMode)33;
                }
                else
                {
                    gamer.Presence.PresenceMode = (GamerPresenceMode)46;
                }
            }
        }

        public void SetGamerPresenceValue(string i_PresenceValue)
        {
        }

        /// <summary>
        /// Starts a match from the options screen's choices. The previous scene is unloaded and
        /// fresh managers are built before the arena loads, and _players is emptied so the match
        /// starts with no players listed.
        /// </summary>
        public void LoadLevel()
        {
            #region GUI
            _reset = false;
            UnloadLevel();
            Packages.PackageMgr.Init();
            seasonMgr = new SeasonObjects.SeasonManager();
            respawnMgr = new Player.respawnManager();
            itemMgr = new Items.ItemSpawnManager();
            envMgr = new EnvEffects.EnvEffectsManager();
            envMgr.StartEnvEffects();
            // OptionsScreen must already exist, since the player choices are read from it.
            Player1ID = OptionsScreen.GetPlayer1ID();
            Player2ID = OptionsScreen.GetPlayer2ID();
            bTwoPlayerMode = OptionsScreen.IsTwoPlayer();

            PlayScreen = null;
            PlayScreen = new GUI.PlayScreen();
            _players.Clear();

            //Full Width
            int screenWidth = Instance.GraphicsDeviceManager.PreferredBackBufferWidth;

            //Full Height
            int screenHeight = Instance.GraphicsDeviceManager.PreferredBackBufferHeight;

            if (bTwoPlayerMode)
                GUI.CameraMgr.CreateSplitScreenBack(new Vector2(screenWidth, screenHeight), new Vector2(0, 0));

            // Only the Castle Bomb case loads a scene here, picking the trial variant when the
            // game runs in trial mode; the other cases load no scene in this method. An unknown
            // name leaves _curMode null.
            switch (_gameMode)
            {
                case "Castle Bomb":
                    _curMode = new GameplayLogic.CastleBombGame();
                    
                    if(isTrial() == false)
                        SceneLoader.Load("data\\levels\\CastleBomb-widescreen.txscene");
                    else
                        SceneLoader.Load("data\\levels\\CastleBomb-widescreen_trial.txscene");
                    break;
                case "Invasion":
                    _curMode = new GameplayLogic.InvasionGame();
                    break;
                case "Deathmatch":
                    _curMode = new GameplayLogic.DeathmatchGame();
                    break;
                case "CTF":
                    _curMode = new GameplayLogic.CTFGame();
                    break;
            }
            // _setupArena needs a scene object named Camera, so it runs after the scene load
            // above.
            _setupArena();
            ToggleOverlay(PlayScreen, true);
            GUICanvas.Instance.SetContentControl(PlayScreen);
            GUI.MBGUI.Instance.GUI.Folder = GUICanvas.Instance;
            // Lockable is decided after the scene load, because _checkLock looks up the Referee
            // object in the object database.
            Lockable = _checkLock();
            PlaySound(_gameMusicName);
            #endregion
        }
        /// <summary>
        /// Moves the shared overlay into the given screen's folder so that it draws on that screen.
        /// Does nothing until CreateScreenOverlay has built the overlay.
        /// </summary>
        public void ToggleOverlay(TorqueFolder i_CurrentFolder, bool i_Visible)
        {
            if (_GameOverlay != null)
            {
                _GameOverlay.Visible = true;
                _GameOverlay.Folder = i_CurrentFolder;
            }
        }
        /// <summary>
        /// Builds one bitmap overlay at the origin, sized to the preferred back buffer (for example
        /// 1280 by 720), and hidden until ToggleOverlay attaches it.
        /// </summary>
        public void CreateScreenOverlay()
        {
            //Full Width
            int screenWidth = Instance.GraphicsDeviceManager.PreferredBackBufferWidth;

            //Full Height
            int screenHeight = Instance.GraphicsDeviceManager.PreferredBackBufferHeight;

            GUIBitmapStyle bitmapStyle = new GUIBitmapStyle();
            bitmapStyle.Bitmap = "data\\images\\GUI\\Overlay.png";
            _GameOverlay = new GUIBitmap();
            _GameOverlay.Name = "Overlay";
            _GameOverlay.Bitmap = "data\\images\\GUI\\Overlay.png";
            _GameOverlay.Style = bitmapStyle;
            _GameOverlay.Visible = false;
            _GameOverlay.Size = new Vector2(screenWidth, screenHeight);
            _GameOverlay.Position = new Vector2(0, 0);
        }

        /// <summary>
        /// Unloads only the most recently loaded scene, then forces a garbage collection so its
        /// objects are released now rather than during play.
        /// </summary>
        public void UnloadLevel()
        {
            SceneLoader.UnloadLastScene();
            GC.Collect();
        }
        /// <summary>
        /// Restarts the current mode. It unpauses first so the time scale returns to 1, leaves
        /// split screen, tears down, then loads again with the same _gameMode.
        /// </summary>
        public void ReloadLevel()
        {
            if (Instance._paused == true)
                Instance.PauseGame();
            StopControllerVibration();
            GUI.MBGUI.Instance.toggleSplitScreen(false);
            ResetForNewGame();
            LoadLevel();
        }
        /// <summary>
        /// Returns from a running match to the options menu, so _curMode must be non-null. Title
        /// music starts before the teardown, and the menu becomes the canvas content only after
        /// ResetForNewGame has cleared the managers.
        /// </summary>
        public void MainMenu()
        {
            if (Instance._paused == true)
                Instance.PauseGame();
            _curMode.GameOver = true;
            PlaySound(_titleMusicName);
            StopControllerVibration();
            ResetForNewGame();
            GUI.MBGUI.Instance.toggleSplitScreen(false);
            ToggleOverlay(OptionsScreen, true);
            GUICanvas.Instance.SetContentControl(OptionsScreen);
            OptionsScreen.LoadMenuState();
        }

        /// <summary>
        /// Every entry in Players is expected to be an MBBaseController. The as cast yields null
        /// for any other object, and the call on it then throws.
        /// </summary>
        public void StopControllerVibration()
        {
            foreach (TorqueObject playerObject in Players)
            {
                Player.MBBaseController controller = playerObject as Player.MBBaseController;
                controller.StopVibration();
            }
        }
        /// <summary>
        /// Creates a new objectives screen on every call and makes it the canvas content. Back
        /// returns the canvas to the options screen.
        /// </summary>
        public void LoadObjectives()
        {
            ObjectivesScreen = new BelraDor.GUI.ObjectivesScreen();
            GUICanvas.Instance.SetContentControl(ObjectivesScreen);
        }
        public void Back()
        {
            GUICanvas.Instance.SetContentControl(OptionsScreen);
        }
        /// <summary>
        /// Copies the camera's scene bounds into the arena limits. For example, SceneMin (-400,
        /// -300) and SceneMax (400, 300) give ArenaStart -400, ArenaEnd 400, ArenaMinHeight -300
        /// and ArenaMaxHeight 300. The camera is then hidden and marked for deletion, since only
        /// its bounds are used.
        /// </summary>
        protected void _setupArena()
        {
            T2DSceneCamera camera = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>("Camera");

            camera.FarDistance = 10000;
            ArenaPlatform.Arena.ArenaStart = camera.SceneMin.X;
            ArenaPlatform.Arena.ArenaEnd = camera.SceneMax.X;
            ArenaPlatform.Arena.ArenaMaxHeight = camera.SceneMax.Y;
            ArenaPlatform.Arena.ArenaMinHeight = camera.SceneMin.Y;
            camera.Visible = false;
            camera.MarkForDelete = true;
        }
        /// <summary>
        /// A scene object named Referee marks a locked level: every listed player's movement is
        /// locked and true is returned. Without one, nothing changes and false is returned.
        /// </summary>
        private bool _checkLock()
        {
            TorqueBase referee = TorqueObjectDatabase.Instance.FindObject("Referee");
            if (referee != null)
            {
                foreach (TorqueObject playerObject in _players)
                {
                    BelraDor.Player.MBBaseController controller = playerObject as BelraDor.Player.MBBaseController;
                    controller.MovementLock = true;
                }
                return true;
            }
            else
                return false;
        }
        #endregion
        #endregion
    }
}
