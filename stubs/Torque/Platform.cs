// Stand-in for Torque X (GarageGames.Torque.Platform): input devices and input maps, written from
// the game's calls. Each frame MonoGame's keyboard and pad states become press and release events
// of (device, object id); tests post the same events with PostEvent.
using System;
using System.Collections.Generic;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GarageGames.Torque.Platform
{
    /// <summary>Object ids of a pad's buttons and sticks.</summary>
    public enum GamepadInputCode
    {
        UP = 1,
        DOWN = 2,
        LEFT = 4,
        RIGHT = 8,
        START = 16,
        BACK = 32,
        BUTTON_A = 1024,
        BUTTON_B = 2048,
        BUTTON_X = 4096,
        BUTTON_Y = 8192,
        LeftThumbX = 0x100000,
        LeftThumbY = 0x200000,
        RightThumbX = 0x400000,
        RightThumbY = 0x800000,
    }

    public enum MoveMapTypes
    {
        StickAnalogHorizontal,
        StickAnalogVertical,
        StickDigitalUp,
        StickDigitalDown,
        StickDigitalLeft,
        StickDigitalRight,
        Button,
    }

    public class InputMap
    {
        public delegate void MakeDelegate();
        public delegate void BreakDelegate();

        private class Binding
        {
            public MakeDelegate Make;
            public BreakDelegate Break;
            public bool IsMove;
            public MoveMapTypes MoveType;
            public int Index;
        }

        private Dictionary<long, Binding> _bindings = new Dictionary<long, Binding>();

        /// <summary>The device of the last event given to any map.</summary>
        public static int DeviceNumber { get; private set; }

        public MoveManager MoveManager { get; set; }

        private static long _key(int device, int objectId) { return ((long)device << 32) | (uint)objectId; }

        public void BindCommand(int device, int objectId, MakeDelegate makeDelegate, BreakDelegate breakDelegate)
        {
            if (device < 0)
                return;
            _bindings[_key(device, objectId)] = new Binding { Make = makeDelegate, Break = breakDelegate };
        }

        public void BindMove(int device, int objectId, MoveMapTypes moveType, int index)
        {
            if (device < 0)
                return;
            _bindings[_key(device, objectId)] = new Binding { IsMove = true, MoveType = moveType, Index = index };
            if (MoveManager != null && moveType == MoveMapTypes.Button)
                MoveManager.Move.Button(index);
            else if (MoveManager != null)
                MoveManager.Move.Stick(index);
        }

        public InputMap CloneInputMap()
        {
            InputMap copy = new InputMap();
            copy._bindings = new Dictionary<long, Binding>(_bindings);
            copy.MoveManager = MoveManager;
            return copy;
        }

        /// <summary>Gives an event to this map: value 1 is a press, 0 a release, else a stick position.</summary>
        internal bool _process(int device, int objectId, float value)
        {
            if (!_bindings.TryGetValue(_key(device, objectId), out Binding b))
                return false;
            DeviceNumber = device;
            if (!b.IsMove)
            {
                if (value != 0.0f && b.Make != null)
                    b.Make();
                else if (value == 0.0f && b.Break != null)
                    b.Break();
                return true;
            }
            if (MoveManager == null)
                return true;
            Move move = MoveManager.Move;
            bool down = value != 0.0f;
            switch (b.MoveType)
            {
                case MoveMapTypes.Button: move.Button(b.Index).Pushed = down; break;
                case MoveMapTypes.StickAnalogHorizontal: move.Stick(b.Index).X = value; break;
                case MoveMapTypes.StickAnalogVertical: move.Stick(b.Index).Y = value; break;
                case MoveMapTypes.StickDigitalLeft: move.Stick(b.Index).X = down ? -1.0f : 0.0f; break;
                case MoveMapTypes.StickDigitalRight: move.Stick(b.Index).X = down ? 1.0f : 0.0f; break;
                case MoveMapTypes.StickDigitalUp: move.Stick(b.Index).Y = down ? 1.0f : 0.0f; break;
                case MoveMapTypes.StickDigitalDown: move.Stick(b.Index).Y = down ? -1.0f : 0.0f; break;
            }
            return true;
        }
    }

    /// <summary>
    /// Devices gamepad0..gamepad3 are 0..3 and the keyboard is 4. Input goes to the canvas content
    /// control's map, then down the stack of maps pushed here: the last pushed map that binds the
    /// event takes it.
    /// </summary>
    public class InputManager
    {
        public const int KeyboardDevice = 4;
        private static InputManager _instance = new InputManager();
        private readonly List<InputMap> _maps = new List<InputMap>();
        private KeyboardState _lastKeys;
        private readonly GamePadState[] _lastPads = new GamePadState[4];

        private static readonly (Buttons button, GamepadInputCode code)[] _buttons =
        {
            (Buttons.DPadUp, GamepadInputCode.UP), (Buttons.DPadDown, GamepadInputCode.DOWN),
            (Buttons.DPadLeft, GamepadInputCode.LEFT), (Buttons.DPadRight, GamepadInputCode.RIGHT),
            (Buttons.Start, GamepadInputCode.START), (Buttons.Back, GamepadInputCode.BACK),
            (Buttons.A, GamepadInputCode.BUTTON_A), (Buttons.B, GamepadInputCode.BUTTON_B),
            (Buttons.X, GamepadInputCode.BUTTON_X), (Buttons.Y, GamepadInputCode.BUTTON_Y),
        };

        public static InputManager Instance { get { return _instance; } }

        public int GetNumDevices() { return 5; }

        public int FindDevice(string name)
        {
            if (name == "keyboard")
                return KeyboardDevice;
            for (int i = 0; i < 4; i++)
                if (name == "gamepad" + i)
                    return i;
            return -1;
        }

        public void PushInputMap(InputMap map)
        {
            _maps.Add(map);
        }

        public void PopInputMap(InputMap map)
        {
            _maps.Remove(map);
        }

        /// <summary>An input event: value 1 is a press, 0 a release, else a stick position.</summary>
        internal void PostEvent(int device, int objectId, float value)
        {
            GUIControl content = GUICanvas.Instance.ContentControl;
            if (value == 0.0f && content is GUISplash splash)
                splash._skip();
            else if (content != null)
                content.InputMap._process(device, objectId, value);
            InputMap[] maps = _maps.ToArray();
            for (int i = maps.Length - 1; i >= 0; i--)
                if (maps[i]._process(device, objectId, value))
                    break;
        }

        /// <summary>Turns the changes in MonoGame's keyboard and pad states into events.</summary>
        internal void Poll()
        {
            KeyboardState keys = Keyboard.GetState();
            foreach (Keys k in keys.GetPressedKeys())
                if (!_lastKeys.IsKeyDown(k))
                    PostEvent(KeyboardDevice, (int)k, 1.0f);
            foreach (Keys k in _lastKeys.GetPressedKeys())
                if (!keys.IsKeyDown(k))
                    PostEvent(KeyboardDevice, (int)k, 0.0f);
            _lastKeys = keys;

            for (int pad = 0; pad < 4; pad++)
            {
                GamePadState state = GamePad.GetState((PlayerIndex)pad);
                GamePadState last = _lastPads[pad];
                foreach (var (button, code) in _buttons)
                    if (state.IsButtonDown(button) != last.IsButtonDown(button))
                        PostEvent(pad, (int)code, state.IsButtonDown(button) ? 1.0f : 0.0f);
                Vector2 l = state.ThumbSticks.Left, r = state.ThumbSticks.Right;
                Vector2 ll = last.ThumbSticks.Left, lr = last.ThumbSticks.Right;
                if (l.X != ll.X) PostEvent(pad, (int)GamepadInputCode.LeftThumbX, l.X);
                if (l.Y != ll.Y) PostEvent(pad, (int)GamepadInputCode.LeftThumbY, l.Y);
                if (r.X != lr.X) PostEvent(pad, (int)GamepadInputCode.RightThumbX, r.X);
                if (r.Y != lr.Y) PostEvent(pad, (int)GamepadInputCode.RightThumbY, r.Y);
                _lastPads[pad] = state;
            }
        }
    }
}
