/*
 * Fills a player's animation slots from TorqueObjectDatabase. Each lookup key is built from the
 * player's name, a class tag and an action suffix. AssignAnimation dispatches on PlayerType to one
 * routine per class. The base and defender routines each choose between two sets based on the
 * player's state at call time. The player keeps whatever was assigned until the next call, so a
 * state change only shows up after this runs again.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Util;
using GarageGames.Torque.Materials;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using BelraDor.Player;
using MBConfig;

namespace Packages
{
    public class AnimationMgr
    {
        /// <summary>
        /// A PlayerType that matches none of the three cases assigns nothing, and the player keeps
        /// its previous animations.
        /// </summary>
        public static void AssignAnimation(MBBasePlayer i_CurPlayer)
        {
            // The case labels come from ConfigGame, and C# requires them to be compile-time
            // constants.
            switch (i_CurPlayer.PlayerType)
            {
                case ConfigGame.classBase:
                    BaseAnimation(i_CurPlayer);
                    break;
                case ConfigGame.classHeavy:
                    HeavyAnimation(i_CurPlayer);
                    break;
                case ConfigGame.classDefender:
                    DefenderAnimation(i_CurPlayer);
                    break;
            }

        }

        /// <summary>
        /// For the base class, HoldingObject selects between the normal set and a carrying set.
        /// </summary>
        private static void BaseAnimation(MBBasePlayer i_CurPlayer)
        {
            // Keys are the player name plus a suffix; e.g. PlayerName "P1" gives "P1_BASE_RUN".
            // Each name must match a database object exactly.
            string sName = i_CurPlayer.PlayerName;

            // When the player is not holding anything, the special slot gets the pickup animation
            // and clash gets its own animation. When holding, special becomes the toss animation.
            if (!i_CurPlayer.HoldingObject)
            {
                i_CurPlayer.RunAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_RUN");
                i_CurPlayer.IdleAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_IDL");
                i_CurPlayer.AttackAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_ATK");
                i_CurPlayer.ClashAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_CLASH");
                i_CurPlayer.SpecialAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_PICKUP");
                // DEATH and TRANSFORM carry no name prefix, so every player and class looks up the
                // same two objects.
                i_CurPlayer.DieAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("DEATH");
                i_CurPlayer.DamageAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_DMG");
                i_CurPlayer.FallAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_FAL");
                i_CurPlayer.LandAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_LND");
                i_CurPlayer.TransformAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("TRANSFORM");
                i_CurPlayer.JumpAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_JUMP");
                i_CurPlayer.GlideAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
            }
            else
            {
                // The carrying set uses "_B" variants for run, idle, fall, land and jump. Attack
                // and damage keep the same keys as the normal set.
                i_CurPlayer.RunAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_RUN_B");
                i_CurPlayer.IdleAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_IDL_B");
                i_CurPlayer.AttackAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_ATK");
                i_CurPlayer.ClashAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
                i_CurPlayer.SpecialAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_TOSS");
                i_CurPlayer.DieAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("DEATH");
                i_CurPlayer.DamageAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_DMG");
                i_CurPlayer.FallAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_FAL_B");
                i_CurPlayer.LandAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_LND_B");
                i_CurPlayer.TransformAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("TRANSFORM");
                i_CurPlayer.JumpAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_BASE_JUMP_B");
                i_CurPlayer.GlideAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
            }
        }

        /// <summary>
        /// For the defender, ShieldInFront selects the "_F" set. Otherwise the "_U" set is used,
        /// which is the only set in this class with a glide animation and the only one without a
        /// named attack.
        /// </summary>
        private static void DefenderAnimation(MBBasePlayer i_CurPlayer)
        {
            string sName = i_CurPlayer.PlayerName;

            if (i_CurPlayer.ShieldInFront)
            {
                // The defender and heavy jump keys use "JMP", while the base class uses "JUMP"; a
                // mismatch with the database name breaks that lookup.
                i_CurPlayer.RunAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_RUN_F");
                i_CurPlayer.IdleAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_IDL_F");
                i_CurPlayer.AttackAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_ATK");
                i_CurPlayer.ClashAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
                i_CurPlayer.SpecialAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "");
                i_CurPlayer.DieAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("DEATH");
                i_CurPlayer.DamageAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_DMG_F");
                i_CurPlayer.FallAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_FAL_F");
                i_CurPlayer.LandAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_LND_F");
                i_CurPlayer.TransformAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("TRANSFORM");
                i_CurPlayer.JumpAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_JMP_F");
                i_CurPlayer.GlideAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
            }
            else
            {
                // In the "_U" set, run, idle, damage, land and jump change to "_U" keys, and glide
                // gets "_DEF_GLD".
                i_CurPlayer.RunAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_RUN_U");
                i_CurPlayer.IdleAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_IDL_U");
                i_CurPlayer.AttackAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
                i_CurPlayer.ClashAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
                i_CurPlayer.SpecialAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
                i_CurPlayer.DieAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("DEATH");
                i_CurPlayer.DamageAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_DMG_U");
                i_CurPlayer.FallAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
                i_CurPlayer.LandAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_LND_U");
                i_CurPlayer.TransformAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("TRANSFORM");
                i_CurPlayer.JumpAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_JMP_U");
                i_CurPlayer.GlideAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_DEF_GLD");
            }
        }

        /// <summary>
        /// The heavy class has one set with no state branch. Its special slot is the "_HVY_KCK"
        /// animation, and all other keys follow the "_HVY_" pattern.
        /// </summary>
        private static void HeavyAnimation(MBBasePlayer i_CurPlayer)
        {
            string sName = i_CurPlayer.PlayerName;

            i_CurPlayer.RunAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_HVY_RUN");
            i_CurPlayer.IdleAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_HVY_IDL");
            i_CurPlayer.AttackAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_HVY_ATK");
            i_CurPlayer.ClashAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
            i_CurPlayer.SpecialAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_HVY_KCK");
            i_CurPlayer.DieAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("DEATH");
            i_CurPlayer.DamageAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_HVY_DMG");
            i_CurPlayer.FallAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_HVY_FAL");
            i_CurPlayer.LandAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_HVY_LND");
            i_CurPlayer.TransformAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("TRANSFORM");
            i_CurPlayer.JumpAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>(sName + "_HVY_JMP");
            i_CurPlayer.GlideAnim = TorqueObjectDatabase.Instance.FindObject<T2DAnimationData>("");
                
        }

    }
}
