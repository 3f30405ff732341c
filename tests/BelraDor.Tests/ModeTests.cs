/*
 * Plays Invasion, Capture the Flag and Deathmatch on an empty level by choosing the mode and
 * registering the scene objects after LoadLevel. The tests drive the mode timers directly. Timer
 * finds an owner's single running MBTimer with a given interval, and Fire makes it come due and
 * polls it, so the 10 and 15 second delays need no waiting. Invasion tests spawn robots with
 * SpawnRobot, send them into bases with Reach, and check base health, capture, team scores and the
 * end of the match. Each test calls End in finally to go back to mode 0 and the menu.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Packages;
using InvasionBase = StructureObjects.InvasionBaseObject;
using Xunit;
using Assert = Xunit.Assert;

namespace BelraDor.Tests
{
    public class ModeTests
    {
        private const string RedWins = "data\\images\\GUI\\tempRedWins.png";
        private const string BlueWins = "data\\images\\GUI\\tempBlueWins.png";

        /// <summary>The running timers, as MBTimerMgr.Update polls them.</summary>
        internal class Timers : MBTimerMgr
        {
            /// <summary>
            /// Exposes the manager's static m_TimerList itself, so a test sees timers added and
            /// removed as the game does.
            /// </summary>
            public static List<MBTimer> All { get { return m_TimerList; } }
        }

        /// <summary>The running timer of this owner with this interval.</summary>
        internal static MBTimer Timer(object owner, long interval)
        {
            // Single fails the test when no timer matches or more than one does. Timers with no
            // handler are skipped before Target is read.
            return Timers.All.Single(t => t.ElapsedHandler != null && t.ElapsedHandler.Target == owner && t.TimeInterval == interval);
        }

        /// <summary>Lets a timer come due now and polls it as MBTimerMgr does, keeping its interval; then runs a frame.</summary>
        internal static void Fire(MBTimer timer)
        {
            // Setting the interval to 1 ms and sleeping 2 ms makes the timer due. The interval is
            // restored afterwards, so checks on TimeInterval, such as the spawn interval reaching
            // 1000, see the real value.
            long interval = timer.TimeInterval;
            timer.TimeInterval = 1;
            Thread.Sleep(2);
            timer.CheckElapsed();
            timer.TimeInterval = interval;
            // One frame lets the game act on whatever the handler changed.
            TestGame.Run(1.0f / 60.0f);
        }

        private static TorqueFolder Overlay { get { return (TorqueFolder)GUI.MBGUI.Instance.GUI; } }

        private static MBBasePlayer P(T2DSceneObject sprite) { return sprite.Components.FindComponent<MBBasePlayer>(); }

        /// <summary>
        /// Chooses the mode and loads the level as the menu does. The mode loads no scene of its
        /// own, so the arena camera is put in below the scene LoadLevel unloads; the scene's other
        /// objects follow, since they look up the mode when they register.
        /// </summary>
        internal static Game StartMode(int mode, IEnumerable<TorqueObject> scene)
        {
            Game game = TestGame.Instance;
            TestGame.Menu();
            game.SetGameMode(mode);
            TorqueObjectDatabase.Instance.Register(TestGame.ArenaCamera());
            game.SceneLoader.Load("data\\levels\\Empty_new.txscene");
            game.LoadLevel();
            foreach (TorqueObject obj in scene)
                TorqueObjectDatabase.Instance.Register(obj);
            return game;
        }

        private static void End()
        {
            // Puts the mode back to 0 and returns to the menu, the state the other tests start
            // from.
            TestGame.Instance.SetGameMode(0);
            TestGame.Menu();
        }

        private static T2DAnimatedSprite Sprite(string name, float x, params TorqueComponent[] components)
        {
            // Each sprite gets its own animation named after it, so RedBase gets RedBaseAnim.
            // Every sprite is 20 by 20 at height 0.
            T2DAnimatedSprite sprite = new T2DAnimatedSprite();
            sprite.Name = name;
            sprite.AnimationData = Fixtures.Anim(name + "Anim");
            sprite.Position = new Vector2(x, 0);
            sprite.Size = new Vector2(20, 20);
            foreach (TorqueComponent c in components)
                sprite.Components.Add(c);
            return sprite;
        }

        private static T2DAnimatedSprite Base(string team, float x)
        {
            // A base starts controlled by its own team, so the Neutral base is controlled by
            // "Neutral".
            InvasionBase b = new InvasionBase();
            b.BaseTeam = team;
            b.ControlingTeam = team;
            return Sprite(team + "Base", x, b);
        }

        private static InvasionBase BaseOf(T2DSceneObject sprite) { return sprite.Components.FindComponent<InvasionBase>(); }

        /// <summary>An Invasion scene: the base flags, a red, a neutral and a blue base, the robot template and four fighters.</summary>
        private static Game StartInvasion(out T2DAnimatedSprite[] bases, out T2DAnimatedSprite[] players)
        {
            List<TorqueObject> scene = Fixtures.Match(out players);
            // The capture test later reads BlueBaseFlag's frame to see capture progress.
            scene.AddRange(new[] { "RedBaseFlag", "BlueBaseFlag", "NeutralBaseFlag" }.Select(name => Sprite(name, 0)));
            // The bases stand at x = -300, 0 and 300. Robots must spawn more than 60 units from
            // each of them.
            bases = new[] { Base("Red", -300), Base("Neutral", 0), Base("Blue", 300) };
            scene.AddRange(bases);
            T2DAnimatedSprite robot = Sprite("robotEnemy", 0, new BelraDor.Enemy.MBBaseEnemy());
            robot.IsTemplate = true;
            scene.Add(robot);
            // Mode 1 is Invasion. A short frame runs before the tests look for its start timer.
            Game game = StartMode(1, scene);
            TestGame.Run(0.05f);
            return game;
        }

        private static List<BelraDor.Enemy.MBBaseEnemy> Robots()
        {
            // ToList copies the manager's list, so a later spawn does not change a list already
            // taken.
            return enemy.EnemyManager.Instance.EnemyList.ToList();
        }

        [Fact]
        public void InvasionSpawnsRobotsAfterTheStartEverFasterUpToFifteenAwayFromTheBases()
        {
            Game game = StartInvasion(out T2DAnimatedSprite[] bases, out _);
            try
            {
                // The mode's 10 s start timer runs first. The enemy manager has no timers until it
                // fires, and the start timer is gone once it has.
                MBTimer start = Timer(game.CurrentMode, 10000);
                enemy.EnemyManager robots = enemy.EnemyManager.Instance;
                Assert.Empty(Timers.All.Where(t => t.ElapsedHandler.Target == robots));
                Fire(start);
                Assert.DoesNotContain(start, Timers.All);
                // Starting the spawns adds a 3 s spawn timer and a 10 s timer that shortens it.
                // Four firings take the spawn interval from 3000 to 1000 ms. The fifth removes the
                // shortening timer without going lower.
                MBTimer spawn = Timer(robots, 3000), faster = Timer(robots, 10000);
                Fire(spawn);
                Assert.Single(Robots());
                for (int i = 0; i < 4; i++)
                    Fire(faster);
                Assert.Equal(1000, spawn.TimeInterval);
                Fire(faster);
                Assert.DoesNotContain(faster, Timers.All);
                Assert.Equal(1000, spawn.TimeInterval);
                // Fifteen more spawns after the first still leave 15 robots, and the manager's
                // counter agrees.
                for (int i = 0; i < 15; i++)
                    Fire(spawn);
                Assert.Equal(15, Robots().Count);
                Assert.Equal(15, robots.CurrentEnemyCounter);
                // No robot stands within 60 units of any base's x.
                foreach (BelraDor.Enemy.MBBaseEnemy robot in Robots())
                    foreach (T2DAnimatedSprite b in bases)
                        Assert.False(robot.Actor.Position.X >= b.Position.X - 60 && robot.Actor.Position.X <= b.Position.X + 60);
            }
            finally
            {
                End();
            }
        }

        /// <summary>Starts the spawns and lets the spawn timer bring one robot.</summary>
        private static BelraDor.Enemy.MBBaseEnemy SpawnRobot(Game game)
        {
            // Only the first spawn in a match finds the start timer. Once fired, it leaves the
            // list, and FirstOrDefault gives null.
            MBTimer start = Timers.All.FirstOrDefault(t => t.ElapsedHandler.Target == game.CurrentMode);
            if (start != null)
                Fire(start);
            // Taking the list before and after one spawn firing isolates the new robot. Single
            // fails if the firing brought no robot or several.
            List<BelraDor.Enemy.MBBaseEnemy> before = Robots();
            Fire(Timer(enemy.EnemyManager.Instance, 3000));
            return Robots().Except(before).Single();
        }

        /// <summary>The engine's part: a robot walks into a base, and each calls its collision handlers.</summary>
        private static void Reach(BelraDor.Enemy.MBBaseEnemy robot, T2DSceneObject b)
        {
            // Both collision handlers are called, the base's first, with opposite normals.
            b.Collide(robot.Actor, new Vector2(1, 0));
            robot.Actor.Collide(b, new Vector2(-1, 0));
        }

        [Fact]
        public void InvasionRobotsHurtBasesKillsScoreByBasesHeldAndNeutralBasesAreCapturedForAWhile()
        {
            Game game = StartInvasion(out T2DAnimatedSprite[] bases, out T2DAnimatedSprite[] players);
            try
            {
                GameplayLogic.InvasionGame invasion = GameplayLogic.InvasionGame.Instance;
                BelraDor.Enemy.MBBaseEnemy robot = SpawnRobot(game);
                // A robot reaching the red base leaves it with 7 health and dies, which drops the
                // enemy count to 0. A second collision from the dead robot leaves the count at 0
                // and scores nothing.
                Reach(robot, bases[0]);
                Assert.Equal(7, BaseOf(bases[0]).BaseHP);
                Assert.False(robot.Alive);
                Assert.Equal(0, enemy.EnemyManager.Instance.CurrentEnemyCounter);
                robot.Actor.Collide(bases[0], new Vector2(-1, 0));
                Assert.Equal(0, enemy.EnemyManager.Instance.CurrentEnemyCounter);
                Assert.Equal(0, invasion.GetTeamScore("Red"));

                // A red kill while red holds only its own base scores 100.
                SpawnRobot(game).Die(1000, players[0]);
                Assert.Equal(100, invasion.GetTeamScore("Red"));

                InvasionBase neutral = BaseOf(bases[1]);
                // Capture moves one step per 1.5 s firing. Positions 1 to 3 stay Neutral, and the
                // fourth firing gives red control and removes the timer.
                InvasionBase.BeginTiming(bases[1], players[0]);
                MBTimer capture = Timer(neutral, 1500);
                for (int step = 1; step <= 3; step++)
                {
                    Fire(capture);
                    Assert.Equal(step, neutral.CapturePosition);
                    Assert.Equal("Neutral", neutral.ControlingTeam);
                }
                Fire(capture);
                Assert.Equal("Red", neutral.ControlingTeam);
                Assert.DoesNotContain(capture, Timers.All);
                TestGame.Run(0.05f);
                // With two bases held, the next red kill scores 200, taking red from 100 to 300.
                Assert.Equal(2, invasion.GetNumControlledBases("Red"));
                SpawnRobot(game).Die(1000, players[1]);
                Assert.Equal(300, invasion.GetTeamScore("Red"));

                // A captured neutral base goes back to Neutral after a 15 s timer, leaving red
                // with one base again.
                MBTimer neutralAgain = Timer(neutral, 15000);
                Fire(neutralAgain);
                Assert.Equal("Neutral", neutral.ControlingTeam);
                Assert.DoesNotContain(neutralAgain, Timers.All);
                TestGame.Run(0.05f);
                Assert.Equal(1, invasion.GetNumControlledBases("Red"));

                // Four steps on blue's base, a stop, a new start and one more step leave the blue
                // flag on frame 4 and blue with no bases. A blue kill still scores 100.
                InvasionBase.BeginTiming(bases[2], players[0]);
                for (int step = 0; step < 4; step++)
                    Fire(Timer(BaseOf(bases[2]), 1500));
                InvasionBase.StopTiming(bases[2], players[0]);
                InvasionBase.BeginTiming(bases[2], players[0]);
                Fire(Timer(BaseOf(bases[2]), 1500));
                Assert.Equal(4, TorqueObjectDatabase.Instance.FindObject<T2DAnimatedSprite>("BlueBaseFlag").CurrentFrame);
                TestGame.Run(0.05f);
                Assert.Equal(0, invasion.GetNumControlledBases("Blue"));
                SpawnRobot(game).Die(1000, players[2]);
                Assert.Equal(100, invasion.GetTeamScore("Blue"));

                // From 8600, a red kill ends the match, but only on the next frame, not at the
                // kill itself.
                invasion.UpdateTeamScore("Red", 8600);
                SpawnRobot(game).Die(1000, players[0]);
                Assert.False(game.CurrentMode.GameOver);
                TestGame.Run(0.05f);
                Assert.True(game.CurrentMode.GameOver);
                Assert.Contains(RedWins, TestGame.VisibleArt(Overlay));
            }
            finally
            {
                End();
            }
        }

        [Fact]
        public void InvasionBunkerDestroyedByRobotsGivesTheOtherTeamTheWin()
        {
            Game game = StartInvasion(out T2DAnimatedSprite[] bases, out _);
            try
            {
                // Eight robots destroy the blue base and turn off its collisions, but the match
                // goes on until red's score of 9000 ends it. After the end, the spawn timers are
                // gone.
                for (int hit = 0; hit < 8; hit++)
                    Reach(SpawnRobot(game), bases[2]);
                Assert.True(BaseOf(bases[2]).Destroyed);
                Assert.False(bases[2].CollisionsEnabled);
                Assert.False(game.CurrentMode.GameOver);
                GameplayLogic.InvasionGame.Instance.UpdateTeamScore("Red", 9000);
                TestGame.Run(0.05f);
                Assert.True(game.CurrentMode.GameOver);
                Assert.Contains(RedWins, TestGame.VisibleArt(Overlay));
                Assert.DoesNotContain(BlueWins, TestGame.VisibleArt(Overlay));
                Assert.Empty(Timers.All.Where(t => t.ElapsedHandler.Target == enemy.EnemyManager.Instance));
            }
            finally
            {
                End();
            }
        }

        [Fact]
        public void AnInvasionWonBeforeTheStartStaysWon()
        {
            Game game = StartInvasion(out _, out _);
            try
            {
                // The start timer is taken before the win, so it can fire afterwards. It must
                // neither reopen the match nor reset red's 9000.
                MBTimer start = Timer(game.CurrentMode, 10000);
                GameplayLogic.InvasionGame.Instance.UpdateTeamScore("Red", 9000);
                TestGame.Run(0.05f);
                Assert.True(game.CurrentMode.GameOver);
                Fire(start);
                Assert.True(game.CurrentMode.GameOver);
                Assert.Equal(9000, GameplayLogic.InvasionGame.Instance.GetTeamScore("Red"));
            }
            finally
            {
                End();
            }
        }

        [Fact]
        public void RobotsWalkTheirWayClimbLaddersWrapAtTheEdgesAndDieAtAPlayersHand()
        {
            Game game = StartInvasion(out _, out T2DAnimatedSprite[] players);
            try
            {
                BelraDor.Enemy.MBBaseEnemy robot = SpawnRobot(game);
                // The new robot is in the air, so its first two frames play the "fall" state.
                for (int tick = 0; tick < 2; tick++)
                {
                    TestGame.Run(1.0f / 60.0f);
                    Assert.Equal("fall", robot.AnimationManager.CurrentState.StateName);
                }
                // A floor 10 units below the robot. After landing, half a second walks it 4 to 6
                // units in its direction, and it is flipped when it goes left.
                T2DSceneObject floor = Fixtures.Floor(0, robot.Actor.Position.Y + 10);
                TorqueObjectDatabase.Instance.Register(floor);
                Fixtures.Land(robot.Actor, floor);
                float x = robot.Actor.Position.X;
                TestGame.Run(0.5f);
                Assert.True(robot.OnGround);
                Assert.InRange((robot.Actor.Position.X - x) * (robot.GoRight ? 1 : -1), 4.0f, 6.0f);
                Assert.Equal(!robot.GoRight, robot.Actor.FlipX);

                T2DSceneObject ladder = new T2DSceneObject();
                ladder.Components.Add(new GarageGames.Torque.PlatformerFramework.LadderComponent());
                TorqueObjectDatabase.Instance.Register(ladder);
                // Touching a ladder leaves the ladder component enabled.
                robot.Actor.Collide(ladder, new Vector2(-1, 0));
                Assert.True(ladder.Components.FindComponent<GarageGames.Torque.PlatformerFramework.LadderComponent>().Enabled);

                // A robot 5 units past ArenaEnd is at ArenaStart after one frame.
                robot.Actor.Position = new Vector2(ArenaPlatform.Arena.ArenaEnd + 5, robot.Actor.Position.Y);
                TestGame.Run(1.0f / 60.0f);
                Assert.Equal(ArenaPlatform.Arena.ArenaStart, robot.Actor.Position.X, 0);

                // The hand kills only while its player attacks. Entering before doAttack leaves
                // the robot alive. Entering after doAttack and one frame kills it and scores 100
                // for blue.
                PlayerTriggerComponent hand = new PlayerTriggerComponent();
                players[2].Components.Add(hand);
                hand.Enter(robot.Actor);
                Assert.True(robot.Alive);
                P(players[2]).doAttack(false);
                TestGame.Run(1.0f / 60.0f);
                hand.Enter(robot.Actor);
                Assert.False(robot.Alive);
                Assert.Equal(100, GameplayLogic.InvasionGame.Instance.GetTeamScore("Blue"));
            }
            finally
            {
                End();
            }
        }

        [Fact]
        public void CaptureTheFlagCountsAFlagBroughtToItsTeamsTriggerAndThreeWin()
        {
            List<TorqueObject> scene = Fixtures.Match(out T2DAnimatedSprite[] players);
            T2DSceneObject redGoal = new T2DSceneObject();
            BelraDor.OtherObjects.FlagCaptureTrigger goal = new BelraDor.OtherObjects.FlagCaptureTrigger();
            goal.TeamColor = "Red";
            redGoal.Components.Add(goal);
            PickupObjects.FlagObject flag = new PickupObjects.FlagObject();
            flag.ExplodeAnim = Fixtures.Anim("flagExplode");
            flag.SpawnAnim = Fixtures.Anim("flagSpawn", 2);
            PickupObjects.PickupTriggerComponent pickup = new PickupObjects.PickupTriggerComponent();
            T2DAnimatedSprite flagSprite = Sprite("Flag", 0, flag, pickup);
            scene.Add(redGoal);
            scene.Add(flagSprite);
            Game game = StartMode(3, scene);
            try
            {
                MBBasePlayer red = P(players[0]), blue = P(players[2]);
                // Blue carrying the flag into red's goal counts nothing, and blue then drops the
                // flag.
                blue.CanDoSpecial = true;
                pickup.Enter(players[2]);
                goal.Enter(players[2]);
                Assert.True(blue.HoldingFlag);
                Assert.Equal(0, goal.CaptureCount);
                blue.DropObject();
                // Each red capture takes the flag off the player, unmounts it and plays its
                // explode animation, and the count goes 1, 2, 3. A second passes before the next
                // pickup, and the third capture ends the match in red's favour.
                for (int capture = 1; capture <= 3; capture++)
                {
                    Assert.False(game.CurrentMode.GameOver);
                    red.CanDoSpecial = true;
                    pickup.Enter(players[0]);
                    Assert.True(red.HoldingFlag);
                    goal.Enter(players[0]);
                    Assert.False(red.HoldingFlag);
                    Assert.False(flagSprite.IsMounted);
                    Assert.Same(flag.ExplodeAnim, flagSprite.AnimationData);
                    Assert.Equal(capture, goal.CaptureCount);
                    TestGame.Run(1.0f);
                }
                Assert.True(game.CurrentMode.GameOver);
                Assert.Contains(RedWins, TestGame.VisibleArt(Overlay));

                // Starting Deathmatch must clear the private static _redScore left over from the
                // captures. It is read through reflection because it is not public.
                StartMode(2, Fixtures.Match(out _));
                TestGame.Run(0.1f);
                Assert.False(game.CurrentMode.GameOver);
                Assert.Equal(0, typeof(GameplayLogic.BaseGame).GetField("_redScore", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            }
            finally
            {
                End();
            }
        }

        [Fact]
        public void DeathmatchKillsScoreForTheKillersTeamAndTwentyFiveWin()
        {
            Game game = StartMode(2, Fixtures.Match(out T2DAnimatedSprite[] players));
            try
            {
                // players[0] and players[1] are red, and players[2] and players[3] are blue, as
                // Fixtures.Match orders them.
                MBBasePlayer redVictim = P(players[1]), blueVictim = P(players[3]);
                // Twenty-four red kills on one blue fighter, each followed by a respawn so it can
                // be killed again.
                for (int kill = 0; kill < 24; kill++)
                {
                    blueVictim.TakeDamage(100, players[0]);
                    blueVictim.Respawn();
                }
                // Here a red fighter kills its red teammate, and the match is still running
                // afterwards.
                redVictim.TakeDamage(100, players[0]);
                redVictim.Respawn();
                TestGame.Run(0.1f);
                Assert.False(game.CurrentMode.GameOver);

                blueVictim.TakeDamage(100, players[0]);
                TestGame.Run(0.1f);
                Assert.False(game.CurrentMode.GameOver);
                // One blue kill and two more red kills end the match, with red's win shown and
                // blue's not.
                redVictim.TakeDamage(100, players[2]);
                blueVictim.Respawn();
                blueVictim.TakeDamage(100, players[1]);
                P(players[2]).TakeDamage(100, players[1]);
                TestGame.Run(0.1f);
                Assert.True(game.CurrentMode.GameOver);
                Assert.Contains(RedWins, TestGame.VisibleArt(Overlay));
                Assert.DoesNotContain(BlueWins, TestGame.VisibleArt(Overlay));
            }
            finally
            {
                End();
            }
        }
    }
}
