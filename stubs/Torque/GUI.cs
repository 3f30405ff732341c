// Stand-in for Torque X (GarageGames.Torque.GUI): controls keep their settings and the canvas
// knows its content control; nothing is drawn. Written from the game's calls.
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.GUI
{
    public interface IGUIScreen { }

    public enum HorizSizing { Relative, Width, Left, Right, Center }

    public enum VertSizing { Relative, Height, Top, Bottom, Center }

    public delegate void OnWakeDelegate(GUIControl control);

    public delegate void OnSplashFinished();

    public class GUIStyle
    {
        public bool IsOpaque;
    }

    public class GUIBitmapStyle : GUIStyle
    {
        public string Bitmap;
        public bool HasBorder;
        public bool SizeToBitmap;
        public bool PreserveAspectRatio;
    }

    public class GUISplashStyle : GUIBitmapStyle
    {
        public float FadeInSec;
        public float FadeWaitSec;
        public float FadeOutSec;
    }

    public class GUIControl : TorqueFolder
    {
        private readonly InputMap _inputMap = new InputMap();
        private TorqueFolder _folder;

        public TorqueFolder Folder
        {
            get { return _folder; }
            set
            {
                if (_folder != null)
                    _folder.Children.Remove(this);
                _folder = value;
                if (_folder != null)
                    _folder.Children.Add(this);
            }
        }
        public bool Visible { get; set; } = true;
        public GUIStyle Style { get; set; }
        public Vector2 Size { get; set; }
        public Vector2 Position { get; set; }
        public int Layer { get; set; }
        public HorizSizing HorizSizing { get; set; }
        public VertSizing VertSizing { get; set; }
        public InputMap InputMap { get { return _inputMap; } }
        public OnWakeDelegate OnGUIWake { get; set; }

        internal virtual void _wake()
        {
            if (OnGUIWake != null)
                OnGUIWake(this);
        }

        internal virtual void _update(float elapsed) { }
    }

    public class GUIBitmap : GUIControl
    {
        public string Bitmap { get; set; }
    }

    public class GUIText : GUIControl
    {
        public string Text { get; set; }
    }

    public class GUISceneview : GUIControl
    {
        public T2DSceneCamera Camera { get; set; }
    }

    /// <summary>Fades in, waits and fades out over its style's seconds, then calls OnFadeFinished once.</summary>
    public class GUISplash : GUIBitmap
    {
        private float _time;
        private bool _finished;

        public OnSplashFinished OnFadeFinished { get; set; }

        internal override void _wake()
        {
            _time = 0.0f;
            _finished = false;
            base._wake();
        }

        internal override void _update(float elapsed)
        {
            if (_finished)
                return;
            // This stub only adds up elapsed time against the sum of the style's three durations,
            // so nothing fades, unlike Torque X's splash, which fades its bitmap in and out.
            _time += elapsed;
            GUISplashStyle style = Style as GUISplashStyle;
            float total = style == null ? 0.0f : style.FadeInSec + style.FadeWaitSec + style.FadeOutSec;
            if (_time >= total)
                _finish();
        }

        /// <summary>A key or button release ends the splash early.</summary>
        internal void _skip()
        {
            if (!_finished)
                _finish();
        }

        private void _finish()
        {
            _finished = true;
            if (OnFadeFinished != null)
                OnFadeFinished();
        }
    }

    public class GUICanvas : GUIControl
    {
        private static GUICanvas _instance = new GUICanvas();
        private GUIControl _content;

        public static GUICanvas Instance { get { return _instance; } }

        public GUIControl LetterBoxControl { get; set; }

        public GUIControl ContentControl { get { return _content; } }

        public void SetContentControl(GUIControl control)
        {
            _content = control;
            if (control != null)
            {
                control.Folder = this;
                control._wake();
            }
        }
    }
}
