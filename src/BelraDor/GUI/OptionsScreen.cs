/*
 * Runs the pre-game options menu: a full-screen background plus three overlay bitmaps whose
 * artwork is swapped as the player moves through four entries (players, controls, objective,
 * start) and, inside the players entry, picks a character for each of two players. Pad and
 * keyboard commands bound in the constructor feed the Choose handlers, Select and SelectB, which
 * update the selection indices and then redraw through ShowPlayerOverview or
 * SetVisiblePlayerSelection, each of which clears the overlays with PlayerSelOff first. The flags
 * _playerSel and _onRightSide decide whether the arrows move through the menu or edit characters.
 * Choosing start records the pressing pad as player one, derives a pad for player two and loads
 * the level, while other code reads the lineup through GetPlayer1ID, GetPlayer2ID and IsTwoPlayer.
 * Trial mode swaps in alternate artwork and resets the lineup to the default character against the
 * CPU entry whenever the overview is drawn.
 */
using System;

namespace BelraDor.GUI
{
    using GarageGames.Torque.Core;
    using GarageGames.Torque.GUI;
    
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Audio;

    using GarageGames.Torque.MathUtil;
    using GarageGames.Torque.Sim;
    using GarageGames.Torque.Materials;
    using GarageGames.Torque.GFX;
    using GarageGames.Torque.XNA;
    using GarageGames.Torque.SceneGraph;
    using GarageGames.Torque.Util;
    using GarageGames.Torque.Platform;
    using GarageGames.Torque.T2D;

    using Packages;

    using Game = BelraDor.Game;

    public class OptionsScreen : GUIBitmap, IGUIScreen
    {
        #region Fields and Methods

        #region Fields
        /// <summary>
        /// Direction codes passed to LeftRightSelector and UpOrDownSelector; they are only compared
        /// for equality, so their values need only be distinct.
        /// </summary>
        private const int Left = 0;
        private const int Right = 1;
        private const int Up = 2;
        private const int Down = 3;
        /// <summary>
        /// Indices of the four main menu entries from top to bottom; UpOrDownSelector wraps
        /// currentMenuSel over 0..numMenuSelections-1, so these must stay contiguous from 0 and
        /// match the highlighted artwork chosen there.
        /// </summary>
        private const int PLAYERS = 0;
        private const int CONTROLS = 1;
        private const int OBJECTIVE = 2;
        private const int START = 3;
        /// <summary>
        /// Preferred back-buffer size, read once in the constructor; every bitmap is sized to it,
        /// so the overlays line up with the background as full-screen layers.
        /// </summary>
        private int width;
        private int height;
        /// <summary>
        /// Row being edited in the players submenu: 0 for player one, 1 for player two, wrapped
        /// over numPlayers.
        /// </summary>
        private int currentPlayerSel;
        /// <summary>
        /// Character indices: player one ranges 0..3 and player two 0..4, where 4 is the CPU entry;
        /// the selectors keep the two from ever being equal.
        /// </summary>
        private int currentP1Sel;
        private int currentP2Sel;
        private int numPlayers;
        /// <summary>
        /// Wrap bounds for the indices; numP2Sel is one larger than numP1Sel so that player two's
        /// list includes the CPU entry.
        /// </summary>
        private int numP1Sel;
        private int numP2Sel;
        private int currentMenuSel;
        private int numMenuSelections;
        /// <summary>
        /// Both flags are set true together when entering the players submenu and cleared together
        /// on leaving it; _onRightSide routes Up/Down to the player rows, and _playerSel enables
        /// Left/Right and makes A and B leave the submenu.
        /// </summary>
        private bool _onRightSide;
        private bool _playerSel;
        /// <summary>
        /// Single slot written by _saveMenuState with the background's visibility just before a
        /// level loads.
        /// </summary>
        private bool[] lastSettings;
        public bool m_bTwoPlayerMode;
        private GUIBitmapStyle mainStyle;
        /// <summary>
        /// m_MenuBG is the background, m_MenuOption shows the highlighted entry, the two overview
        /// bitmaps show each player's current character, and m_Player_Select shows the large
        /// artwork for the row being edited.
        /// </summary>
        public GUIBitmap m_MenuBG;
        private GUIBitmap m_MenuOption;
        private GUIBitmap m_Player_Select;
        private GUIBitmap m_PlayerOverview_P1;
        private GUIBitmap m_PlayerOverview_P2;
        #endregion

        /// <summary>
        /// Builds the screen at back-buffer size, creates its bitmaps, resets the menu to the
        /// Players entry and binds input. _setupImages must run before LoadMenuState, which writes
        /// to those bitmaps; player two starts on index 4, so the default lineup is one player
        /// against the CPU entry.
        /// </summary>
        public OptionsScreen()
        {
            // Shared by the screen and all its bitmaps; with SizeToBitmap off, each keeps the
            // explicit full-screen size set on it.
            mainStyle = new GUIBitmapStyle();
            mainStyle.HasBorder = false;
            mainStyle.SizeToBitmap = false;
            mainStyle.PreserveAspectRatio = true;

            Name = "OptionsScreen";
            Style = mainStyle;

            width = Game.Instance.GraphicsDeviceManager.PreferredBackBufferWidth;
            height = Game.Instance.GraphicsDeviceManager.PreferredBackBufferHeight;
            Size = new Vector2(width, height);

            numMenuSelections = 4;
            numPlayers = 2;
            numP1Sel = 4;
            numP2Sel = 5;
            currentP1Sel = 0;
            currentP2Sel = 4;
            lastSettings = new bool[1];

            // Hooked so OnOptionsScreenWake runs when the GUI wakes this screen.
            OnGUIWake = OnOptionsScreenWake;
            _setupImages();
            LoadMenuState();

            // Every pad is bound, since Select and OpenMarketplace read the device that pressed.
            for (int i = 0; i < InputManager.Instance.GetNumDevices(); i++)
            {
                int padDevice = InputManager.Instance.FindDevice("gamepad" + i);
                InputMap.BindCommand(padDevice, (int)GamepadInputCode.UP, null, ChooseUp);
                InputMap.BindCommand(padDevice, (int)GamepadInputCode.DOWN, null, ChooseDown);
                InputMap.BindCommand(padDevice, (int)GamepadInputCode.LEFT, null, ChooseLeft);
                InputMap.BindCommand(padDevice, (int)GamepadInputCode.RIGHT, null, ChooseRight);
                InputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_A, null, Select);
                InputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_B, null, SelectB);
                InputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_X, null, OpenMarketplace);
            }

            // The keyboard mirrors the pad: the arrow keys navigate, and A, B and X stand in for
            // the face buttons.
            int keyboardDevice = InputManager.Instance.FindDevice("keyboard");
            InputMap.BindCommand(keyboardDevice, (int)Keys.Up, null, ChooseUp);
            InputMap.BindCommand(keyboardDevice, (int)Keys.Down, null, ChooseDown);
            InputMap.BindCommand(keyboardDevice, (int)Keys.Left, null, ChooseLeft);
            InputMap.BindCommand(keyboardDevice, (int)Keys.Right, null, ChooseRight);
            InputMap.BindCommand(keyboardDevice, (int)Keys.A, null, Select);
            InputMap.BindCommand(keyboardDevice, (int)Keys.B, null, SelectB);
            InputMap.BindCommand(keyboardDevice, (int)Keys.X, null, OpenMarketplace);
        }

        public void OnOptionsScreenWake(GUIControl mainGUI)
        {
            // Forces a full collection when the screen wakes, so leftover level garbage is not
            // collected during menu input.
            System.GC.Collect();
        }

        /// <summary>
        /// Creates the five full-screen bitmaps and parents them to this screen through Folder. All
        /// three branches of the switch pick the same folder, so GUIScreenCount does not change
        /// which art loads. The background sits on layer 16 and the overlays on layer 0; the
        /// overlays get their first artwork later, in LoadMenuState.
        /// </summary>
        private void _setupImages()
        {
            string GraphicsPath;
            switch (MBConfig.ConfigGame.GUIScreenCount)
            {
                case 2:
                    GraphicsPath = "data\\images\\GUI\\Menu2\\";
                    break;
                case 4:
                    GraphicsPath = "data\\images\\GUI\\Menu2\\";
                    break;
                case 3:
                default:
                    GraphicsPath = "data\\images\\GUI\\Menu2\\";
                    break;
            }
            m_MenuBG = new GUIBitmap();
            this.m_MenuBG.Style = mainStyle;
            // Trial mode uses a separate background image; CheckTrial and LoadMenuState make the
            // same choice.
            if (!Game.Instance.isTrial())
            {
                this.m_MenuBG.Bitmap = GraphicsPath + "MenuBG.png";
            }
            else
            {
                this.m_MenuBG.Bitmap = GraphicsPath + "MenuBG_trial.png";
            }
            this.m_MenuBG.Size = new Vector2(this.width, this.height);
            this.m_MenuBG.Visible = true;
            this.m_MenuBG.Layer = 16;
            this.m_MenuBG.Folder = this;
            m_MenuOption = new GUIBitmap();
            this.m_MenuOption.Style = this.mainStyle;
            this.m_MenuOption.Size = new Vector2(this.width, this.height);
            this.m_MenuOption.Visible = true;
            this.m_MenuOption.Layer = 0;
            this.m_MenuOption.Folder = this;
            m_PlayerOverview_P1 = new GUIBitmap();
            this.m_PlayerOverview_P1.Style = mainStyle;
            this.m_PlayerOverview_P1.Size = new Vector2(this.width, this.height);
            this.m_PlayerOverview_P1.Visible = true;
            this.m_PlayerOverview_P1.Layer = 0;
            this.m_PlayerOverview_P1.Folder = this;
            m_PlayerOverview_P2 = new GUIBitmap();
            this.m_PlayerOverview_P2.Style = mainStyle;
            this.m_PlayerOverview_P2.Size = new Vector2(this.width, this.height);
            this.m_PlayerOverview_P2.Visible = true;
            this.m_PlayerOverview_P2.Layer = 0;
            this.m_PlayerOverview_P2.Folder = this;
            m_Player_Select = new GUIBitmap();
            this.m_Player_Select.Style = mainStyle;
            this.m_Player_Select.Size = new Vector2(this.width, this.height);
            this.m_Player_Select.Visible = true;
            this.m_Player_Select.Layer = 0;
            this.m_Player_Select.Folder = this;                        
        }

        /// <summary>
        /// True when player two holds any character other than the CPU entry at index 4. Example:
        /// currentP2Sel 2 gives true; the default 4 gives false.
        /// </summary>
        public bool IsTwoPlayer()
        {
            if (this.currentP2Sel != 4)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reapplies the trial or full background without touching the selection, unlike
        /// LoadMenuState, which also resets to the Players entry.
        /// </summary>
        public void CheckTrial()
        {
            if (!Game.Instance.isTrial())
            {
                this.m_MenuBG.Bitmap = "data\\images\\GUI\\Menu2\\MenuBG.png";
            }
            else
            {
                this.m_MenuBG.Bitmap = "data\\images\\GUI\\Menu2\\MenuBG_trial.png";
            }
        }

        /// <summary>
        /// Returns a character index in 0..3, not a pad number; pad numbers are kept in
        /// Game.Instance.Player1PadID.
        /// </summary>
        public int GetPlayer1ID()
        {
            return this.currentP1Sel;
        }

        /// <summary>
        /// Returns 0..4, where 4 is the CPU entry; pair it with IsTwoPlayer.
        /// </summary>
        public int GetPlayer2ID()
        {
            return this.currentP2Sel;
        }

        private void Nothing()
        {
        }

        /// <summary>
        /// B only acts inside the players submenu, returning to the main menu with Players
        /// highlighted and the overview redrawn; on the main menu it does nothing. Its body matches
        /// the players-submenu branch of Select.
        /// </summary>
        private void SelectB()
        {
            if (_playerSel == true)
            {
                PlayerSelOff();
                _menuSelOff();
                _playerSel = false;
                _onRightSide = false;
                m_MenuOption.Visible = true;
                m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Players_Highlighted.png";
                ShowPlayerOverview();

                //show sign-in during player options screen
                if (currentP2Sel < 4 && Game.Instance.Player2PadID == -1 && Gamer.SignedInGamers.Count <= 1)
                {
                    // The sign-in guide opens only when player two is a human character (index
                    // below 4), has no pad yet (-1) and at most one gamer is signed in. It asks
                    // for two panes without limiting them to online profiles. Any exception from
                    // the guide is swallowed, so leaving the submenu still completes.
                    try
                    {
                        Guide.ShowSignIn(2, false);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// On the main menu, A runs the highlighted entry; inside the players submenu it confirms
        /// the lineup and returns, just as SelectB does.
        /// </summary>
        private void Select()
        {
            if (_playerSel == false)
            {
                switch (currentMenuSel)
                {
                    // The order matters here. The state is saved while the background is still
                    // visible, then the overlays are hidden. The pressing device becomes player
                    // one before GetPlayer2 derives player two's pad from it, and only then does
                    // the level load.
                    case START:
                        _saveMenuState();
                        m_MenuBG.Visible = false;
                        _menuSelOff();
                        _gmSelOff();
                        PlayerSelOff();
                        Game.Instance.Player1PadID = InputMap.DeviceNumber;

                        GetPlayer2();
                        Game.Instance.LoadLevel();
                        break;
                    // Enters the players submenu on player one's row: both mode flags go true so
                    // that the arrows now edit characters, and the large selection artwork
                    // replaces the overview.
                    case PLAYERS:
                        _menuSelOff();
                        PlayerSelOff();
                        _playerSel = true;
                        _onRightSide = true;
                        this.currentPlayerSel = 0;
                        m_MenuOption.Visible = true;
                        m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Players_P1.png";
                        SetVisiblePlayerSelection();
                        break;
                    // Controls has no action; it only shows its highlighted artwork.
                    case CONTROLS:
                        break;
                    // Hands off to Game.Instance.LoadObjectives and leaves this screen's state as
                    // it is.
                    case OBJECTIVE:
                        Game.Instance.LoadObjectives();
                        break;
                }                
            }
            else
            {
                // Confirms the lineup with the same steps and sign-in rule as SelectB.
                PlayerSelOff();
                _menuSelOff();
                _playerSel = false;
                _onRightSide = false;
                m_MenuOption.Visible = true;
                m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Players_Highlighted.png";
                ShowPlayerOverview();

                //show sign-in during player options screen
                if (currentP2Sel < 4 && Game.Instance.Player2PadID == -1 && Gamer.SignedInGamers.Count <= 1)
                {
                    try
                    {
                        Guide.ShowSignIn(2, false);
                    }
                    catch (System.Exception)
                    {                        
                    }
                }
            }
        }
        //appropriate out of box with 2nd controller
        private void GetPlayer2()
        {            
            // Picks a pad number for player two from Player1PadID, so Select must set that first.
            // currentP2Sel stays within 0..4, so this also runs for the CPU entry. With two gamers
            // signed in, player two gets whichever of the first two is not player one. With one,
            // player two gets that gamer if they are not player one. Otherwise player two takes
            // the neighbouring pad.
            if (currentP2Sel > -1)
            {                
                if (Gamer.SignedInGamers.Count > 1 && Gamer.SignedInGamers[1] != null)
                {
                    //player 1 signed in was chosen, player 2 with remaining player
                    if (Game.Instance.Player1PadID == (int)Gamer.SignedInGamers[0].PlayerIndex)
                    {
                        Game.Instance.Player2PadID = (int)Gamer.SignedInGamers[1].PlayerIndex;
                    }
                    //player 2 signed in was chosen, player 1 with remaining player
                    else if (Game.Instance.Player1PadID == (int)Gamer.SignedInGamers[1].PlayerIndex)
                    {
                        Game.Instance.Player2PadID = (int)Gamer.SignedInGamers[0].PlayerIndex;
                    }
                    //this is just a catch, should not get here
                    else
                    {
                        Game.Instance.Player2PadID = (int)Gamer.SignedInGamers[1].PlayerIndex;
                    }
                }
                //player 1 is signed in
                else if (Gamer.SignedInGamers.Count == 1 && Gamer.SignedInGamers[0] != null)
                {
                    //player 1 is signed in and player 2 chosen is not signed in
                    if (Game.Instance.Player1PadID != (int)Gamer.SignedInGamers[0].PlayerIndex)
                    {
                        Game.Instance.Player2PadID = (int)Gamer.SignedInGamers[0].PlayerIndex;
                    }
                    //just select the next player higher then
                    //player 1 is signed in and player 2 chosen is signed in
                    else if (Game.Instance.Player1PadID < 3)
                    {
                        // Player one already is the signed-in gamer, so player two takes the
                        // neighbouring pad: pad 0 gives 1, and pad 3, the highest, gives 2.
                        Game.Instance.Player2PadID = Game.Instance.Player1PadID + 1;
                    }
                    //player 1 is signed in and player 2 chosen is signed in and player 1 chose player 4
                    else
                    {
                        Game.Instance.Player2PadID = Game.Instance.Player1PadID - 1;
                    }
                }
                //or a player has not signed in yet
                else
                {
                    //player 1 has not signed in and player two chosen is not signed in
                    if (Game.Instance.Player1PadID < 3)
                    {
                        // No gamer is signed in, so the same neighbour rule applies; for example,
                        // player one on pad 1 gives player two pad 2.
                        Game.Instance.Player2PadID = Game.Instance.Player1PadID + 1;
                    }
                    else
                    {
                        Game.Instance.Player2PadID = Game.Instance.Player1PadID - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Steps the edited row's character index with wrap-around, then skips once more if it
        /// lands on the other player's index; one skip is enough because only one index is taken.
        /// Player two's row cannot change in trial mode, and nothing happens outside the players
        /// submenu.
        /// </summary>
        private void LeftRightSelector(int LeftOrRight)
        {
            if (_playerSel)
            {
                if (LeftOrRight == Left)
                {
                    if (this.currentPlayerSel == 0)
                    {
                        // Example for player one moving Left with player two on 3: from 0 the
                        // index wraps to 3, collides, and moves on to 2.
                        this.currentP1Sel--;
                        if (this.currentP1Sel < 0)
                        {
                            this.currentP1Sel = this.numP1Sel - 1;
                        }
                        if (this.currentP1Sel == this.currentP2Sel)
                        {
                            this.currentP1Sel--;
                            if (this.currentP1Sel < 0)
                            {
                                this.currentP1Sel = this.numP1Sel - 1;
                            }
                        }
                    }
                    else if (this.currentPlayerSel == 1 && !Game.Instance.isTrial())
                    {
                        // Example: from 1 with player one on 0, player two's index moves to 0,
                        // collides, and wraps to 4, the CPU entry.
                        this.currentP2Sel--;
                        if (this.currentP2Sel < 0)
                        {
                            this.currentP2Sel = this.numP2Sel - 1;
                        }
                        if (this.currentP2Sel == this.currentP1Sel)
                        {
                            this.currentP2Sel--;
                            if (this.currentP2Sel < 0)
                            {
                                this.currentP2Sel = this.numP2Sel - 1;
                            }
                        }
                    }
                }
                else if (LeftOrRight == Right)
                {
                    if (this.currentPlayerSel == 0)
                    {
                        // Example: from 3 with player two on 0, player one's index goes to 4,
                        // wraps to 0, collides, and moves on to 1.
                        this.currentP1Sel++;
                        if (this.currentP1Sel == this.numP1Sel)
                        {
                            this.currentP1Sel = 0;
                        }
                        if (this.currentP1Sel == this.currentP2Sel)
                        {
                            this.currentP1Sel++;
                            if (this.currentP1Sel == this.numP1Sel)
                            {
                                this.currentP1Sel = 0;
                            }
                        }
                    }
                    else if (this.currentPlayerSel == 1 && !Game.Instance.isTrial())
                    {
                        // Example: from 4 with player one on 0, player two's index goes to 5,
                        // wraps to 0, collides, and moves on to 1.
                        this.currentP2Sel++;
                        if (this.currentP2Sel == this.numP2Sel)
                        {
                            this.currentP2Sel = 0;
                        }
                        if (this.currentP2Sel == this.currentP1Sel)
                        {
                            this.currentP2Sel++;
                            if (this.currentP2Sel == this.numP2Sel)
                            {
                                this.currentP2Sel = 0;
                            }
                        }
                    }
                }
                // Redraws the large artwork even when nothing changed, as happens in trial mode on
                // player two's row.
                SetVisiblePlayerSelection();
            }
        }

        /// <summary>
        /// On the main menu, Up and Down cycle the four entries and swap m_MenuOption's highlighted
        /// artwork; only Players also shows the character overview. Inside the players submenu they
        /// switch between the two player rows and redraw that row's selection. Example: Up from
        /// PLAYERS (0) wraps to START (3).
        /// </summary>
        private void UpOrDownSelector(int UpOrDown)
        {
            if (!_onRightSide)
            {
                if (UpOrDown == Up)
                {
                    this.currentMenuSel--;
                    if (this.currentMenuSel < 0)
                    {
                        this.currentMenuSel = this.numMenuSelections - 1;
                    }
                }
                else if (UpOrDown == Down)
                {
                    this.currentMenuSel++;
                    if (this.currentMenuSel == this.numMenuSelections)
                    {
                        this.currentMenuSel = 0;
                    }
                }

                // The overlays are cleared first so that the previous entry's art never stays up;
                // the switch below turns back on only what the new entry needs.
                _menuSelOff();
                PlayerSelOff();

                switch (this.currentMenuSel)
                {
                    case PLAYERS:
                        this.m_MenuOption.Visible = true;
                        m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Players_Highlighted.png";
                        ShowPlayerOverview();
                        break;
                    case CONTROLS:
                        this.m_MenuOption.Visible = true;
                        m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Controls_Highlighted.png";
                        break;
                    case OBJECTIVE:
                        this.m_MenuOption.Visible = true;
                        if (Game.Instance.isTrial())
                        {
                            m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Objective_Highlighted_trial.png";
                        }
                        else
                        {
                            m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Objective_Highlighted.png";
                        }
                        break;
                    case START:
                        this.m_MenuOption.Visible = true;
                        m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Start_Highlighted.png";
                        break;
                }
            }
            else
            {
                _menuSelOff();
                PlayerSelOff();

                // With numPlayers at 2, Up and Down both just flip between row 0 and row 1.
                if (UpOrDown == Up)
                {
                    this.currentPlayerSel--;
                    if (this.currentPlayerSel < 0)
                    {
                        this.currentPlayerSel = this.numPlayers - 1;
                    }
                }
                else if (UpOrDown == Down)
                {
                    this.currentPlayerSel++;
                    if (this.currentPlayerSel == this.numPlayers)
                    {
                        this.currentPlayerSel = 0;
                    }
                }
                if (this.currentPlayerSel == 0)
                {
                    this.m_MenuOption.Visible = true;
                    m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Players_P1.png";
                }
                else if (this.currentPlayerSel == 1)
                {
                    this.m_MenuOption.Visible = true;
                    m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Players_P2.png";
                }
                SetVisiblePlayerSelection();
            }
        }

        /// <summary>
        /// Draws both players' current characters in their overview slots. In trial mode it first
        /// forces player one to 0 and player two to 4, the CPU entry, so any change made in the
        /// submenu is dropped. An index outside the cases leaves its slot hidden, since
        /// PlayerSelOff has just cleared all overlays.
        /// </summary>
        private void ShowPlayerOverview()
        {
            if (Game.Instance.isTrial())
            {
                currentP1Sel = 0;
                currentP2Sel = 4;                
            }            
            PlayerSelOff();
            switch (this.currentP1Sel)
            {
                case 0:
                    this.m_PlayerOverview_P1.Bitmap = "data\\images\\GUI\\Menu2\\Players_P1_RedKnight.png";
                    this.m_PlayerOverview_P1.Visible = true;
                    break;
                case 1:
                    this.m_PlayerOverview_P1.Bitmap = "data\\images\\GUI\\Menu2\\Players_P1_RedTrojan.png";
                    this.m_PlayerOverview_P1.Visible = true;
                    break;
                case 2:
                    this.m_PlayerOverview_P1.Bitmap = "data\\images\\GUI\\Menu2\\Players_P1_BlueGerman.png";
                    this.m_PlayerOverview_P1.Visible = true;
                    break;
                case 3:
                    this.m_PlayerOverview_P1.Bitmap = "data\\images\\GUI\\Menu2\\Players_P1_BlueViking.png";
                    this.m_PlayerOverview_P1.Visible = true;
                    break;
            }
            switch (this.currentP2Sel)
            {
                case 0:
                    this.m_PlayerOverview_P2.Bitmap = "data\\images\\GUI\\Menu2\\Players_P2_RedKnight.png";
                    this.m_PlayerOverview_P2.Visible = true;
                    break;
                case 1:
                    this.m_PlayerOverview_P2.Bitmap = "data\\images\\GUI\\Menu2\\Players_P2_RedTrojan.png";
                    this.m_PlayerOverview_P2.Visible = true;
                    break;
                case 2:
                    this.m_PlayerOverview_P2.Bitmap = "data\\images\\GUI\\Menu2\\Players_P2_BlueGerman.png";
                    this.m_PlayerOverview_P2.Visible = true;
                    break;
                case 3:
                    this.m_PlayerOverview_P2.Bitmap = "data\\images\\GUI\\Menu2\\Players_P2_BlueViking.png";
                    this.m_PlayerOverview_P2.Visible = true;
                    break;
                case 4:
                    this.m_PlayerOverview_P2.Bitmap = "data\\images\\GUI\\Menu2\\Players_P2_CPU.png";
                    this.m_PlayerOverview_P2.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Shows the large artwork for the character on the row being edited; trial mode uses
        /// separate images for indices 1 to 3. If currentPlayerSel were outside 0..1, currentSel
        /// would stay -1 and no artwork would show.
        /// </summary>
        private void SetVisiblePlayerSelection()
        {
            int currentSel = -1;
            PlayerSelOff();
            if (this.currentPlayerSel == 0)
            {
                currentSel = this.currentP1Sel;
            }
            else if (this.currentPlayerSel == 1)
            {
                currentSel = this.currentP2Sel;
            }
            switch (currentSel)
            {
                case 0:
                    if (!Game.Instance.isTrial())
                    {
                        this.m_Player_Select.Bitmap = "data\\images\\GUI\\Menu2\\Players_RedKnight.png";
                    }
                    else
                    {
                        this.m_Player_Select.Bitmap = "data\\images\\GUI\\Menu2\\Players_RedKnight.png";
                    }
                    this.m_Player_Select.Visible = true;
                    break;
                case 1:
                    if (!Game.Instance.isTrial())
                    {
                        this.m_Player_Select.Bitmap = "data\\images\\GUI\\Menu2\\Players_RedTrojan.png";
                    }
                    else
                    {
                        this.m_Player_Select.Bitmap = "data\\images\\GUI\\Menu2\\Players_RedTrojan_trial.png";
                    }
                    this.m_Player_Select.Visible = true;
                    break;
                case 2:
                    if (!Game.Instance.isTrial())
                    {                        
                        this.m_Player_Select.Bitmap = "data\\images\\GUI\\Menu2\\Players_BlueGerman.png";                        
                    }
                    else
                    {                        
                        this.m_Player_Select.Bitmap = "data\\images\\GUI\\Menu2\\Players_BlueGerman_trial.png";                        
                    }
                    this.m_Player_Select.Visible = true;
                    break;
                case 3:
                    if (!Game.Instance.isTrial())
                    {                        
                        this.m_Player_Select.Bitmap = "data\\images\\GUI\\Menu2\\Players_BlueViking.png";                        
                    }
                    else
                    {                        
                        this.m_Player_Select.Bitmap = "data\\images\\GUI\\Menu2\\Players_BlueViking_trial.png";
                    }
                    this.m_Player_Select.Visible = true;
                    break;
                case 4:
                    
                    this.m_Player_Select.Bitmap = "data\\images\\GUI\\Menu2\\Players_CPU.png";
                    this.m_Player_Select.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Acts only in trial mode, offering the purchase to the device that pressed X.
        /// </summary>
        private void OpenMarketplace()
        {
            if (Game.Instance.isTrial())
            {
                Game.Instance.OfferPurchase(InputMap.DeviceNumber, true);
            }
        }

        /// <summary>
        /// Bound command handlers take no arguments, so each of these wraps a selector call with
        /// its direction.
        /// </summary>
        private void ChooseUp()
        {
            UpOrDownSelector(Up);
        }

        private void ChooseDown()
        {
            UpOrDownSelector(Down);
        }

        private void ChooseLeft()
        {
            LeftRightSelector(Left);
        }

        private void ChooseRight()
        {
            LeftRightSelector(Right);
    
        }
        
        /// <summary>
        /// Only hides the highlight; callers set a new bitmap and turn it back on afterwards.
        /// </summary>
        private void _menuSelOff()
        {
            m_MenuOption.Visible = false;
        }

        private void _gmSelOff()
        {            
        }

        /// <summary>
        /// Hides all three character overlays; every redraw path calls this first so that only one
        /// layout shows at a time.
        /// </summary>
        private void PlayerSelOff()
        {
            this.m_PlayerOverview_P1.Visible = false;
            this.m_PlayerOverview_P2.Visible = false;
            this.m_Player_Select.Visible = false;
        }

        /// <summary>
        /// Records the background's visibility just before Select hides it to load a level.
        /// </summary>
        private void _saveMenuState()
        {
            this.lastSettings[0] = this.m_MenuBG.Visible;
        }

        /// <summary>
        /// Returns the screen to its starting look: the trial or full background made visible,
        /// Players highlighted and the overview drawn. It resets currentMenuSel but leaves the
        /// character indices as they are, so outside trial mode a lineup chosen earlier is kept.
        /// </summary>
        public void LoadMenuState()
        {
            this.m_MenuBG.Visible = true;
            if (!Game.Instance.isTrial())
            {
                this.m_MenuBG.Bitmap = "data\\images\\GUI\\Menu2\\MenuBG.png";
            }
            else
            {
                this.m_MenuBG.Bitmap = "data\\images\\GUI\\Menu2\\MenuBG_trial.png";
            }
            _menuSelOff();
            PlayerSelOff();
            this.currentMenuSel = PLAYERS;
            m_MenuOption.Visible = true;
            m_MenuOption.Bitmap = "data\\images\\GUI\\Menu2\\Players_Highlighted.png";
            ShowPlayerOverview();
        }

        #endregion

    }
}
