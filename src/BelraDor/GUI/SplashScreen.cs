/*
 * Shows a splash image sized to the preferred back buffer, fading it in over 2 seconds, holding it
 * for 4 and fading it out over 2, then moves on to the options screen through the fade-finished
 * callback. The constructor also installs an opaque letter-box control on the canvas.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BelraDor.GUI
{
    public class SplashScreen : GUISplash, IGUIScreen
    {
        public SplashScreen() : base()
        {
            GUISplashStyle spstyle = new GUISplashStyle();
            spstyle.FadeInSec = 2.0f;
            spstyle.FadeOutSec = 2.0f;
            spstyle.FadeWaitSec = 4.0f;
            // The image path is chosen by the configured GUI screen count, and any count other
            // than 2 or 4 takes the default branch.
            switch (MBConfig.ConfigGame.GUIScreenCount)
            {
                case 2:
                    spstyle.Bitmap = "data\\images\\GUI\\Splash.png";
                    break;
                case 4:
                    spstyle.Bitmap = "data\\images\\GUI\\Splash.png";
                    break;
                case 3:
                default:
                    spstyle.Bitmap = "data\\images\\GUI\\Splash.png";
                    break;
            }
            spstyle.PreserveAspectRatio = true;

            Name = "SplashScreen";
            Style = spstyle;
            int iWidth = Game.Instance.GraphicsDeviceManager.PreferredBackBufferWidth;
            int iHeight = Game.Instance.GraphicsDeviceManager.PreferredBackBufferHeight;
            Size = new Vector2(iWidth, iHeight);

            // Once the fade sequence ends, this callback brings up the options screen.
            OnFadeFinished = new OnSplashFinished(OnSplashFinished);

            GUIStyle letterBoxStyle = new GUIStyle();
            letterBoxStyle.IsOpaque = true;

            GUIControl letterBox = new GUIControl();
            letterBox.Style = letterBoxStyle;

            // set letter box
            GUICanvas.Instance.LetterBoxControl = letterBox;
        }

        public void OnSplashFinished()
        {
            // The options overlay is switched on and its trial check runs before it becomes the
            // canvas content, so the content swap is the last step.
            Game.Instance.ToggleOverlay(Game.Instance.OptionsScreen,true);
            Game.Instance.OptionsScreen.CheckTrial();
            GUICanvas.Instance.SetContentControl(Game.Instance.OptionsScreen);
        }
    }
}
