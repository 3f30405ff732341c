/*
 * Builds one full-screen overlay of hidden bitmaps for the win, pause and split-screen images, and
 * lets game code show or hide each one. The constructor reads the back-buffer size, creates every
 * bitmap and attaches it to one parent control, which the GUI property exposes.
 * ActivateSplitScreen picks per-player split-screen images from player ids, and toggleSplitScreen
 * then shows them. ConvertToScreenSpace maps camera world positions to pixels using the same
 * cached size.
 */
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using GarageGames.Torque.SceneGraph;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;

namespace BelraDor.GUI
{
    class MBGUI : IGUIScreen
    {
        #region Singleton

        private static MBGUI _instance;

        /// <summary>
        /// Builds the instance on first read, so Game.Instance and its graphics device manager must
        /// already exist by then, because the constructor reads them.
        /// </summary>
        public static MBGUI Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MBGUI();
                }
                return _instance;
            }
        }

        #endregion //Singleton

        #region Private Members

        private GUIControl _parent;

        private GUIBitmap _redWinsImage;
        private GUIBitmap _blueWinsImage;

        private GUIBitmap _P1Pause;
        private GUIBitmap _P2Pause;

        private GUIBitmap _P1SplitScreen;
        private GUIBitmap _P2SplitScreen;

        /// <summary>
        /// These three marquee texts are set in the constructor but are not read anywhere in this
        /// class.
        /// </summary>
        public string DMMarquee;
        public string CBMarquee;
        public string INVMarquee;

        /// <summary>
        /// The size is read once from the preferred back buffer; only the constructor assigns these
        /// fields, so a later resolution change is not reflected here or in ConvertToScreenSpace.
        /// </summary>
        private int width;
        private int height;

        #endregion //Private Members

        #region Constructor

        public MBGUI()
        {
            width = Game.Instance.GraphicsDeviceManager.PreferredBackBufferWidth;
            height = Game.Instance.GraphicsDeviceManager.PreferredBackBufferHeight;

            DMMarquee = "First team to 25 kills wins!";
            CBMarquee = "Destroy the other teams castles to win!";
            INVMarquee = "Protect your base! First to 9000 wins!";

            GUIStyle guiScreenStyle = new GUIStyle();
            guiScreenStyle.IsOpaque = false;

            // Every bitmap shares this style; with SizeToBitmap off, each image keeps the
            // full-screen Size given below and is fitted inside it with its aspect ratio
            // preserved.
            GUIBitmapStyle imPreserve = new GUIBitmapStyle();
            imPreserve.HasBorder = false;
            imPreserve.SizeToBitmap = false;
            imPreserve.PreserveAspectRatio = true;



            _parent = new GUIControl();
            _parent.Style = guiScreenStyle;
            _parent.Name = "MBGUI";
            _parent.HorizSizing = HorizSizing.Width;
            _parent.VertSizing = VertSizing.Height;
            _parent.Position = new Vector2(0, 0);
            _parent.Size = new Vector2(width, height);

            //Red
            _redWinsImage = new GUIBitmap();
            _redWinsImage.Style = imPreserve;
            _redWinsImage.Size = new Vector2(width, height);
            _redWinsImage.Visible = false;

            //Blue
            _blueWinsImage = new GUIBitmap();
            _blueWinsImage.Style = imPreserve;
            _blueWinsImage.Size = new Vector2(width, height);
            _blueWinsImage.Visible = false;

            // Every branch assigns the same two paths, so the screen count does not change the
            // images chosen.
            switch (MBConfig.ConfigGame.GUIScreenCount)
            {
                case 2:
                    _redWinsImage.Bitmap = "data\\images\\GUI\\tempRedWins.png";
                    _blueWinsImage.Bitmap = "data\\images\\GUI\\tempBlueWins.png";
                    break;
                case 4:
                    _redWinsImage.Bitmap = "data\\images\\GUI\\tempRedWins.png";
                    _blueWinsImage.Bitmap = "data\\images\\GUI\\tempBlueWins.png";
                    break;
                default:
                    _redWinsImage.Bitmap = "data\\images\\GUI\\tempRedWins.png";
                    _blueWinsImage.Bitmap = "data\\images\\GUI\\tempBlueWins.png";
                    break;
            }

            //Player One Pause
            _P1Pause = new GUIBitmap();
            _P1Pause.Style = imPreserve;
            _P1Pause.Size = new Vector2(width, height);
            _P1Pause.Visible = false;
            _P1Pause.Bitmap = "data\\images\\GUI\\Player1Pause.png";
            _P1Pause.Folder = _parent;
            
            //Player Two Pause
            _P2Pause = new GUIBitmap();
            _P2Pause.Style = imPreserve;
            _P2Pause.Size = new Vector2(width, height);
            _P2Pause.Visible = false;
            _P2Pause.Bitmap = "data\\images\\GUI\\Player2Pause.png";
            _P2Pause.Folder = _parent;

            //Player One Split Screen GUI

            _P1SplitScreen = new GUIBitmap();
            _P1SplitScreen.Style = imPreserve;
            _P1SplitScreen.Size = new Vector2(width, height);
            _P1SplitScreen.Visible = false;

            //Player Two Split Screen GUI

            _P2SplitScreen = new GUIBitmap();
            _P2SplitScreen.Style = imPreserve;
            _P2SplitScreen.Size = new Vector2(width, height);
            _P2SplitScreen.Visible = false;

            //Sub folder declarations

            _P1SplitScreen.Folder = _parent;
            _P2SplitScreen.Folder = _parent;
            _redWinsImage.Folder = _parent;
            _blueWinsImage.Folder = _parent;
        }

        #endregion //Constructor

        #region Public Methods

        public GUIControl GUI
        {
            get
            {
                return _parent;
            }
        }

        /// <summary>
        /// Each toggle method sets the visibility to the given flag rather than flipping it, so
        /// calling one twice with true keeps the image shown.
        /// </summary>
        public void toggleRedWinImage(bool visible)
        {
            _redWinsImage.Visible = visible;
        }

        public void toggleBlueWinImage(bool visible)
        {
            _blueWinsImage.Visible = visible;
        }

        public void toggleP1Pause(bool visible)
        {
            _P1Pause.Visible = visible;
        }

        public void toggleP2Pause(bool visible)
        {
            _P2Pause.Visible = visible;
        }

        public void toggleSplitScreen(bool visible)
        {
            _P1SplitScreen.Visible = visible;
            _P2SplitScreen.Visible = visible;
        }

        /// <summary>
        /// Only swaps the image paths and leaves visibility alone, so toggleSplitScreen(true) is
        /// still needed. For example, P1 id 2 gives data\images\GUI\BlueGrm_SplitP1.png.
        /// </summary>
        public void ActivateSplitScreen(int i_P1ID, int i_P2ID)
        {
            string dir = "data\\images\\GUI\\";

            _P1SplitScreen.Bitmap = dir + GetSplitScreenImage(i_P1ID) + "P1.png";
            _P2SplitScreen.Bitmap = dir + GetSplitScreenImage(i_P2ID) + "P2.png";
        }

        /// <summary>
        /// Maps ids 0 to 3 to an image name prefix; any other id returns an empty string, which
        /// makes the path just data\images\GUI\P1.png or P2.png.
        /// </summary>
        protected string GetSplitScreenImage(int i_PlayerID)
        {
            string bitmap = "";

            switch (i_PlayerID)
            {
                case 0: // RedKni_
                    bitmap = "RedKni_Split";
                    break;
                case 1: // RedTrj_
                    bitmap = "RedTrj_Split";
                    break;
                case 2: // BlueGrm_
                    bitmap = "BlueGrm_Split";
                    break;
                case 3: // BlueVik_
                    bitmap = "BlueVik_Split";
                    break;
                default: break;
            }

            return bitmap;
        }

        /// <summary>
        /// Hides the win and pause images only; the split-screen images keep their current
        /// visibility.
        /// </summary>
        public void ResetGUI()
        {
            _redWinsImage.Visible = false;
            _blueWinsImage.Visible = false;

            _P1Pause.Visible = false;
            _P2Pause.Visible = false;
        }

        /// <summary>
        /// Scales the offset from the camera's scene minimum by pixels per world unit on each axis,
        /// with no flip of Y. Example: SceneMin (-50,-37.5), SceneMax (50,37.5), screen 1280x960
        /// gives scale 12.8 on both axes, so world (0,0) maps to (640,480).
        /// </summary>
        public Vector2 ConvertToScreenSpace(Vector2 worldPos, T2DSceneCamera activeCam)
        {
            float sceneWidth = (activeCam.SceneMax.X - activeCam.SceneMin.X);
            float sceneHeight = (activeCam.SceneMax.Y - activeCam.SceneMin.Y);

            // A scene of zero width or height makes these float divisions give infinity or NaN
            // instead of throwing.
            float scaleX = width / sceneWidth;
            float scaleY = height / sceneHeight;
            
            float posX = worldPos.X - activeCam.SceneMin.X;
            float posY = worldPos.Y - activeCam.SceneMin.Y;

            return new Vector2(posX * scaleX, posY * scaleY);
        }
        #endregion
    }
}   
