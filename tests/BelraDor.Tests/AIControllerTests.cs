/*
 * Drives the computer fighter at players[1] through scripted match situations and checks where it
 * goes and what it does after runs of engine ticks. Start places player one and the computer, adds
 * the bomb and starts the match, then locks the two blue fighters' movement so that only
 * players[0] and players[1] move. Each loop ticks until a condition holds or its cap runs out, and
 * the finally blocks end the match even when an assertion fails.
 */
using System.Collections.Generic;
using System.Reflection;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using StructureObjects;
using Xunit;
using Assert = Xunit.Assert;

namespace BelraDor.Tests
{
    public class AIControllerTests
    {
        private static MBBasePlayer P(T2DSceneObject sprite) { return Fight.P(sprite); }

        /// <summary>Player one far left, the red computer player at x, the blue ones held still.</summary>
        private static void Start(out T2DAnimatedSprite[] players, float x, T2DAnimatedSprite bomb)
        {
            List<TorqueObject> scene = Fixtures.Match(out players);
            players[0].Position = new Vector2(-350, 0);
            players[1].Position = new Vector2(x, 0);
            scene.Add(bomb);
            Fight.Start(scene);
            P(players[2]).MyController.MovementLock = true;
            P(players[3]).MyController.MovementLock = true;
        }

        [Fact]
        public void TheComputerTakesAFreeBombToTheOtherTeamsStrongestTowerAndDropsIt()
        {
            // The bomb's 60 is the centre of the 52 to 68 window asserted below, which leaves
            // eight units of slack on each side.
            T2DAnimatedSprite bomb = Fight.Bomb(60);
            Start(out T2DAnimatedSprite[] players, 0, bomb);
            MBBasePlayer ai = P(players[1]);
            try
            {
                // SetVibration keeps no state, so the pad a computer player's hit rumbles is read from the controller.
                Assert.Equal(-1, typeof(MBBaseController).GetField("_myPadID", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ai.MyController));
                // One point of damage leaves blue tower 0 weaker than the other blue towers, so
                // the strongest tower is not tower 0.
                CastleTowerMgr.BlueCastle[0].TakeDamage(1);
                // The loop stops as soon as the computer can do its special, or after 400 ticks;
                // the position check then shows whether it reached the bomb.
                for (int i = 0; i < 400 && !ai.CanDoSpecial; i++)
                    Fight.Tick();
                Assert.InRange(players[1].Position.X, 52, 68);
                Fight.Enter(bomb, players[1]);
                Assert.True(ai.HoldingObject);

                for (int i = 0; i < 600 && ai.HoldingObject; i++)
                    Fight.Tick();
                Assert.False(ai.HoldingObject || bomb.IsMounted);
                Assert.InRange(players[1].Position.X, 200, 220);
            }
            finally
            {
                Fight.End();
            }
        }

        [Fact]
        public void TheComputerFollowsATeammateWithTheBombAttacksAnEnemyItTouchesAndJumpsATeammate()
        {
            T2DAnimatedSprite bomb = Fight.Bomb(-100);
            Start(out T2DAnimatedSprite[] players, 0, bomb);
            players[0].Position = new Vector2(-100, 0);
            MBBasePlayer ai = P(players[1]);
            try
            {
                Fight.Take(0, Fight.B, bomb, players[0]);
                Fight.Tick(24);
                // The computer starts at x 0 and the teammate holding the bomb at -100, so a
                // negative X velocity means it heads toward that teammate.
                Assert.True(players[1].Physics.VelocityX < 0);
                Fight.Stick(0, 1, 0);
                while (players[0].Position.X < players[1].Position.X + 20)
                    Fight.Tick();
                Fight.Stick(0, 0, 0);
                Fight.Tick(12);
                Assert.True(players[1].Physics.VelocityX > 0);

                // players[2] is a blue fighter, so this touch is with an enemy; the touch below is
                // with red player one, a teammate.
                players[1].Collide(players[2], new Vector2(1, 0));
                Fight.Tick(7);
                Assert.Equal("attack", Fight.State(players[1]));
                // Negative Y velocity is upward, so after touching its teammate the computer has
                // jumped.
                players[1].Collide(players[0], new Vector2(1, 0));
                Fight.Tick(7);
                Assert.True(players[1].Physics.VelocityY < 0);
            }
            finally
            {
                Fight.End();
            }
        }
    }
}
