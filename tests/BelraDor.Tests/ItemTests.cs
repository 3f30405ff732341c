/*
 * Drives the actors that carry bombs in a Castle Bomb level through game time. These are the
 * referee that walks in and drops the opening bomb, the referee that brings a new bomb after a
 * castle hit, the stork that brings one after a floor blast, and the reapers that take a dead
 * fighter's head home and carry a fighter home. Each test builds a scene with Bombs and Fixtures,
 * starts it, advances frames with TestGame.Run, and checks positions, mounts and visibility. The
 * drop delays pass in real time, so the tests sleep the thread before running the frame that
 * should drop a bomb.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Items;
using Microsoft.Xna.Framework;
using StructureObjects;
using Xunit;
using Assert = Xunit.Assert;

namespace BelraDor.Tests
{
    public class ItemTests
    {
        /// <summary>
        /// Looks an object up by name in the global database, which is how the tests reach objects
        /// they hold no reference to, such as the referee.
        /// </summary>
        private static T2DSceneObject Find(string name) { return (T2DSceneObject)TorqueObjectDatabase.Instance.FindObject(name); }

        /// <summary>
        /// True while any player's controller still has MovementLock set. The first test waits for
        /// this to turn false when the referee arrives.
        /// </summary>
        private static bool Locked(Game game) { return game.Players.Any(c => ((MBBaseController)c).MovementLock); }

        [Fact]
        public void TheRefereeWalksToTheCentreUnlocksThePlayersAndDropsItsBombAfterTwoSeconds()
        {
            List<TorqueObject> level = Bombs.Level(30);
            T2DAnimatedSprite redReferee = Bombs.Carrier("RefereeRed", new RefereeMovement(), -30, -100);
            level.AddRange(new TorqueObject[] { redReferee, Fixtures.Player("Red", -100), Fixtures.Player("Blue", 100) });
            Game game = Bombs.Start(level.ToArray());
            T2DSceneObject referee = Find("Referee");
            T2DSceneObject bomb = Bombs.Load(referee), redBomb = Bombs.Load(redReferee);
            Assert.False(bomb.Visible);
            Assert.True(game.Players.All(c => ((MBBaseController)c).MovementLock));

            // After 0.05 s the referee is part of the way to the centre, with x between 1 and 29,
            // and the players stay locked until it arrives.
            TestGame.Run(0.05f);
            Assert.InRange(referee.Position.X, 1, 29);
            Assert.True(Locked(game));
            // Another 0.2 s brings it to x = 0, which unlocks the players. By then the red referee
            // and its bomb are no longer registered.
            TestGame.Run(0.2f);
            Assert.Equal(0, referee.Position.X);
            Assert.False(Locked(game));
            Assert.False(redReferee.IsRegistered || redBomb.IsRegistered);

            // After one second of real time the bomb is still mounted on the referee. After a
            // further 1.05 s it has dropped and is visible.
            Thread.Sleep(1000);
            TestGame.Run(Bombs.Frame);
            Assert.Same(referee, bomb.MountedTo);
            Thread.Sleep(1050);
            TestGame.Run(Bombs.Frame);
            Assert.False(bomb.IsMounted);
            Assert.True(bomb.Visible);
            TestGame.Menu();
        }

        [Fact]
        public void AfterACastleHitTheRefereeCarriesANewBombFromTheHittersCornerToTheHitCastle()
        {
            T2DAnimatedSprite red = Fixtures.Player("Red", -100);
            T2DSceneObject floor = Fixtures.Floor(0, 20);
            List<TorqueObject> level = Bombs.Level(3);
            level.AddRange(new TorqueObject[] { red, floor });
            Bombs.Start(level.ToArray());
            TestGame.Run(Bombs.Frame);
            T2DSceneObject referee = Find("Referee"), bomb = Bombs.Load(referee);
            // Drops the opening bomb at once instead of waiting for its delay.
            referee.Components.FindComponent<ItemSpawnPoint>().DropItems();
            // The red player stands on the floor, then the bomb is armed and falls. Its collision
            // with blue's tower marks Blue as the last castle hit.
            Fixtures.Land(red, floor);
            Bombs.Arm(bomb);
            Bombs.Fall(bomb);
            T2DSceneObject tower = CastleTowerMgr.BlueCastle[2].SceneObject;
            tower.Collide(bomb, new Vector2(0, 1));
            Assert.Equal("Blue", Bombs.Of(bomb).LastHitColor);

            // Half a second later the old bomb is gone, and the referee holds a new TossBombCP
            // near x = -300, the red hitter's side.
            TestGame.Run(0.5f);
            Assert.False(bomb.IsRegistered);
            T2DSceneObject next = Bombs.Load(referee);
            Assert.Equal("TossBombCP", next.Name);
            Assert.InRange(referee.Position.X, -330, -270);
            // The loop is capped at 300 frames, so a referee that never arrives fails the range
            // check instead of hanging.
            for (int i = 0; i < 300 && !Bombs.P(red).CanMove; i++)
                TestGame.Run(Bombs.Frame);
            // The referee ends near x = 300 above the blue castle that was hit, still holding the
            // bomb. It drops the bomb after about half a second of real time.
            Assert.InRange(referee.Position.X, 298, 302);
            Assert.Same(referee, next.MountedTo);
            Thread.Sleep(550);
            TestGame.Run(Bombs.Frame);
            Assert.False(next.IsMounted);
            TestGame.Menu();
        }

        [Fact]
        public void TheStorkCrossesTheArenaAndAfterAFloorBlastComesDownWithABombDropsItAndLeaves()
        {
            T2DAnimatedSprite red = Fixtures.Player("Red", -100);
            T2DSceneObject floor = Fixtures.Floor(0, 20);
            T2DAnimatedSprite stork = Bombs.Carrier("Stork", new SpawnPointMovement(), 0, -150);
            List<TorqueObject> level = Bombs.Level(3);
            level.AddRange(new TorqueObject[] { red, floor, stork });
            Bombs.Start(level.ToArray());
            // The stork starts inside the arena, between x = -390 and 390.
            Assert.InRange(stork.Position.X, -390, 390);
            float x = stork.Position.X;
            // Steps frame by frame while x keeps rising and stops on the first frame where it
            // falls. The next check requires that fall to be a wrap from past 397 to below -390.
            for (int i = 0; i < 300 && stork.Position.X >= x; i++)
            {
                x = stork.Position.X;
                TestGame.Run(1.0f / 60.0f);
            }
            Assert.True(x > 397 && stork.Position.X < -390);

            // A floor blast: the dropped, armed bomb lands on the floor instead of a tower.
            T2DSceneObject referee = Find("Referee"), bomb = Bombs.Load(referee);
            referee.Components.FindComponent<ItemSpawnPoint>().DropItems();
            Fixtures.Land(red, floor);
            Bombs.Arm(bomb);
            Fixtures.Land(bomb, floor);
            // After the blast the stork gets the next bomb, and the bomb stays hidden while it is
            // carried.
            TestGame.Run(0.5f);
            Assert.False(bomb.IsRegistered);
            T2DSceneObject next = Bombs.Load(stork);
            Assert.False(next.Visible);
            // In 1.5 s the stork comes down from y = -150 to about -120 and still holds the bomb.
            TestGame.Run(1.5f);
            Assert.InRange(stork.Position.Y, -120, -119.5f);
            Assert.Same(stork, next.MountedTo);

            // Dropping unmounts the bomb and shows it. After 2.05 s of real time and another 1.5 s
            // of frames, the stork is back up at about y = -150.
            stork.Components.FindComponent<ItemSpawnPoint>().DropItems();
            Assert.False(next.IsMounted);
            Assert.True(next.Visible);
            Thread.Sleep(2050);
            TestGame.Run(1.5f);
            Assert.InRange(stork.Position.Y, -150.5f, -150);
            TestGame.Menu();
        }

        /// <summary>A player's reapers: "Red" with its head for the dead, "RedC" (an animated one) for carrying home.</summary>
        internal static List<TorqueObject> Reapers()
        {
            T2DSceneObject reaper = Bombs.Marker("Red", 0, 0), head = Bombs.Marker("RedHead", 0, 0);
            // Mounts the head on the reaper so the two move together.
            head.Mount(reaper, "", false);
            T2DAnimatedSprite carrier = new T2DAnimatedSprite();
            carrier.Name = "RedC";
            carrier.Size = new Vector2(20, 20);
            carrier.AnimationData = Fixtures.Anim("reaperCarry", 2);
            reaper.Components.Add(new ReaperMovement());
            carrier.Components.Add(new ReaperMovement());
            // The warp markers are at (0, -200) and (0, 150). The reaper test expects the reaper
            // back at (0, -200) when it is done.
            return new List<TorqueObject> { Bombs.Marker("ReaperWarpCenterTop", 0, -200), Bombs.Marker("ReaperWarpCenter", 0, 150), head, reaper, carrier };
        }

        /// <summary>The human runs right on the floor for the given time, then stops.</summary>
        internal static void RunRight(T2DSceneObject floor, float seconds)
        {
            // Pushes the left stick fully right, then releases it and runs one more frame so the
            // release is read.
            Fixtures.Land(Bombs.Human, floor);
            Bombs.Post(GarageGames.Torque.Platform.GamepadInputCode.LeftThumbX, 1);
            TestGame.Run(seconds);
            Bombs.Post(GarageGames.Torque.Platform.GamepadInputCode.LeftThumbX, 0);
            TestGame.Run(Bombs.Frame);
        }

        [Fact]
        public void TheReaperBringsADeadPlayersHeadHomeAndCarriesAPlayerHome()
        {
            T2DAnimatedSprite red = Fixtures.Player("Red", -100);
            // Ties the fighter to the reaper named "Red" from Reapers().
            Bombs.P(red).ReaperName = "Red";
            T2DAnimatedSprite bomb = Bombs.Item(new PickupObjects.ExplodeTossObject(), "bomb", -100, 0);
            T2DSceneObject floor = Fixtures.Floor(0, 20);
            List<TorqueObject> level = Bombs.Level(3);
            level.AddRange(Reapers());
            level.AddRange(new TorqueObject[] { red, bomb, floor });
            Bombs.Start(level.ToArray());
            T2DSceneObject reaper = Find("Red"), head = Find("RedHead");
            T2DAnimatedSprite carrier = (T2DAnimatedSprite)Find("RedC");
            MBBasePlayer p = Bombs.P(red);

            // Running right from x = -100 makes the death spot differ from the respawn point
            // checked later.
            RunRight(floor, 1);
            float x = red.Position.X;
            // Ten damage kills the fighter. After a second of real time the head is visible and
            // the reaper stands at the death x.
            p.TakeDamage(10);
            Thread.Sleep(1050);
            TestGame.Run(Bombs.Frame);
            Assert.True(head.Visible);
            Assert.Equal(x, reaper.Position.X);
            // Half a second later the reaper is between y = -10 and 140. One more second brings
            // the fighter back alive at about (-100, 0), hides the head and returns the reaper to
            // (0, -200).
            TestGame.Run(0.5f);
            Assert.InRange(reaper.Position.Y, -10, 140);
            Assert.True(head.Visible);
            Assert.False(p.Alive);
            TestGame.Run(1);
            Assert.True(p.Alive);
            Assert.Equal(-100, red.Position.X);
            Assert.InRange(red.Position.Y, 0, 1);
            Assert.False(head.Visible);
            Assert.Equal(new Vector2(0, -200), reaper.Position);

            RunRight(floor, 1);
            // After the armed bomb hits blue's tower, the fighter's gravity is 0, and within 0.8 s
            // the RedC carrier holds it on frame 1. Half a second later the fighter is set down
            // near x = -100 with gravity 3.7, and the carrier is back on frame 0.
            Bombs.Arm(bomb);
            Bombs.Fall(bomb);
            CastleTowerMgr.BlueCastle[0].SceneObject.Collide(bomb, new Vector2(0, 1));
            Assert.Equal(0, p.Gravity);
            TestGame.Run(0.8f);
            Assert.Same(carrier, red.MountedTo);
            Assert.Equal(1, carrier.CurrentFrame);
            TestGame.Run(0.5f);
            Assert.False(red.IsMounted);
            Assert.InRange(red.Position.X, -108, -92);
            Assert.Equal(3.7f, p.Gravity);
            Assert.Equal(0, carrier.CurrentFrame);
            TestGame.Menu();
        }
    }
}
