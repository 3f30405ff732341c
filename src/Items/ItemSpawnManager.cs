/*
 * Spawns bombs at named spawn points, either on demand through ForceSpawn or from a timer handler
 * that checks the spawn point called Stork. The last manager constructed becomes the static
 * Instance. The handler picks an item type at random and spawns it only while that type's running
 * count is under its limit, where -1 means no cap. While the Stork still carries a mounted item,
 * the handler changes the timer interval instead. ForceSpawn skips both the limits and the
 * counters.
 */
using System;
using System.Collections.Generic;


using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.PlatformerFramework;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.Runtime.Serialization.Formatters.Binary;

using Packages;

using System.Resources;

using Log = GarageGames.Torque.Core.Log;


namespace Items
{
    class ItemSpawnManager
    {
        public List<T2DSceneObject> _spawnPositions = new List<T2DSceneObject>(); // List of all the spawn points in the level
        static ItemSpawnManager _itemSpawnManager;
        Int32 _projectileBombSpawned;
        Int32 _projectileBombLimit; // How many projectile bombs can spawn, for the entire game
        Int32 _tossBombSpawned;
        Int32 _tossBombLimit; // How many toss bombs can spawn, for the entire game
        Int32 _numSpawnItems;

        Random _random;

        public ItemSpawnManager()
        {
            _itemSpawnManager = this;

            _random = new Random();
            _numSpawnItems = 1;  //How many different things we can spawn
            // With both limits at 0, the timer handler spawns nothing until a limit is raised or
            // set to -1. The check is 0 spawned >= 0 limit, and 0 is not -1, so it breaks out.
            _projectileBombLimit = 0;
            _tossBombLimit = 0;
        }

        public static ItemSpawnManager Instance
        {
            //access the instance variable of itemSpawnManager
            get { return _itemSpawnManager; }
        }

        private void _setupTimer()
        {

        }
        #region getters_setters
        public T2DSceneObject getRandomSpawnPoint()
        {
            // The list must not be empty: with Count 0, Next(0) returns 0 and indexing the empty
            // list throws ArgumentOutOfRangeException.
            int index = _random.Next(_spawnPositions.Count);
            return _spawnPositions[index];
        }

        public T2DSceneObject getSpawnPoint(string LocName ) {
            // The as cast yields null when the object found is not a T2DSceneObject.
            return TorqueObjectDatabase.Instance.FindObject(LocName) as T2DSceneObject;
        }

        public void ForceSpawn(string ItemType, string LocName, bool startDropTimer)
        {
            T2DSceneObject SpawnPoint = getSpawnPoint(LocName);
            // LocName has to name a scene object that carries an ItemSpawnPoint component, because
            // both lookups are used without a null check.
            ItemSpawnPoint itemSpawnPoint = SpawnPoint.Components.FindComponent<ItemSpawnPoint>();
            switch (ItemType)
            {
                case "ProjectileBomb":
                    // Any item already on the point is dropped before the new bomb spawns. An
                    // ItemType other than these two cases does nothing.
                    itemSpawnPoint.DropItems();
                    itemSpawnPoint.SpawnProjectileBomb(SpawnPoint, startDropTimer);
                    break;
                case "TossBomb":
                    itemSpawnPoint.DropItems();
                    itemSpawnPoint.SpawnTossBomb(SpawnPoint, startDropTimer);
                    break;
            }
        }

        public Int32 ProjectileBombLimit
        {
            set
            {
                _projectileBombLimit = value; 
            }
            get
            {
                return _projectileBombLimit;
            }
        }

        public Int32 TossBombLimit
        {
            set
            {
                _tossBombLimit = value;
            }
            get
            {
                return _tossBombLimit;
            }
        }

        public Int32 TossBombsSpawned
        {
            set
            {
                _tossBombSpawned = value;
            }
            get
            {
                return _tossBombSpawned;
            }
        }

        #endregion

        private void _spawnTimer_Elapsed()
        {

            T2DSceneObject SpawnPoint = getSpawnPoint("Stork");
            if (SpawnPoint != null) {
                ItemSpawnPoint itemSpawnPoint = SpawnPoint.Components.FindComponent<ItemSpawnPoint>();

                if (!itemSpawnPoint.HasMount)
                {
                    // Random.Next has an exclusive upper bound, and equal bounds return the lower
                    // one. With _numSpawnItems at 1 the value is therefore always 1, a projectile
                    // bomb; at 3 it would be 1 or 2.
                    Int32 ItemType = _random.Next(1, _numSpawnItems);
                    switch (ItemType)
                    {
                        case 1:
                            // With limit 3 and 3 already spawned, the spawn is skipped; a limit of
                            // -1 always passes.
                            if (_projectileBombSpawned >= _projectileBombLimit && _projectileBombLimit != -1)
                                break;
                            itemSpawnPoint.SpawnProjectileBomb(SpawnPoint, true);
                            _projectileBombSpawned++;
                            break;
                        case 2:
                            if (_tossBombSpawned >= _tossBombLimit && _tossBombLimit != -1)
                                break;
                            itemSpawnPoint.SpawnTossBomb(SpawnPoint, true);
                            _tossBombSpawned++;
                            break;
                    }
                }
                else
                {
                    //The Stork has a Mount - Delay Bomb Spawn
                    _spawnTimer.TimeInterval = 1000;
                }
            }
        }

        Packages.MBTimer _spawnTimer;
        public void StartSpawns()
        {
        }

        public void StopSpawns()
        {
        }
     }
}
