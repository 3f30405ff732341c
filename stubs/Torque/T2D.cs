// Stand-in for Torque X 2D (GarageGames.Torque.T2D): scene objects, sprites, animation, cameras
// and collision data, written from the game's calls. Nothing is drawn, simulated or detected:
// positions move by velocity each tick, mounted objects follow their mount, animations count frames.
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;

namespace GarageGames.Torque.SceneGraph { }
namespace GarageGames.Torque.MathUtil { }

namespace GarageGames.Torque.T2D
{
    public struct T2DCollisionInfo
    {
        public Vector2 Normal;
        public Vector2 Position;
    }

    public class T2DCollisionMaterial { }

    public delegate void T2DResolveCollisionDelegate(T2DSceneObject ourObject, T2DSceneObject theirObject, ref T2DCollisionInfo info, T2DCollisionMaterial physicsMaterial, bool handleBoth);
    public delegate void T2DOnCollisionDelegate(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial);
    public delegate void T2DTriggerComponentOnEnterDelegate(T2DSceneObject ourObject, T2DSceneObject theirObject);
    public delegate void T2DTriggerComponentOnLeaveDelegate(T2DSceneObject ourObject, T2DSceneObject theirObject);

    public class T2DCollisionImage
    {
        public virtual void CopyTo(T2DCollisionImage obj) { }
    }

    public class T2DPolyImage : T2DCollisionImage
    {
        public Vector2[] CollisionPoly;
    }

    public class T2DPhysicsComponent
    {
        public Vector2 Velocity;
        public float VelocityX { get { return Velocity.X; } set { Velocity.X = value; } }
        public float VelocityY { get { return Velocity.Y; } set { Velocity.Y = value; } }
        public bool Immovable;
        public bool ProcessCollisionsAtRest;
    }

    public class T2DCollisionComponent
    {
        private readonly List<T2DCollisionImage> _images = new List<T2DCollisionImage>();
        public TorqueObjectType CollidesWith;
        public T2DOnCollisionDelegate OnCollision;
        public T2DSceneObject SceneObject { get; internal set; }
        public GarageGames.Torque.Util.ReadOnlyArray<T2DCollisionImage> Images { get { return new GarageGames.Torque.Util.ReadOnlyArray<T2DCollisionImage>(_images); } }
        public void InstallImage(T2DCollisionImage image) { _images.Add(image); }
        public void RemoveImage(T2DCollisionImage image) { _images.Remove(image); }
    }

    public class T2DSceneObject : TorqueObject
    {
        private readonly T2DPhysicsComponent _physics = new T2DPhysicsComponent();
        private readonly T2DCollisionComponent _collision = new T2DCollisionComponent();
        private readonly List<T2DSceneObject> _mounted = new List<T2DSceneObject>();
        private T2DSceneObject _mount;
        private Vector2 _mountOffset;
        private string _linkPoint;
        private bool _ownedByMount;
        internal bool _actorDriven;

        public T2DSceneObject() { _collision.SceneObject = this; }

        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }
        public float Rotation { get; set; }
        public bool FlipX { get; set; }
        public bool Visible { get; set; } = true;
        public float VisibilityLevel { get; set; } = 1.0f;
        public int Layer { get; set; }
        public bool CollisionsEnabled { get; set; } = true;
        public bool InheritMountFlip { get; set; }
        public T2DPhysicsComponent Physics { get { return _physics; } }
        public T2DCollisionComponent Collision { get { return _collision; } }
        public bool IsMounted { get { return _mount != null; } }
        public T2DSceneObject MountedTo { get { return _mount; } }

        public void WarpToPosition(Vector2 position, float rotation)
        {
            Position = position;
            Rotation = rotation;
        }

        public bool Mount(T2DSceneObject mountee, string linkPoint, bool ownedByMount)
        {
            return Mount(mountee, linkPoint, Vector2.Zero, 0.0f, ownedByMount);
        }

        public bool Mount(T2DSceneObject mountee, string linkPoint, Vector2 offset, float rotation, bool ownedByMount)
        {
            if (mountee == null || mountee == this)
                return false;
            Dismount();
            _mount = mountee;
            _mountOffset = offset;
            _linkPoint = linkPoint;
            _ownedByMount = ownedByMount;
            mountee._mounted.Add(this);
            UpdateMount();
            return true;
        }

        public void Dismount()
        {
            if (_mount == null)
                return;
            _mount._mounted.Remove(this);
            _mount = null;
        }

        /// <summary>Adds the objects mounted here whose link point matches ("*" for all).</summary>
        public void GetMountedObjects(string linkPoint, List<T2DSceneObject> list)
        {
            foreach (T2DSceneObject obj in _mounted)
                if (linkPoint == "*" || obj._linkPoint == linkPoint)
                    list.Add(obj);
        }

        /// <summary>
        /// The engine's part: this object touched another across a contact whose normal points
        /// from the other object toward this one. Runs the collision callbacks, then the resolve
        /// each of them chose.
        /// </summary>
        internal void Collide(T2DSceneObject theirObject, Vector2 normal)
        {
            if (_collision.OnCollision == null || !CollisionsEnabled)
                return;
            T2DCollisionInfo info = new T2DCollisionInfo();
            info.Normal = normal;
            info.Position = theirObject.Position;
            foreach (T2DOnCollisionDelegate onCollision in _collision.OnCollision.GetInvocationList())
            {
                T2DResolveCollisionDelegate resolve = null;
                T2DCollisionMaterial material = null;
                onCollision(this, theirObject, info, ref resolve, ref material);
                if (resolve != null)
                    resolve(this, theirObject, ref info, material, false);
            }
        }

        /// <summary>Follows the mount; the offset is scaled by the mount's half size.</summary>
        internal void UpdateMount()
        {
            if (_mount == null)
                return;
            Position = _mount.Position + _mountOffset * _mount.Size * 0.5f;
            if (InheritMountFlip)
                FlipX = _mount.FlipX;
        }

        /// <summary>Moves by velocity; mounted objects follow.</summary>
        internal void UpdatePosition(float elapsed)
        {
            if (_mount == null)
                Position += _physics.Velocity * elapsed;
            foreach (T2DSceneObject obj in _mounted.ToArray())
                obj.UpdateMount();
        }

        public override void CopyTo(TorqueObject obj)
        {
            base.CopyTo(obj);
            T2DSceneObject o = (T2DSceneObject)obj;
            o.Name = null;
            o.Position = Position;
            o.Size = Size;
            o.Rotation = Rotation;
            o.FlipX = FlipX;
            o.Visible = Visible;
            o.VisibilityLevel = VisibilityLevel;
            o.Layer = Layer;
            o.CollisionsEnabled = CollisionsEnabled;
            o.InheritMountFlip = InheritMountFlip;
            o.Physics.Velocity = Physics.Velocity;
            o.Physics.Immovable = Physics.Immovable;
            o.Physics.ProcessCollisionsAtRest = Physics.ProcessCollisionsAtRest;
            o.Collision.CollidesWith = Collision.CollidesWith;
            for (int i = 0; i < Collision.Images.Count; i++)
                o.Collision.InstallImage(Collision.Images[i]);
        }

        /// <summary>Objects mounted here with ownedByMount go with it.</summary>
        internal override void _OnUnregister()
        {
            foreach (T2DSceneObject obj in _mounted.ToArray())
                if (obj._ownedByMount)
                    TorqueObjectDatabase.Instance.Unregister(obj);
            Dismount();
            base._OnUnregister();
        }
    }

    public class T2DAnimationData : TorqueObject
    {
        public object Material;
        public string AnimationFrames;
        public float AnimationDuration;
        public bool AnimationCycle;

        /// <summary>Number of frames, from the space separated frame list.</summary>
        public int FrameCount
        {
            get
            {
                if (string.IsNullOrEmpty(AnimationFrames))
                    return 1;
                return AnimationFrames.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
            }
        }
    }

    public class T2DAnimatedSprite : T2DSceneObject
    {
        private T2DAnimationData _animationData;
        private bool _playing;
        private float _frameTime;

        public bool PlayOnLoad;
        public int CurrentFrame;

        public T2DAnimationData AnimationData
        {
            get { return _animationData; }
            set { _animationData = value; }
        }

        public bool IsAnimationPlaying { get { return _playing; } }

        public int FinalFrame { get { return _animationData == null ? 0 : _animationData.FrameCount - 1; } }

        /// <summary>A null animation stops the current one and keeps it on the sprite.</summary>
        public void PlayAnimation(T2DAnimationData data)
        {
            _playing = data != null;
            if (data == null)
                return;
            _animationData = data;
            CurrentFrame = 0;
            _frameTime = 0.0f;
        }

        public void SetAnimationFrame(uint frame)
        {
            CurrentFrame = (int)frame;
        }

        public void AdvanceFrame()
        {
            CurrentFrame++;
            if (CurrentFrame > FinalFrame)
                CurrentFrame = 0;
        }

        /// <summary>Counts frames over the animation's duration; a non-cycling animation stops after its last.</summary>
        internal void UpdateAnimation(float elapsed)
        {
            if (!_playing)
                return;
            int frames = _animationData.FrameCount;
            float frameSeconds = _animationData.AnimationDuration > 0.0f ? _animationData.AnimationDuration / frames : ProcessList.TickSeconds;
            _frameTime += elapsed;
            while (_frameTime >= frameSeconds && _playing)
            {
                _frameTime -= frameSeconds;
                if (CurrentFrame < frames - 1)
                    CurrentFrame++;
                else if (_animationData.AnimationCycle)
                    CurrentFrame = 0;
                else
                    _playing = false;
            }
        }

        public override void CopyTo(TorqueObject obj)
        {
            base.CopyTo(obj);
            T2DAnimatedSprite o = (T2DAnimatedSprite)obj;
            o._animationData = _animationData;
            o.PlayOnLoad = PlayOnLoad;
            o.CurrentFrame = CurrentFrame;
        }
    }

    public class T2DSceneCamera : T2DSceneObject
    {
        public float FarDistance;
        public Vector2 Extent;
        public Vector2 SceneMin { get { return Position - Extent * 0.5f; } }
        public Vector2 SceneMax { get { return Position + Extent * 0.5f; } }
        public Vector2 AnimatePositionTarget { get; private set; }
        public float ShakeMagnitude { get; private set; }

        /// <summary>Moves the camera to the target; the stand-in does not ease over the duration.</summary>
        public void AnimatePosition(Vector2 target, float duration, GarageGames.Torque.Util.InterpolationMode mode)
        {
            AnimatePositionTarget = target;
            Position = target;
        }

        /// <summary>
        /// The time argument is ignored and the magnitude is only stored, so the camera never moves
        /// or stops shaking here, unlike Torque X, where the camera shakes for the given time.
        /// </summary>
        public void StartShake(float magnitude, float time)
        {
            ShakeMagnitude = magnitude;
        }
    }

    public class T2DParticleEffectData
    {
        public enum EffectLifeMode { KILL, OnceAndStop, Looped, RespawningFixedPositions }

        public EffectLifeMode LifeMode;
    }

    public class T2DParticleEffect : T2DSceneObject
    {
        public T2DParticleEffectData CurrentEffectData = new T2DParticleEffectData();

        public bool IsPlaying { get; private set; }
        /// <summary>
        /// Only IsPlaying is set and killEffect is ignored, so no particles are emitted, unlike
        /// Torque X, where this starts the particle effect.
        /// </summary>
        public void PlayEffect(bool killEffect) { IsPlaying = true; }
    }
}
