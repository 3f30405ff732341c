/*
 * Checks castle damage in a Castle Bomb level. An armed bomb that falls onto a blue tower or a
 * castle object lowers health, advances frames, grows into a 50 by 50 explosion, shakes camera 0
 * and halts the players. Direct AssessDamage calls show how hits spread between the five tower
 * indices. Each test ends at the menu so the next one starts from it.
 */
using System.Collections.Generic;
using System.Linq;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using PickupObjects;
using StructureObjects;
using Xunit;
using Assert = Xunit.Assert;

namespace BelraDor.Tests
{
    public class StructureTests
    {
        /// <summary>
        /// Sorts by key so the array lines up with tower indices 0 to 4, as does Frames below for
        /// the sprites' current frames.
        /// </summary>
        private static float[] Healths(Dictionary<int, CastleTower> castle) { return castle.OrderBy(t => t.Key).Select(t => t.Value.Health).ToArray(); }

        private static int[] Frames(Dictionary<int, CastleTower> castle) { return castle.OrderBy(t => t.Key).Select(t => t.Value.AnimatedSprite.CurrentFrame).ToArray(); }

        [Fact]
        public void AnArmedBombOnATowerDamagesItAndItsNeighboursSendsThePlayersHomeAndExplodesLarge()
        {
            T2DAnimatedSprite red = Fixtures.Player("Red", -100);
            T2DAnimatedSprite bomb = Bombs.Item(new ExplodeTossObject(), "bomb", -100, 0);
            T2DSceneObject floor = Fixtures.Floor(0, 20);
            List<TorqueObject> level = Bombs.Level(3);
            level.AddRange(new TorqueObject[] { red, bomb, floor });
            Bombs.Start(level.ToArray());
            ItemTests.RunRight(floor, 1);
            Bombs.Arm(bomb);
            T2DSceneObject tower = CastleTowerMgr.BlueCastle[2].SceneObject;
            // This first contact happens before Bombs.Fall, so it must not set the bomb off; the
            // same contact after the fall does.
            tower.Collide(bomb, new Vector2(0, 1));
            Assert.False(Bombs.Of(bomb).IsExploding);
            Bombs.Fall(bomb);
            tower.Collide(bomb, new Vector2(0, 1));

            // From full health 3, tower 2 loses two points and towers 1 and 3 lose one each, and
            // every frame equals the damage taken; the red castle is untouched.
            Assert.Equal(new float[] { 3, 2, 1, 2, 3 }, Healths(CastleTowerMgr.BlueCastle));
            Assert.Equal(new[] { 0, 1, 2, 1, 0 }, Frames(CastleTowerMgr.BlueCastle));
            Assert.Equal(new float[] { 3, 3, 3, 3, 3 }, Healths(CastleTowerMgr.RedCastle));
            Assert.True(Bombs.Of(bomb).IsExploding);
            Assert.Equal(new Vector2(50, 50), bomb.Size);
            Assert.Equal(10, BelraDor.GUI.CameraMgr.GetCamera(0).ShakeMagnitude);
            Assert.Equal(new Vector2(-100, 0), red.Position);
            Assert.False(Bombs.P(red).CanMove);
            TestGame.Menu();
        }

        [Fact]
        public void ACastleLosesOneHealthPerBombAndTheReaperTakesThePlayersHome()
        {
            T2DAnimatedSprite red = Fixtures.Player("Red", -100);
            Bombs.P(red).ReaperName = "Red";
            T2DAnimatedSprite bomb = Bombs.Item(new ExplodeTossObject(), "bomb", -100, 0);
            T2DAnimatedSprite castle = new T2DAnimatedSprite();
            castle.AnimationData = Fixtures.Anim("castle", 6);
            castle.Position = new Vector2(200, 50);
            CastleObject blue = new CastleObject();
            blue.CastleTeam = "Blue";
            castle.Components.Add(blue);
            T2DSceneObject floor = Fixtures.Floor(0, 20);
            List<TorqueObject> level = Bombs.Level(3);
            level.AddRange(ItemTests.Reapers());
            level.AddRange(new TorqueObject[] { red, bomb, floor, castle });
            Game game = Bombs.Start(level.ToArray());
            Assert.Contains(blue, GameplayLogic.CastleBombGame.Instance.Castles);
            ItemTests.RunRight(floor, 1);
            Bombs.Arm(bomb);
            Bombs.Fall(bomb);
            castle.Collide(bomb, new Vector2(0, 1));

            // One bomb takes the castle's health to 4 and moves its sprite to frame 1.
            Assert.Equal(4, blue.Health);
            Assert.Equal(1, castle.CurrentFrame);
            Assert.Equal(new Vector2(50, 50), bomb.Size);
            Assert.True(((MBBaseController)game.Players[0]).MovementLock);
            T2DSceneObject reaper = (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject("Red");
            // The reaper named Red stands at the player's X with the player's gravity off; after
            // 0.8 s of frames the player is mounted on it.
            Assert.Equal(red.Position.X, reaper.Position.X);
            Assert.Equal(0, Bombs.P(red).Gravity);
            TestGame.Run(0.8f);
            Assert.Same(reaper, red.MountedTo);
            TestGame.Menu();
        }

        [Fact]
        public void TowerDamageCascadesFromALowOrDestroyedTowerToItsNeighbours()
        {
            Bombs.Start();
            Dictionary<int, CastleTower> blue = CastleTowerMgr.BlueCastle;
            (int tower, float[] after)[] hits =
            {
                (0, new float[] { 1, 2, 3, 3, 3 }),
                (0, new float[] { 0, 2, 3, 3, 3 }),
                (0, new float[] { 0, 1, 3, 3, 3 }),
                (1, new float[] { 0, 0, 3, 3, 3 }),
                (1, new float[] { 0, 0, 2, 3, 3 }),
                (3, new float[] { 0, 0, 1, 1, 2 }),
                (2, new float[] { 0, 0, 0, 0, 2 }),
                (4, new float[] { 0, 0, 0, 0, 0 }),
            };
            // Traced from the table: the first hit on full tower 0 costs it 2 and tower 1 one
            // point (1,2); a second hit only drains its last point; a third, with it at 0, lowers
            // tower 1 instead.
            foreach ((int tower, float[] after) in hits)
            {
                CastleTowerMgr.AssessDamage(tower, "Blue", true);
                Assert.Equal(after, Healths(blue));
            }
            Assert.True(blue.Values.All(t => t.Destroyed && !t.SceneObject.CollisionsEnabled));
            TestGame.Menu();
        }
    }
}
