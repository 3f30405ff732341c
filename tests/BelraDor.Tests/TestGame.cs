using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.XNA;

namespace BelraDor.Tests
{
    /// <summary>The one Game of the test run, started as GameStarter does, and ways to drive it.</summary>
    internal static class TestGame
    {
        public const int Keyboard = 4;
        private static Game _game;

        /// <summary>The content control after the first frame.</summary>
        public static GUIControl FirstContent;

        public static Game Instance
        {
            get
            {
                if (_game == null)
                {
                    _game = new Game();
                    _game.RunOneFrame();
                    FirstContent = GUICanvas.Instance.ContentControl;
                }
                return _game;
            }
        }

        /// <summary>The scene paths loaded since the last Scene call.</summary>
        public static readonly List<string> ScenePaths = new List<string>();

        /// <summary>The scene's "Camera", whose view gives the arena's bounds.</summary>
        public static T2DSceneCamera ArenaCamera()
        {
            T2DSceneCamera camera = new T2DSceneCamera();
            camera.Name = "Camera";
            camera.Extent = new Vector2(800, 450);
            return camera;
        }

        /// <summary>Puts these objects, and an arena camera, in the level scenes LoadLevel loads.</summary>
        public static void Scene(params TorqueObject[] objects)
        {
            List<TorqueObject> scene = new List<TorqueObject> { ArenaCamera() };
            scene.AddRange(objects);
            ScenePaths.Clear();
            SceneLoader.SceneObjects = path => { ScenePaths.Add(path); return path.Contains("CastleBomb") ? scene : null; };
        }

        /// <summary>Starts a match with this scene from the menu's Start entry, on the keyboard.</summary>
        public static Game StartMatch(params TorqueObject[] scene)
        {
            Menu();
            Scene(scene);
            Key(Microsoft.Xna.Framework.Input.Keys.Up);
            Key(Microsoft.Xna.Framework.Input.Keys.A);
            return Instance;
        }

        /// <summary>Runs frames of 1/60 s for the given time.</summary>
        public static void Run(float seconds)
        {
            Game game = Instance;
            for (float t = 0; t < seconds; t += 1.0f / 60.0f)
                game.Step(1.0f / 60.0f);
        }

        public static void Press(int device, int objectId)
        {
            InputManager.Instance.PostEvent(device, objectId, 1.0f);
            InputManager.Instance.PostEvent(device, objectId, 0.0f);
        }

        public static void Press(int device, GamepadInputCode code) { Press(device, (int)code); }

        public static void Key(Microsoft.Xna.Framework.Input.Keys key) { Press(Keyboard, (int)key); }

        /// <summary>The bitmaps of the visible controls in a folder.</summary>
        public static List<string> VisibleArt(TorqueFolder folder)
        {
            return folder.Children.OfType<GUIBitmap>().Where(b => b.Visible).Select(b => b.Bitmap).ToList();
        }

        /// <summary>Shows the options menu on its first entry, as a return to the menu does.</summary>
        public static GUI.OptionsScreen Menu()
        {
            Game game = Instance;
            if (game.IsGameActive())
                game.MainMenu();
            GUICanvas.Instance.SetContentControl(game.OptionsScreen);
            Key(Microsoft.Xna.Framework.Input.Keys.B);
            game.OptionsScreen.LoadMenuState();
            return game.OptionsScreen;
        }
    }
}
