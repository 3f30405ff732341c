/*
 * Holds one hidden item mounted on a carrier object and releases it on a timer. StoreItem mounts
 * and hides the item and moves the carrier down through SpawnPointMovement or RefereeMovement when
 * present. It can also start a one-shot drop timer with a random interval. When that timer
 * elapses, DropItems dismounts and shows the item and starts a 2000 leave timer, whose handler
 * moves the carrier back up. Timers and the random source exist only after _OnRegister.
 */
namespace Items
{
    using GarageGames.Torque.Core;
    using GarageGames.Torque.Sim;
    using GarageGames.Torque.T2D;
    using GarageGames.Torque.Util;
    using Microsoft.Xna.Framework;
    using BelraDor;
    using PickupObjects;
    using System;
    using Packages;
    using Game = BelraDor.Game;

    [TorqueXmlSchemaType]
    public class ItemSpawnPoint : TorqueComponent
    {
        private T2DSceneObject _spawnPoint;
        private T2DSceneObject _mountedObj;
        private bool _hasMount;
        private MBTimer _dropTimer;
        private MBTimer _leaveTimer;

        private int _interval;
        private int _intervalMin;
        private int _intervalMax;

        Random _random;

        private SpawnPointMovement _spm;
        private RefereeMovement _refm;

        public ItemSpawnPoint()
        {
            // Replaced by the owner object in _OnRegister.
            _spawnPoint = new T2DSceneObject();
        }

        public T2DSceneObject SceneObject
        {
            get { return this.Owner as T2DSceneObject; }
        }

        public bool HasMount
        {
            get { return _hasMount; }
        }

        public void SpawnProjectileBomb(T2DSceneObject spawnPoint, bool startDropTimer)
        {
            // Clones the registered ProjectileBomb template and registers the clone. The clone
            // gets respawn turned off and the spawn point's position, and it is mounted to this
            // component's owner before being stored.
            T2DSceneObject projectile = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("ProjectileBomb");
            T2DSceneObject clone = projectile.Clone() as T2DSceneObject;
            TorqueObjectDatabase.Instance.Register(clone);

            ExplodingProjectile explodeComp = clone.Components.FindComponent<ExplodingProjectile>();
            explodeComp.AllowRespawn = false;

            clone.Position = spawnPoint.Position;
            clone.Mount(SceneObject, "", new Vector2(0.0f, 1.0f), 0, true);

            StoreItem(clone, startDropTimer);
        }

        public void SpawnTossBomb(T2DSceneObject spawnPoint, bool startDropTimer)
        {
            // Same steps as SpawnProjectileBomb, using the TossBomb template and its
            // ExplodeTossObject component, and renaming the clone.
            T2DSceneObject template = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("TossBomb");
            T2DSceneObject clone = template.Clone() as T2DSceneObject;
            TorqueObjectDatabase.Instance.Register(clone);

            ExplodeTossObject tossComp = clone.Components.FindComponent<ExplodeTossObject>();
            tossComp.AllowRespawn = false;

            clone.Name = "TossBombCP";
            clone.Position = spawnPoint.Position;
            clone.Mount(SceneObject, "", new Vector2(0.0f, 1.0f), 0, true);
            StoreItem(clone, startDropTimer);

        }

        public void StoreItem(T2DSceneObject mountObject, bool startDropTimer)
        {
            if (_spm != null)
            {
                _spm.SoarDown();
            }

            if (_refm != null)
            {
                _refm.MoveDown();
            }

            _mountedObj = mountObject;
            _mountedObj.Visible = false;
            _hasMount = true;

            if (startDropTimer)
            {
                _dropTimer.ResetTimer();
                _leaveTimer.ResetTimer();
                // Random.Next excludes the upper bound, so with the defaults the interval falls
                // between 4000 and 7999.
                _interval = _random.Next(_intervalMin, _intervalMax);
                _dropTimer.TimeInterval = _interval;
                _dropTimer.StartTimer();
            }
        }

        public void DropItems()
        {
            // With no stored item this does nothing, so a timer firing after a manual drop has no
            // effect.
            if (_hasMount)
            {
                _leaveTimer.StartTimer();

                if (_spm != null)
                {
                    _spm.Dropped();
                }

                if (_refm != null)
                {
                    _refm.Dropped();
                }

                _mountedObj.Dismount();
                _mountedObj.Visible = true;
                _hasMount = false;
                _mountedObj = null;
                _dropTimer.StopTimer();
            }
        }

        /// <summary>
        /// Same timer restart as StoreItem, without storing an item; the overload below skips the
        /// random draw and uses the given interval.
        /// </summary>
        public void StartDropTimer()
        {
            _dropTimer.ResetTimer();
            _leaveTimer.ResetTimer();
            _interval = _random.Next(_intervalMin, _intervalMax);
            _dropTimer.TimeInterval = _interval;
            _dropTimer.StartTimer();
        }

        public void StartDropTimer(int interval)
        {
            _dropTimer.ResetTimer();
            _leaveTimer.ResetTimer();
            _dropTimer.TimeInterval = interval;
            _dropTimer.StartTimer();
        }

        private void _setupTimer()
        {
            _dropTimer = new MBTimer();
            _dropTimer.TimeInterval = _interval;
            // Both timers are one-shot and must be restarted through StoreItem, StartDropTimer or
            // DropItems.
            _dropTimer.RepeatTimer = false;
            _dropTimer.ElapsedHandler = new MBTimer.TimerElapsedFunction(_itemDropTimer_Elapsed);

            _leaveTimer = new MBTimer();
            // After a drop, the carrier waits this interval before moving up.
            _leaveTimer.TimeInterval = 2000;
            _leaveTimer.RepeatTimer = false;
            _leaveTimer.ElapsedHandler = new MBTimer.TimerElapsedFunction(_leaveTimer_Elapsed);
        }

        private void _itemDropTimer_Elapsed()
        {
            DropItems();
        }

        private void _leaveTimer_Elapsed()
        {
            if (_spm != null)
            {
                _spm.SoarUp();
            }

            if (_refm != null)
            {
                _refm.MoveUp();
            }

            _leaveTimer.StopTimer();
        }

        protected override bool _OnRegister(TorqueObject owner)
        {

            // Registration fails unless the owner is a T2DSceneObject, and in that case the timers
            // are never created.
            if (!(base._OnRegister(owner)))
                return false;

            if (!(owner is T2DSceneObject))
                return false;

            _spawnPoint = owner as T2DSceneObject;
            _spm = this.Owner.Components.FindComponent<SpawnPointMovement>();
            _refm = this.Owner.Components.FindComponent<RefereeMovement>();
            _hasMount = false;
            _mountedObj = null;
            _random = new Random();

            // Drop delays are drawn from 4000 up to 8000; _interval starts at the maximum.
            _intervalMin = 4000;
            _intervalMax = 8000;
            _interval = 8000;
            _setupTimer();

            if (owner.Name == "Stork" && Game.Instance.GetActiveGameMode == "Castle Bomb")
            {
                // make it random
                int startX = _random.Next(0, 781);
                // Maps 0..780 onto -390..390: values 0 to 390 stay as they are, while 391 to 780
                // become -1 to -390. For example, 500 becomes -110.
                if(startX > 390)
                {
                    startX -= 390;
                    startX *= -1;
                }
                


                Vector2 pos = SceneObject.Position;

                pos.X = startX;
                SceneObject.Position = pos;
            }

            if (owner.Name == "Referee" || owner.Name == "RefereeRed")
            {
                if(Game.Instance.GetActiveGameMode == "Castle Bomb")
                {
                    SpawnTossBomb(owner as T2DSceneObject, false);
                    // Keeps ItemSpawnManager's toss bomb count in step with this bomb, which is
                    // stored without a drop timer.
                    ItemSpawnManager.Instance.TossBombsSpawned += 1;
                }
            }

            return true;
        }

        protected override void _OnUnregister()
        {
            // Unregistering this component marks its owner object for deletion before the base
            // unregister runs.
            this.Owner.MarkForDelete = true;
            base._OnUnregister();
        }
    }
}
