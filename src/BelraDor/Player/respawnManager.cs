using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using BelraDor;

namespace BelraDor.Player
{
    /// <summary>
    /// The newest instance replaces the static Instance; the lists are filled from outside.
    /// </summary>
    class respawnManager
    {
        #region observation
        private static respawnManager _respawnManager;
        #endregion
        #region Locations
        public List<T2DSceneObject> _bombPositions = new List<T2DSceneObject>();
        public List<T2DSceneObject> _redPlayer = new List<T2DSceneObject>();
        public List<T2DSceneObject> _bluePlayer = new List<T2DSceneObject>();
        public List<T2DSceneObject> _neutralPlayer = new List<T2DSceneObject>();
        private Random _random;
        private T2DSceneObject _bombObject;
        private int next;
        #endregion

        public respawnManager()
        {
            _random = new Random();
            this._bombObject = new T2DSceneObject();
            _respawnManager = this;
        }

        #region properties
        public static respawnManager Instance
        {
            get { return _respawnManager; }
        }
        #endregion

        #region Bomb Respawn
        public Vector2 getNextBombSpawnPoint()
        {
            Vector2 pos = Vector2.Zero;
            // Random.Next(0) returns 0, so the pick is safe before the empty check; an empty list
            // gives Vector2.Zero.
            this.next = this._random.Next(_bombPositions.Count);
            if (this._bombPositions.Count == 0)
                return pos;
            pos = _bombPositions[next].Position;
            return pos;
        }
        #endregion
        #region Player Respawn
        public Vector2 getNextRedplayerRespawnPosition()
        {
            Vector2 pos = new Vector2(0,0);
            // Unlike bomb spawns, no empty check: an empty list throws on the index.
            next = _random.Next(_redPlayer.Count);
            pos = _redPlayer[next].Position; 
            return pos;
        }
        public Vector2 getNextblueplayerRespawnPosition()
        {
            Vector2 pos = new Vector2(0,0);
            next = _random.Next(_bluePlayer.Count);
            pos = _bluePlayer[next].Position; 
            return pos;
        }
        public Vector2 getNextNeutralplayerRespawnPosition()
        {
            Vector2 pos = new Vector2(0,0);
            next = _random.Next(_neutralPlayer.Count);
            pos = _neutralPlayer[next].Position; 
            return pos;
        }
        #endregion
    }
}
