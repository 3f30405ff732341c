/*
 * Starts the sound-effect and timer managers for a level; on cleanup it stops both and empties the
 * camera list.
 */
namespace Packages
{
    class PackageMgr
    {
        public static void Init()
        {
            SoundFXMgr.Init();
            MBTimerMgr.Init();
        }
        public static void Cleanup()
        {
            SoundFXMgr.Cleanup();
            MBTimerMgr.Cleanup();
            BelraDor.GUI.CameraMgr.CleanCameraList();
        }
    }
}
