/*
 * Builds a full-screen objectives image for the active game mode and binds confirm and back keys
 * on the input devices. The constructor picks one of four mode images, using the 4x set when not
 * in single-player mode. It then sizes the control to the preferred back buffer and wires the wake
 * handler. A or BUTTON_A calls Game.LoadLevel and B or BUTTON_B calls Game.Back, so those two game
 * methods are the only bindings this screen sets up.
 */
using System;
using MBConfig;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BelraDor.GUI
{
    public class ObjectivesScreen : GUIBitmap, IGUIScreen
    {
        public ObjectivesScreen()
        {
            GUIBitmapStyle style = new GUIBitmapStyle();
            style.SizeToBitmap = false;
            style.PreserveAspectRatio = true;

            Name = "ObjectivesScreen";
            Style = style;

            // A mode name that matches none of the four cases leaves Bitmap unset in either
            // branch, and names are compared case-sensitively.
            if (ConfigGame.SinglePlayerMode)
            {
                switch (Game.Instance.GetActiveGameMode)
                {
                    case "Castle Bomb":
            Bitmap = @"data\images\GUI\ObjCB.png";
            break;
                    case "Invasion":
            Bitmap = @"data\images\GUI\ObjINV.png";
            break;
                    case "Deathmatch":
            Bitmap = @"data\images\GUI\ObjDM.png";
            break;
                    case "CTF":
            Bitmap = @"data\images\GUI\ObjCTF.png";
            break;
                }
            }
            else
            {
                switch (Game.Instance.GetActiveGameMode)
                {
                    case "Castle Bomb":
                        Bitmap = @"data\images\GUI\ObjCB4x.png";
                        break;
                    case "Invasion":
                        Bitmap = @"data\images\GUI\ObjINV4x.png";
                        break;
                    case "Deathmatch":
                        Bitmap = @"data\images\GUI\ObjDM4x.png";
                        break;
                    case "CTF":
                        Bitmap = @"data\images\GUI\ObjCTF4x.png";
                        break;
                }


            }

            // SizeToBitmap is off above, so this back buffer size, not the image's own size, is
            // the size the control uses.
            int width = Game.Instance.GraphicsDeviceManager.PreferredBackBufferWidth;
            int height = Game.Instance.GraphicsDeviceManager.PreferredBackBufferHeight;
            Size = new Vector2(width, height);

            OnGUIWake = OnObjectivesScreenWake;

            // Device names are built as gamepad0, gamepad1 and so on, one for each index up to the
            // total device count reported by the input manager.
            for (int i = 0; i < InputManager.Instance.GetNumDevices(); ++i)
            {

                int padDevice = InputManager.Instance.FindDevice("gamepad" + i.ToString());

                InputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_A, null, Game.Instance.LoadLevel);
                InputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_B, null, Game.Instance.Back);
            }

            int keyboardDevice = InputManager.Instance.FindDevice("keyboard");

            InputMap.BindCommand(keyboardDevice, (int)Keys.A, null, Game.Instance.LoadLevel);
            InputMap.BindCommand(keyboardDevice, (int)Keys.B, null, Game.Instance.Back);
        }

        public void OnObjectivesScreenWake(GUIControl mainGUI)
        {

            // Forces a blocking collection of all generations each time the screen wakes; the
            // mainGUI argument is not used.
            System.GC.Collect();
        }
    }
}
