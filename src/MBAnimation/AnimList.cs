/*
 * Holds the animation names shared across the game as static strings, so callers look animations
 * up by these fields instead of repeating the literals.
 */
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;

namespace MBAnimation
{
    class AnimList
    {
        private enum PlayerType
        {
            e_RED1,
            e_RED2,
            e_BLUE1,
            e_BLUE2
        }

        /// <summary>
        /// These are public static fields, not constants, so any code can reassign them at run
        /// time.
        /// </summary>
        public static string IdleBlueAnim = "IdleBlueAnimation";

        public static string WalkBlueAnim = "WalkBlueAnimation";

        public static string JumpBlueAnim = "JumpBlueAnimation";

        public static string HitBlueAnim = "HitBlueAnimation";

        public static string IdleRedAnim = "IdleRedAnimation";

        public static string WalkRedAnim = "WalkRedAnimation";

        public static string JumpRedAnim = "JumpRedAnimation";

        public static string HitRedAnim = "HitRedAnimation";

        public static string IdleEggAnim = "BombIdleAnimation1";

        public static string TossEggAnim = "bombTossAnimation1";

        public static string ExplosionAnim = "ExplosionAnimation";
    }
}
