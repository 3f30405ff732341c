// Stand-in for Torque X (GarageGames.Torque.XNA): the game class and the engine component, written
// from the game's calls. Each Update reads input, runs the ticks (none while the time scale is 0)
// and advances the GUI; Draw clears the screen. Scenes are remembered, not parsed.
using System;
using System.Collections.Generic;
using System.IO;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace GarageGames.Torque.XNA
{
    public class TorqueEngineComponent
    {
        private static TorqueEngineComponent _instance;

        public static TorqueEngineComponent Instance { get { return _instance; } }

        public TorqueEngineComponent() { _instance = this; }

        /// <summary>XACT audio on the game's global settings file, updated each frame.</summary>
        public AudioEngine SFXDevice { get; internal set; }

        public float GameTimeScale { get; set; } = 1.0f;

        /// <summary>Game time in milliseconds; it stops while the time scale is 0.</summary>
        public float TorqueTime { get; internal set; }

        public void RegisterAssembly(System.Reflection.Assembly assembly) { }
    }

    /// <summary>Loads scenes by path; the repo holds none, so a missing file loads nothing.</summary>
    public class SceneLoader
    {
        private readonly List<int> _sceneStarts = new List<int>();

        /// <summary>The seam a test fills: the objects a scene at this path would hold.</summary>
        internal static Func<string, IEnumerable<TorqueObject>> SceneObjects;

        public void Load(string path)
        {
            _sceneStarts.Add(TorqueObjectDatabase.Instance.Objects.Count);
            IEnumerable<TorqueObject> objects = SceneObjects == null ? null : SceneObjects(path);
            if (objects == null)
                return;
            foreach (TorqueObject obj in objects)
                TorqueObjectDatabase.Instance.Register(obj);
        }

        /// <summary>Unregisters what was registered since the last scene was loaded.</summary>
        public void UnloadLastScene()
        {
            if (_sceneStarts.Count == 0)
                return;
            int start = _sceneStarts[_sceneStarts.Count - 1];
            _sceneStarts.RemoveAt(_sceneStarts.Count - 1);
            List<TorqueObject> objects = TorqueObjectDatabase.Instance.Objects;
            while (objects.Count > start)
                TorqueObjectDatabase.Instance.Unregister(objects[objects.Count - 1]);
        }
    }

    public class TorqueGame : Game
    {
        protected TorqueEngineComponent _engineComponent;
        private readonly GraphicsDeviceManager _graphics;
        private readonly SceneLoader _sceneLoader = new SceneLoader();
        private float _tickTime;

        public TorqueGame()
        {
            _graphics = new GraphicsDeviceManager(this);
            _graphics.PreferredBackBufferWidth = 1280;
            _graphics.PreferredBackBufferHeight = 720;
        }

        public GraphicsDeviceManager GraphicsDeviceManager { get { return _graphics; } }

        public TorqueEngineComponent Engine { get { return _engineComponent; } }

        public SceneLoader SceneLoader { get { return _sceneLoader; } }

        protected override void Initialize()
        {
            SetupEngineComponent();
            base.Initialize();
        }

        protected virtual void SetupEngineComponent()
        {
            _engineComponent = new TorqueEngineComponent();
            _engineComponent.SFXDevice = new AudioEngine("data\\sounds\\BelraDor.xgs");
        }

        protected override void Update(GameTime gameTime)
        {
            InputManager.Instance.Poll();
            Advance((float)gameTime.ElapsedGameTime.TotalSeconds);
            if (_engineComponent.SFXDevice != null)
                _engineComponent.SFXDevice.Update();
            base.Update(gameTime);
        }

        /// <summary>Runs one frame of the game loop's Update with the given length.</summary>
        internal void Step(float seconds)
        {
            Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        }

        /// <summary>Runs the ticks that fit in the scaled time, then advances the GUI.</summary>
        internal void Advance(float seconds)
        {
            float scaled = seconds * _engineComponent.GameTimeScale;
            _engineComponent.TorqueTime += scaled * 1000.0f;
            _tickTime += scaled;
            // A frame of one tick's length runs that tick, despite TimeSpan's rounding.
            while (_tickTime >= ProcessList.TickSeconds - 0.00001f)
            {
                _tickTime -= ProcessList.TickSeconds;
                Tick();
            }
            GUIControl content = GUICanvas.Instance.ContentControl;
            if (content != null)
                content._update(seconds);
        }

        /// <summary>One engine tick: the tick callbacks, then the scene objects no actor moves.</summary>
        internal void Tick()
        {
            ProcessList.Instance.Tick(ProcessList.TickSeconds);
            foreach (TorqueObject obj in TorqueObjectDatabase.Instance.Objects.ToArray())
            {
                T2DSceneObject sceneObject = obj as T2DSceneObject;
                if (sceneObject == null || sceneObject._actorDriven)
                    continue;
                sceneObject.UpdatePosition(ProcessList.TickSeconds);
                if (sceneObject is T2DAnimatedSprite sprite)
                    sprite.UpdateAnimation(ProcessList.TickSeconds);
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
