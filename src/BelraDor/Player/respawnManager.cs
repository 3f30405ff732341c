/*
 * Keeps lists of spawn points for bombs and for red, blue and neutral players, and returns the
 * position of a point picked at random from the matching list. Other code fills the public lists.
 * Each new instance becomes Instance, and LoadLevel builds a new one for every match.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using BelraDor;

namespace BelraDor.Player
{
    class respawnManager
    {
        #region Singleton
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
            // Random.Next(n) returns 0 to n-1, so three points give index 0, 1 or 2. With no
            // points it returns 0, and Vector2.Zero is returned before the list is indexed.
            this.next = this._random.Next(_bombPositions.Count);
            if (this._bombPositions.Count == 0)
                return Vector2.Zero;
            return _bombPositions[next].Position;
        }
        #endregion
        #region Player Respawn
        /// <summary>
        /// The list must hold at least one point: Next(0) returns 0, and indexing an empty list
        /// throws. The blue and neutral methods below keep the same rule.
        /// </summary>
        public Vector2 getNextRedplayerRespawnPosition()
        {
            next = _random.Next(_redPlayer.Count);
            return _redPlayer[next].Position;
        }
        public Vector2 getNextblueplayerRespawnPosition()
        {
            next = _random.Next(_bluePlayer.Count);
            return _bluePlayer[next].Position;
        }
        public Vector2 getNextNeutralplayerRespawnPosition()
        {
            next = _random.Next(_neutralPlayer.Count);
            return _neutralPlayer[next].Position;
        }
        #endregion
    }
}
