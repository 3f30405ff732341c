/*
 * Keeps the red and blue castles as static dictionaries of towers keyed by tower position, from
 * far left (0) to far right (4). IsBombOnTarget and GetOptimalTargetPositionX take the attacker's
 * team and look at the opposing castle: one tests a bomb's X against the middle tower, the other
 * picks the healthiest tower. AssessDamage takes the damaged castle's own team. It applies a hit
 * to one tower and its neighbours, and passes damage along the row when a tower reaches or already
 * has zero health.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerFramework;
using Packages;


namespace StructureObjects
{
    class CastleTowerMgr
    {
        /// <summary>
        /// Keys are TowerID values cast to int. The methods below index them directly, so a castle
        /// needs all five keys from 0 to 4.
        /// </summary>
        static public Dictionary<int, CastleTower> RedCastle = new Dictionary<int, CastleTower>();
        static public Dictionary<int, CastleTower> BlueCastle = new Dictionary<int, CastleTower>();

        #region Methods

        public static bool IsBombOnTarget(float i_BombPositionX, string i_PlayerTeam)
        {
            // The variable starts as an empty dictionary, so it holds a value on every path,
            // including the branch for an unknown team.
            Dictionary<int, CastleTower> castleTargets = new Dictionary<int, CastleTower>();

            if (i_PlayerTeam == "Red")
            {
                castleTargets = BlueCastle;
            }
            else if (i_PlayerTeam == "Blue")
            {
                castleTargets = RedCastle;
            }
            else
            {
                Assert.Fatal(false, "Castle Tower not set to Red or Blue team");
            }

            // An empty castle is never on target. A non-empty one must contain the middle tower
            // key, or the lookup below throws.
            if (castleTargets.Count == 0)
            {
                return false;
            }

            // Only horizontal distance counts. With the middle tower at X 400, a bomb at 430 is 30
            // away and on target, while one at 460 is 60 away and misses.
            float distanceFromMiddleX = Math.Abs(castleTargets[(int)TowerID.e_Middle].Actor.Position.X - i_BombPositionX);

            if (distanceFromMiddleX < 50)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        public static float GetOptimalTargetPositionX(float i_PlayerPositionX, string i_PlayerTeam)
        {
            // The attacker's team selects the opposite castle, as in IsBombOnTarget.
            Dictionary<int, CastleTower> castleTargets = new Dictionary<int, CastleTower>();

            if (i_PlayerTeam == "Red")
            {
                castleTargets = BlueCastle;
            }
            else if (i_PlayerTeam == "Blue")
            {
                castleTargets = RedCastle;
            }
            else
            {
                Assert.Fatal(false, "Castle Tower not set to Red or Blue team");
            }

            // The loop walks keys 0 to Count-1, so the towers must be keyed from 0 with no gaps.
            float bestHealthResult = 0f;
            int bestResultIndex = -1;


            for (int index = 0; index < castleTargets.Count; index++)
            {
                // A tower must have strictly more health than the best so far. Ties keep the lower
                // index, and towers at 0 are never chosen. For healths 0, 3, 3, 1, 0, index 1
                // wins.
                if (castleTargets[index].Health > bestHealthResult)
                {
                    bestResultIndex = index;
                    bestHealthResult = castleTargets[index].Health;
                }
            }

            if (bestResultIndex > -1)
            {
                return castleTargets[bestResultIndex].Actor.Position.X;
            }

            // When no tower has health above 0, or the castle is empty, the player's own X is
            // returned, so the player keeps its current target.
            return i_PlayerPositionX;
        }


        public static void AssessDamage(int i_CastleID, string i_CastleTeam, bool i_HitTower)
        {
            // Unlike the two methods above, the team given here owns the damaged castle.
            Dictionary<int, CastleTower> castleTowers = new Dictionary<int, CastleTower>();

            if (i_CastleTeam == "Red")
            {
                castleTowers = RedCastle;
            }
            else if (i_CastleTeam == "Blue")
            {
                castleTowers = BlueCastle;
            }
            else
            {
                Assert.Fatal(false, "Castle Tower not set to Red or Blue team");
            }

            // Health is read once before any damage, so each branch below depends on the value
            // before this call. Health is a float, so a value between 0 and 1 or below 0 matches
            // none of the branches and nothing happens.
            float towerHealth = castleTowers[i_CastleID].Health;

            // The row is handled the same way at every position. Above 1 health, a direct hit does
            // 2 to the tower and 1 to each neighbour and resets its players. At exactly 1, the
            // tower takes 1 and the damage moves to a neighbour through a recursive call with
            // i_HitTower false. At 0, 1 damage goes straight to a neighbour. The neighbour's key
            // must exist, or the lookup throws.
            switch (i_CastleID)
            {
                case (int)TowerID.e_FarLeft:
                    {
                        // Without a direct hit, a tower above 1 health takes no damage. A
                        // recursive call that reaches a healthy tower stops here.
                        if (towerHealth > 1)
                        {
                            if (i_HitTower)
                            {
                                castleTowers[i_CastleID].TakeDamage(2);
                                castleTowers[(int)TowerID.e_MidLeft].TakeDamage(1);
                                castleTowers[i_CastleID].ResetPlayers();
                            }
                        }
                        else if (towerHealth == 1)
                        {
                            // The far-left tower has only one neighbour, so the passed damage goes
                            // to the mid-left tower whatever that tower's health is.
                            castleTowers[i_CastleID].TakeDamage(1);
                            AssessDamage((int)TowerID.e_MidLeft, i_CastleTeam, false);
                            if (i_HitTower)
                            {
                                castleTowers[i_CastleID].ResetPlayers();
                            }
                        }
                        else if (towerHealth == 0)
                        {
                            // A dead end tower passes 1 damage inward without checking the
                            // neighbour's health.
                            castleTowers[(int)TowerID.e_MidLeft].TakeDamage(1);
                        }
                        break;
                    }
                case (int)TowerID.e_MidLeft:
                    {
                        if (towerHealth > 1)
                        {
                            if (i_HitTower)
                            {
                                castleTowers[(int)TowerID.e_FarLeft].TakeDamage(1);
                                castleTowers[i_CastleID].TakeDamage(2);
                                castleTowers[(int)TowerID.e_Middle].TakeDamage(1);
                                castleTowers[i_CastleID].ResetPlayers();
                            }
                        }
                        else if (towerHealth == 1)
                        {
                            // An inner tower passes its damage outward first, and to the middle
                            // only when the far-left tower is already dead. If both neighbours are
                            // at 0, nothing is passed on.
                            castleTowers[i_CastleID].TakeDamage(1);
                            if (castleTowers[(int)TowerID.e_FarLeft].Health > 0)
                            {
                                AssessDamage((int)TowerID.e_FarLeft, i_CastleTeam, false);
                            }
                            else if (castleTowers[(int)TowerID.e_Middle].Health > 0)
                            {
                                AssessDamage((int)TowerID.e_Middle, i_CastleTeam, false);
                            }
                            if (i_HitTower)
                            {
                                castleTowers[i_CastleID].ResetPlayers();
                            }
                        }
                        else if (towerHealth == 0)
                        {
                            // Here the damage goes straight to a living neighbour with TakeDamage,
                            // not through a recursive call, so it does not spread any further.
                            if (castleTowers[(int)TowerID.e_FarLeft].Health > 0)
                            {
                                castleTowers[(int)TowerID.e_FarLeft].TakeDamage(1);
                            }
                            else if (castleTowers[(int)TowerID.e_Middle].Health > 0)
                            {
                                castleTowers[(int)TowerID.e_Middle].TakeDamage(1);
                            }
                        }
                        break;
                    }
                case (int)TowerID.e_Middle:
                    {
                        if (towerHealth > 1)
                        {
                            if (i_HitTower)
                            {
                                castleTowers[(int)TowerID.e_MidLeft].TakeDamage(1);
                                castleTowers[i_CastleID].TakeDamage(2);
                                castleTowers[(int)TowerID.e_MidRight].TakeDamage(1);
                                castleTowers[i_CastleID].ResetPlayers();
                            }
                        }
                        else if (towerHealth == 1)
                        {
                            // For the middle tower the left neighbour is preferred. For example,
                            // with mid-left at 0 and mid-right at 2, the recursive call lands on
                            // mid-right, and with i_HitTower false and health above 1 it does
                            // nothing.
                            castleTowers[i_CastleID].TakeDamage(1);
                            if (castleTowers[(int)TowerID.e_MidLeft].Health > 0)
                            {
                                AssessDamage((int)TowerID.e_MidLeft, i_CastleTeam, false);
                            }
                            else if (castleTowers[(int)TowerID.e_MidRight].Health > 0)
                            {
                                AssessDamage((int)TowerID.e_MidRight, i_CastleTeam, false);
                            }
                            if (i_HitTower)
                            {
                                castleTowers[i_CastleID].ResetPlayers();
                            }
                        }
                        else if (towerHealth == 0)
                        {
                            if (castleTowers[(int)TowerID.e_MidLeft].Health > 0)
                            {
                                castleTowers[(int)TowerID.e_MidLeft].TakeDamage(1);
                            }
                            else if (castleTowers[(int)TowerID.e_MidRight].Health > 0)
                            {
                                castleTowers[(int)TowerID.e_MidRight].TakeDamage(1);
                            }
                        }
                        break;
                    }
                case (int)TowerID.e_MidRight:
                    {
                        if (towerHealth > 1)
                        {
                            if (i_HitTower)
                            {
                                castleTowers[(int)TowerID.e_Middle].TakeDamage(1);
                                castleTowers[i_CastleID].TakeDamage(2);
                                castleTowers[(int)TowerID.e_FarRight].TakeDamage(1);
                                castleTowers[i_CastleID].ResetPlayers();
                            }
                        }
                        else if (towerHealth == 1)
                        {
                            castleTowers[i_CastleID].TakeDamage(1);
                            // This mirrors the mid-left case: the far-right tower is tried first,
                            // then the middle.
                            if (castleTowers[(int)TowerID.e_FarRight].Health > 0)
                            {
                                AssessDamage((int)TowerID.e_FarRight, i_CastleTeam, false);
                            }
                            else if (castleTowers[(int)TowerID.e_Middle].Health > 0)
                            {
                                AssessDamage((int)TowerID.e_Middle, i_CastleTeam, false);
                            }
                            if (i_HitTower)
                            {
                                castleTowers[i_CastleID].ResetPlayers();
                            }
                        }
                        else if (towerHealth == 0)
                        {
                            if (castleTowers[(int)TowerID.e_FarRight].Health > 0)
                            {
                                castleTowers[(int)TowerID.e_FarRight].TakeDamage(1);
                            }
                            else if (castleTowers[(int)TowerID.e_Middle].Health > 0)
                            {
                                castleTowers[(int)TowerID.e_Middle].TakeDamage(1);
                            }
                        }
                        break;
                    }
                case (int)TowerID.e_FarRight:
                    {
                        if (towerHealth > 1)
                        {
                            if (i_HitTower)
                            {
                                castleTowers[i_CastleID].TakeDamage(2);
                                castleTowers[(int)TowerID.e_MidRight].TakeDamage(1);
                                castleTowers[i_CastleID].ResetPlayers();
                            }
                        }
                        else if (towerHealth == 1)
                        {
                            // This mirrors the far-left case: the damage passes to the mid-right
                            // tower without a health check.
                            castleTowers[i_CastleID].TakeDamage(1);
                            AssessDamage((int)TowerID.e_MidRight, i_CastleTeam, false);
                            if (i_HitTower)
                            {
                                castleTowers[i_CastleID].ResetPlayers();
                            }
                        }
                        else if (towerHealth == 0)
                        {
                            castleTowers[(int)TowerID.e_MidRight].TakeDamage(1);
                        }
                        break;
                    }
            }

        }


        #endregion

        #region Private enumeration definitions
        /// <summary>
        /// These values are the dictionary keys, numbered 0 to 4 from left to right, and they fix
        /// which towers count as neighbours in AssessDamage.
        /// </summary>
        private enum TowerID
        {
            e_FarLeft,
            e_MidLeft,
            e_Middle,
            e_MidRight,
            e_FarRight
        }

        #endregion
    }

}
