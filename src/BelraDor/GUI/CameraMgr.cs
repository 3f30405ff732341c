/*
 * Keeps one static list of scene cameras for the whole game, and a camera's index in that list is
 * the handle every setter and accessor takes. CreateCamera builds a scene view on the play screen,
 * registers a new camera, ties the two together and appends the camera. CleanCameraList marks
 * every camera for deletion and empties the list, so the next level starts again at index 0.
 * CreateSplitScreenBack puts a black backdrop on the play screen and turns on split screen for the
 * two players chosen on the options screen.
 */
using System;
using System.Collections.Generic;

using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Core;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Util;

using Microsoft.Xna.Framework;

namespace BelraDor.GUI
{
    public class CameraMgr
    {
        protected static List<T2DSceneCamera> _cameraList = new List<T2DSceneCamera>(2);

        public static void CreateSplitScreenBack(Vector2 i_Resolution, Vector2 i_Position)
        {
            GUIBitmapStyle _backg_style = new GUIBitmapStyle();
            _backg_style.Bitmap = "data\\images\\GUI\\Black.png";

            GUIBitmap _back = new GUIBitmap();
            _back.Folder = Game.Instance.PlayScreen;
            _back.Name = "SplitBack";
            _back.Bitmap = "data\\images\\GUI\\Black.png";
            _back.Style = _backg_style;
            _back.Visible = true;
            _back.Size = i_Resolution;
            _back.Position = i_Position;

            // The player IDs are read from the options screen at the moment this runs.
            MBGUI.Instance.ActivateSplitScreen(Game.Instance.OptionsScreen.GetPlayer1ID(),
                Game.Instance.OptionsScreen.GetPlayer2ID());
            MBGUI.Instance.toggleSplitScreen(true);
        }

        public static void CreateOverlay(Vector2 i_Resolution, Vector2 i_Position)
        {

        }

        public static int CreateCamera(Vector2 i_Resolution, Vector2 i_Position, Vector2 i_Extent)
        {
            // The count before adding becomes the new camera's index. The first camera gets 0 and
            // its view is named Camera0, the second gets 1, and so on, as long as cameras are only
            // ever appended.
            int cam_num = _cameraList.Count;

            // Create GUI scene view of this resolution
            GUISceneview csview = new GUISceneview();
            csview.Position = i_Position;
            csview.Size = i_Resolution;
            csview.Folder = Game.Instance.PlayScreen;
            csview.Visible = true;
            csview.Style = Game.Instance.PlayScreen.Style;
            csview.Name = "Camera" + Convert.ToString(cam_num);

            //Create Camera
            T2DSceneCamera cam = new T2DSceneCamera();
            cam.Extent = i_Extent;
            cam.FarDistance = 10000.0f;

            //Camera must be registered
            TorqueObjectDatabase.Instance.Register(cam);

            //Tie this camera to the Scene View
            csview.Camera = cam;

            //Add this camera to the camera list
            AddCamera(cam);

            return cam_num;
        }

        public static void AddCamera(T2DSceneCamera i_Cam)
        {
            // A camera added here also gets ShakeCameras calls and can be reached by its list
            // index.
            _cameraList.Add(i_Cam);
        }
        /// <summary>
        /// The cameras are deleted with their references; their scene views go with the play
        /// screen that the next level replaces.
        /// </summary>
        public static void CleanCameraList()
        {
            foreach (T2DSceneCamera cam in _cameraList)
                cam.MarkForDelete = true;
            _cameraList.Clear();
        }

        public static void ShakeCameras(float i_Magnitude, int i_Duration)
        {
            foreach (T2DSceneCamera cam in _cameraList)
            {
                // Every listed camera gets the same magnitude and duration, so in split screen
                // both views shake together.
                cam.StartShake(i_Magnitude, i_Duration);
            }
        }

        #region Camera Setters
        public static void setCameraExtent(int i_CamIndex, float width, float height)
        {
            // The List indexer throws ArgumentOutOfRangeException for an index outside the list
            // before this check runs. The assert therefore only catches null entries, such as a
            // null passed to AddCamera.
            Assert.Fatal(_cameraList[i_CamIndex] != null,
                "Camera manager must have a camera instance assigned to it.");
            _cameraList[i_CamIndex].Extent = new Vector2(width, height);
        }

        public static void setCameraPositionWithTransition(int i_CamIndex, float i_Duration, float x, float y)
        {

            Assert.Fatal(_cameraList[i_CamIndex] != null,
                "Camera manager must have a camera instance assigned to it.");
            Vector2 target_position = new Vector2(x, y);
            // Returning early when the target is unchanged stops repeated per-frame calls with the
            // same point from restarting the eased move.
            if (_cameraList[i_CamIndex].AnimatePositionTarget == target_position)
                return;
            _cameraList[i_CamIndex].AnimatePosition(target_position, i_Duration,
                InterpolationMode.AccelerateDecelerate);

        }
        public static void setCameraPosition(int i_CamIndex, float x, float y)
        {
            Assert.Fatal(_cameraList[i_CamIndex] != null,
                "Camera manager must have a camera instance assigned to it.");
            // The position is set at once with no animation, unlike
            // setCameraPositionWithTransition.
            _cameraList[i_CamIndex].Position = new Vector2(x, y);
        }
        #endregion

        #region Camera Accessors
        public static float GetCameraWidth(int i_CamIndex)
        {
            Assert.Fatal(_cameraList[i_CamIndex] != null,
                "Camera manager must have a camera instance assigned to it.");
            return _cameraList[i_CamIndex].Extent.X;
        }
        public static float GetCameraHeight(int i_CamIndex)
        {
            Assert.Fatal(_cameraList[i_CamIndex] != null,
                "Camera manager must have a camera instance assigned to it.");
            return _cameraList[i_CamIndex].Extent.Y;
        }

        public static Vector2 GetCameraPosition(int i_CamIndex)
        {
            Assert.Fatal(_cameraList[i_CamIndex] != null,
                "Camera manager must have a camera instance assigned to it.");
            return _cameraList[i_CamIndex].Position;
        }

        public static T2DSceneCamera GetCamera(int i_CamIndex)
        {
            Assert.Fatal(_cameraList[i_CamIndex] != null,
                "Camera manager must have a camera instance assigned to it.");
            // This returns the managed camera object itself, so changes made through it act on the
            // listed camera.
            return _cameraList[i_CamIndex];
        }
        #endregion
    }
}
