/*
 * Sets up the in-game play screen and wires gameplay commands into the screen's own InputMap. The
 * constructor sizes the screen to the back buffer and binds keyboard Enter to pause, so that
 * binding exists from creation. LoadInputMap and LoadPauseInputMap add later bindings to the same
 * map: gamepad B and keyboard A reload the level, and gamepad X and keyboard B go to the main
 * menu. UnLoadPauseInput pops that map from the InputManager, which takes down everything bound on
 * it.
 */
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BelraDor.GUI
{
    /// <summary>
    /// GUISceneview for the in-game play screen.
    /// </summary>
    public class PlayScreen : GUISceneview, IGUIScreen
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PlayScreen()
        {
            // The Game singleton supplies both the graphics device manager used for sizing and the
            // command callbacks bound below.
            Game game = Game.Instance;
            GUIStyle guiStyle = new GUIStyle();

            Name = "PlayScreen";
            Style = guiStyle;

            //Set size of this GUIScreen to be same size as viewport
            int width = game.GraphicsDeviceManager.PreferredBackBufferWidth;
            // The preferred back-buffer size is read, so the screen covers the resolution the game
            // requested.
            int height = game.GraphicsDeviceManager.PreferredBackBufferHeight;
            this.Size = new Vector2(width, height);

            //KeyBoard Controls
            int keyMapID = InputManager.Instance.FindDevice("keyboard");
            //map
            InputMap.BindCommand(keyMapID, (int)Keys.Enter, null, game.PauseGame);
          
        }

        public void LoadInputMap()
        {
            // Each index i up to the device count is turned into a device name, e.g. i = 0 gives
            // "gamepad0", and that pad gets the reload and menu bindings.
            for (int i = 0; i < InputManager.Instance.GetNumDevices(); i++)
            {
                int padDevice = InputManager.Instance.FindDevice("gamepad" + i);
 
                InputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_B, null, Game.Instance.ReloadLevel);
                InputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_X, null, Game.Instance.MainMenu);
            }

            //keyboard alternate Controls
            int keyMapID = InputManager.Instance.FindDevice("keyboard");
            //map
            InputMap.BindCommand(keyMapID, (int)Keys.A, null, Game.Instance.ReloadLevel);
            InputMap.BindCommand(keyMapID, (int)Keys.B, null, Game.Instance.MainMenu);
        }

        //Load the pause menu input for the appropriate gamepad
        public void LoadPauseInputMap(int i_PadID)
        {
            // The bindings match LoadInputMap but apply to a single pad; e.g. i_PadID = 1 binds
            // only "gamepad1".
            int padDevice = InputManager.Instance.FindDevice("gamepad" + i_PadID);
            InputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_B, null, Game.Instance.ReloadLevel);
            InputMap.BindCommand(padDevice, (int)GamepadInputCode.BUTTON_X, null, Game.Instance.MainMenu);

            //keyboard alternate Controls
            int keyMapID = InputManager.Instance.FindDevice("keyboard");
            //map
            InputMap.BindCommand(keyMapID, (int)Keys.A, null, Game.Instance.ReloadLevel);
            InputMap.BindCommand(keyMapID, (int)Keys.B, null, Game.Instance.MainMenu);
        }

        public void UnLoadPauseInput(int i_PadID)
        {
            // Popping the whole InputMap removes the constructor's Enter binding as well as the
            // ones added by the load methods.
            InputManager.Instance.PopInputMap(InputMap);
        }

  
    }
}
