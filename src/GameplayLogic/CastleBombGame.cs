/*
 * Runs the castle-bomb match as a per-tick object. The constructor registers it with the process
 * list, publishes it as Instance and resets the GUI. It counts ticks, and on every 24th tick it
 * totals the health of the blue and red castle towers. A side whose towers total exactly zero
 * loses: the winner's image is shown, both tower sets are cleared and EndGame runs. The weapon
 * spawners pair up through cleaverFirst: the first randomly picks the cleaver or shield pickup and
 * records which, and the second spawns the other.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;

using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using PickupObjects;

using StructureObjects;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using BelraDor;



namespace GameplayLogic
{
    class CastleBombGame : BaseGame, ITickObject
    {    
        #region Private Members

        private static CastleBombGame _castleGame = null;

        /// <summary>
        /// Counts ticks since the last health check; ProcessTick compares it against
        /// m_ProcessDelay.
        /// </summary>
        protected int m_CurProcessDelay = 0;
        protected int m_ProcessDelay = 24;

        protected float redHealth;
        protected float blueHealth;

        /// <summary>
        /// Records which pickup spawnFirstWeapon chose, so that spawnSecondWeapon spawns the
        /// opposite one.
        /// </summary>
        private bool cleaverFirst = false;

        #endregion Private Members


        #region Accessors

        public static CastleBombGame Instance
        {
            get { return _castleGame; }
        }

        private List<CastleObject> _castles = new List<CastleObject>();
        public List<CastleObject> Castles
        {
            get { return _castles; }
        }

        #endregion Accessors

        public CastleBombGame()
        {
            // Registering here means ProcessTick starts running as soon as the game object is
            // built.
            ProcessList.Instance.AddTickCallback(this, this);
            _castleGame = this;
            _gameOver = false;
            cleaverFirst = false;
            BelraDor.GUI.MBGUI.Instance.ResetGUI();
        }

        #region Implementation of ITickObject

        public virtual void ProcessTick(Move move, float elapsed)
        {
            if (!_gameOver)
            {
                m_CurProcessDelay++;
                // With a delay of 24, ticks 1 to 23 return early, and the 24th resets the counter
                // and runs the check, so health is evaluated once every 24 ticks.
                if (m_CurProcessDelay < m_ProcessDelay)
                    return;
                m_CurProcessDelay = 0;
                // Totals are rebuilt from zero on each check rather than accumulated across
                // checks.
                redHealth = 0;
                blueHealth = 0;
                foreach (KeyValuePair<int, CastleTower> tower in CastleTowerMgr.BlueCastle)
                {
                    
                    blueHealth += tower.Value.Health;
                }

                foreach (KeyValuePair<int, CastleTower> tower in CastleTowerMgr.RedCastle)
                {
                    
                    redHealth += tower.Value.Health;
                }

                // Blue is tested first, so if both sides total zero on the same check, red is
                // declared the winner.
                if (blueHealth == 0)
                {
                    BelraDor.GUI.MBGUI.Instance.toggleRedWinImage(true);
                    // Both tower sets are cleared whichever side wins.
                    CastleTowerMgr.BlueCastle.Clear();
                    CastleTowerMgr.RedCastle.Clear();
                    this.EndGame();
                }
                else if (redHealth == 0)
                {
                    BelraDor.GUI.MBGUI.Instance.toggleBlueWinImage(true);
                    CastleTowerMgr.BlueCastle.Clear();
                    CastleTowerMgr.RedCastle.Clear();
                    this.EndGame();
                }
            }
        }

        private void spawnSecondWeapon()
        {
            string pickupName = "";
            if(cleaverFirst)
                pickupName = "shieldTest1";
            else
                pickupName = "cleaverTest1";

            T2DSceneObject pickupTemplate = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject(pickupName);
            T2DSceneObject pickupCopy = pickupTemplate.Clone() as T2DSceneObject;
            if (pickupCopy != null)
            {
                // The pickup appears at a random x between -350 and 350 and a fixed y of -150, set
                // after it is registered.
                float x = TorqueUtil.GetFastRandomFloat(-350, 350);
                
                TorqueObjectDatabase.Instance.Register(pickupCopy);
                pickupCopy.Position = new Vector2(x, -150.0f);
            }
        }
        private void spawnFirstWeapon()
        {
            string pickupName = "";

            // A result of 2 selects the cleaver; any other result selects the shield and leaves
            // cleaverFirst false.
            int wpnSwitch = TorqueUtil.GetFastRandomInt(1, 3);
            if(wpnSwitch == 2)
            {
                pickupName = "cleaverTest1";
                cleaverFirst = true;
            }
            else
            {
                pickupName = "shieldTest1";
                cleaverFirst = false;
            }

            T2DSceneObject pickupTemplate = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject(pickupName);
            T2DSceneObject pickupCopy = pickupTemplate.Clone() as T2DSceneObject;
            WeaponPickup wpPickup = pickupCopy.Components.FindComponent<WeaponPickup>();
            if (pickupCopy != null)
            {
                float x = TorqueUtil.GetFastRandomFloat(-350, 350);
                TorqueObjectDatabase.Instance.Register(pickupCopy);
                pickupCopy.Position = new Vector2(x, -150.0f);
            }
        }

        public virtual void InterpolateTick(float k)
        {
        }

        #endregion Implementation of ITickObject

        protected override void EndGame()
        {
            // Notify everyone that the game's over.
            base.EndGame();
        }
    }
}
