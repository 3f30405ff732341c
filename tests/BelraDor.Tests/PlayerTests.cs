/*
 * Plays matches from the pads inside tests. Fight chooses fighters on the menu with keys, loads a
 * scene with a floor and six towers, posts raw pad events to InputManager and steps the game one
 * tick at a time. It also builds pickups and the reaper's objects. Start must come first: it goes
 * through Choose, loads the scene, begins the match with pad 0's A and lands every actor on the
 * floor. After that, Hold, Release, Stick and Tap post input and Tick advances the game. A posted
 * value stays in effect until another replaces it, so tests release what they hold, and End in a
 * finally restores the menu. PlayerTests covers joining, pad handling, rumble, disconnect pauses
 * and the level's edges.
 */
using System.Collections.Generic;
using System.Linq;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Assert = Xunit.Assert;

namespace BelraDor.Tests
{
    /// <summary>A match played from the pads: the menu's choices, the pads' sticks and buttons.</summary>
    internal static class Fight
    {
        /// <summary>
        /// Short names for the four face buttons, used as button codes for every pad.
        /// </summary>
        public const GamepadInputCode A = GamepadInputCode.BUTTON_A, B = GamepadInputCode.BUTTON_B,
            X = GamepadInputCode.BUTTON_X, Y = GamepadInputCode.BUTTON_Y;

        public static MBBasePlayer P(T2DSceneObject sprite) { return sprite.Components.FindComponent<MBBasePlayer>(); }

        /// <summary>
        /// Tests compare this name with state names such as "clash", "damage", "transform" and
        /// "special".
        /// </summary>
        public static string State(T2DSceneObject sprite) { return P(sprite).AnimationManager.CurrentState.StateName; }

        /// <summary>Picks the fighters of player one and two (4: the computer) in the menu.</summary>
        public static GUI.OptionsScreen Choose(int p1, int p2)
        {
            GUI.OptionsScreen menu = TestGame.Menu();
            // Trial mode is off while navigating the menu and is set back to true in finally, even
            // if a key press throws.
            Guide.IsTrialMode = false;
            try
            {
                // Right steps player one's choice until it equals p1, Down moves to player two's
                // choice and Right steps it to p2, then B confirms.
                TestGame.Key(Keys.A);
                while (menu.GetPlayer1ID() != p1)
                    TestGame.Key(Keys.Right);
                TestGame.Key(Keys.Down);
                while (menu.GetPlayer2ID() != p2)
                    TestGame.Key(Keys.Right);
                TestGame.Key(Keys.B);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
            return menu;
        }

        /// <summary>
        /// Starts Castle Bomb from pad 0 with this scene, a floor and three towers a side (red at
        /// -350..-250, blue at 250..350); the first fighter is player one.
        /// </summary>
        public static Game Start(List<TorqueObject> scene, int p2 = 4)
        {
            Choose(0, p2);
            // Named "Floor" so Land can find it by name later.
            T2DSceneObject floor = Fixtures.Floor(0, 20);
            floor.Name = "Floor";
            scene.Add(floor);
            // Builds three towers per team, 50 units apart: red at -350, -300, -250 and blue at
            // 250, 300, 350.
            for (int id = 0; id < 3; id++)
                scene.AddRange(new[] { Tower("Red", id, -350 + 50 * id), Tower("Blue", id, 250 + 50 * id) });
            TestGame.Scene(scene.ToArray());
            // Up then pad 0's A leave the menu and begin the match with the loaded scene.
            TestGame.Key(Keys.Up);
            TestGame.Press(0, GamepadInputCode.BUTTON_A);
            // Every object with an ActorComponent, such as fighters and pickups, starts standing
            // on the floor.
            foreach (T2DSceneObject obj in scene.OfType<T2DSceneObject>().Where(o => o.Components.FindComponent<GarageGames.Torque.PlatformerFramework.ActorComponent>() != null))
                Fixtures.Land(obj, floor);
            return TestGame.Instance;
        }

        private static T2DAnimatedSprite Tower(string team, int id, float x)
        {
            T2DAnimatedSprite tower = LevelTests.Tower(team, id);
            tower.Position = new Vector2(x, 0);
            return tower;
        }

        /// <summary>Ends the match and gives the menu back its first choices.</summary>
        public static void End()
        {
            // Picking player one 0 against the computer (4) leaves the match for the menu in its
            // first state.
            Choose(0, 4);
        }

        /// <summary>
        /// A posted 1.0 counts as held until Release posts 0.0 for the same pad and code.
        /// </summary>
        public static void Hold(int pad, GamepadInputCode code) { InputManager.Instance.PostEvent(pad, (int)code, 1.0f); }

        public static void Release(int pad, GamepadInputCode code) { InputManager.Instance.PostEvent(pad, (int)code, 0.0f); }

        /// <summary>
        /// Values are posted as given; tests use x from -1 (left) to 1 (right), and y -1 together
        /// with A to drop through the floor.
        /// </summary>
        public static void Stick(int pad, float x, float y)
        {
            InputManager.Instance.PostEvent(pad, (int)GamepadInputCode.LeftThumbX, x);
            InputManager.Instance.PostEvent(pad, (int)GamepadInputCode.LeftThumbY, y);
        }

        /// <summary>Presses and releases a button over two ticks.</summary>
        public static void Tap(int pad, GamepadInputCode code)
        {
            // The button counts as down for exactly one tick, so a single press is seen once.
            // Tests counting ticks must include the two that Tap spends.
            Hold(pad, code);
            Tick();
            Release(pad, code);
            Tick();
        }

        public static void Tick(int ticks = 1)
        {
            // A count of zero or less steps nothing.
            for (int i = 0; i < ticks; i++)
                TestGame.Instance.Tick();
        }

        public static void Land(T2DSceneObject actor)
        {
            // Looks up the "Floor" object added by Start, so it is only useful once a match has
            // begun.
            Fixtures.Land(actor, TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("Floor"));
        }

        /// <summary>The computer players stand still, as the referee holds them before a match.</summary>
        public static void HoldComputers()
        {
            // Players is filled when the match starts, so this must follow Start; only computer
            // controllers are locked.
            foreach (MBAIController ai in TestGame.Instance.Players.OfType<MBAIController>())
                ai.MovementLock = true;
        }

        /// <summary>A pickup as a scene holds it: a sprite with the pickup and its trigger.</summary>
        public static T2DAnimatedSprite Pickup(PickupObjects.PickupObject pickup, float x)
        {
            // An 8 by 8 sprite at floor height (y 0), carrying both the pickup and its trigger
            // component.
            T2DAnimatedSprite sprite = new T2DAnimatedSprite();
            sprite.AnimationData = Fixtures.Anim("pickup");
            sprite.Size = new Vector2(8, 8);
            sprite.Position = new Vector2(x, 0);
            sprite.Components.Add(pickup);
            sprite.Components.Add(new PickupObjects.PickupTriggerComponent());
            return sprite;
        }

        public static T2DAnimatedSprite Bomb(float x) { return Pickup(new PickupObjects.ExplodeTossObject(), x); }

        /// <summary>
        /// Once taken, the type becomes the fighter's PlayerType: 1 gives the heavy knight, 2 the
        /// head shield.
        /// </summary>
        public static T2DAnimatedSprite Weapon(int type, float x) { return Pickup(new PickupObjects.WeaponPickup { WeaponType = type }, x); }

        /// <summary>The reaper who carries a fallen fighter home, its head and its warp points.</summary>
        public static List<TorqueObject> Reaper()
        {
            // The two warp points sit above and below the field by name; the reaper itself moves
            // through ReaperMovement.
            T2DSceneObject top = new T2DSceneObject { Name = "ReaperWarpCenterTop", Position = new Vector2(0, -200) };
            T2DSceneObject center = new T2DSceneObject { Name = "ReaperWarpCenter", Position = new Vector2(0, 100) };
            T2DSceneObject reaper = new T2DSceneObject { Name = "Reaper" };
            reaper.Components.Add(new Items.ReaperMovement());
            return new List<TorqueObject> { top, center, new T2DSceneObject { Name = "ReaperHead" }, reaper };
        }

        /// <summary>The engine's part: the fighter enters the pickup's trigger.</summary>
        public static void Enter(T2DSceneObject pickup, T2DSceneObject fighter)
        {
            pickup.Components.FindComponent<PickupObjects.PickupTriggerComponent>().Enter(fighter);
        }

        /// <summary>The fighter on this pad walks into the pickup with the button held (B: a bomb, Y: a weapon).</summary>
        public static void Take(int pad, GamepadInputCode button, T2DSceneObject pickup, T2DSceneObject fighter)
        {
            // The button is down for one tick before the fighter enters, so the pickup sees it
            // held. It is released without a tick, so the next tick reads it as up.
            Hold(pad, button);
            Tick();
            Enter(pickup, fighter);
            Release(pad, button);
        }
    }

    public class PlayerTests
    {
        /// <summary>
        /// Forwards to Fight.P, which looks up the sprite's MBBasePlayer component.
        /// </summary>
        private static MBBasePlayer P(T2DSceneObject sprite) { return Fight.P(sprite); }

        /// <summary>
        /// The play screen holds one scene view in a one-player match and two in split screen.
        /// </summary>
        private static List<GUISceneview> Views(Game game) { return game.PlayScreen.Children.OfType<GUISceneview>().ToList(); }

        [Fact]
        public void JoiningAMatchGivesEachFighterItsControllerClassShieldAndCamera()
        {
            Game game = Fight.Start(Fixtures.Match(out T2DAnimatedSprite[] players));
            try
            {
                Assert.Equal(4, game.Players.Count);
                Assert.IsNotType<MBAIController>(game.Players[0]);
                Assert.All(game.Players.Skip(1), c => Assert.IsType<MBAIController>(c));
                // Fighters follow scene order: a red knight and a red trooper, then two blue
                // fighters. Player one starts with 10 health and the others with 7.
                Assert.Equal(new[] { "RED_KNI", "RED_TRJ", "BLUE_GMN", "BLUE_VIK" }, players.Select(p => P(p).PlayerName));
                Assert.Equal(new[] { 10f, 7f, 7f, 7f }, players.Select(p => P(p).Health));
                MBBasePlayer red = P(players[1]);
                Assert.Equal((0, 15f, 2f, 65f, 140f), (red.PlayerType, red.AttackRange, red.Strength, red.MaxMoveSpeed, red.JumpForce));
                Assert.Equal("RED_TRJ_BASE_IDL", red.IdleAnim.Name);
                // Every fighter carries a head shield mounted on it, with its platform off until
                // raised.
                Assert.Same(players[1], red.HeadShield.SceneObject.MountedTo);
                Assert.False(red.HeadShield.PlatformEnabled);
                GUISceneview view = Assert.Single(Views(game));
                // A single full 1280 by 720 view whose camera shows 200 by 112.5, the same 16:9
                // ratio.
                Assert.Equal((new Vector2(1280, 720), new Vector2(200, 112.5f)), (view.Size, view.Camera.Extent));

                // Starting again with player two human gives split screen: two 1024 by 360 views,
                // stacked and offset, and the third fighter on pad 1.
                game = Fight.Start(Fixtures.Match(out players), 2);
                Assert.True(game.bTwoPlayerMode);
                Assert.IsNotType<MBAIController>(game.Players[2]);
                Assert.Equal(new[] { new Vector2(64, 0), new Vector2(192, 360) }, Views(game).Select(v => v.Position));
                Assert.All(Views(game), v => Assert.Equal(new Vector2(1024, 360), v.Size));
                Fight.Hold(1, Fight.A);
                Fight.Tick(2);
                Fight.Release(1, Fight.A);
                // Pad 1's A lifts only its own fighter; player one stays on the ground.
                Assert.True(players[2].Physics.VelocityY < 0);
                Assert.True(P(players[0]).OnGround);
            }
            finally
            {
                Fight.End();
            }
        }

        [Fact]
        public void ThePadRunsJumpsDropsAndActsOncePerPress()
        {
            Fight.Start(Fixtures.Match(out T2DAnimatedSprite[] players));
            T2DAnimatedSprite me = players[0];
            MBBasePlayer p = P(me);
            try
            {
                // Y speed is seeded at 20 to show that the stick's x leaves it alone.
                p.MoveSpeed = new Vector2(0, 20);
                Fight.Stick(0, 0.5f, 0);
                Fight.Tick(2);
                // Half stick gives half of top speed: 0.5 times 65 is 32.5.
                Assert.Equal(32.5f, me.Physics.VelocityX);
                Assert.Equal(20f, p.MoveSpeed.Y);
                // Down with A drops through the floor instead of jumping, so the fighter leaves
                // the ground without moving upward.
                Fight.Stick(0, 0.5f, -1);
                Fight.Hold(0, Fight.A);
                Fight.Tick(2);
                Fight.Release(0, Fight.A);
                Assert.False(p.OnGround);
                Assert.True(me.Physics.VelocityY >= 0);

                Fight.Tick();
                Fight.Land(me);
                Fight.Stick(0, 0.5f, 0);
                Fight.Hold(0, Fight.A);
                Fight.Tick(2);
                // A jump from the ground sets vertical velocity straight to -140, upward.
                Assert.Equal(-140f, me.Physics.VelocityY);
                Fight.Stick(0, 1, 0.8f);
                Fight.Tick(2);
                // In the air, full stick leaves the horizontal speed at 32.5, while the stick's y
                // of 0.8 is stored as VerticalThreshold.
                Assert.Equal(32.5f, p.MoveSpeed.X);
                Assert.Equal(0.8f, p.VerticalThreshold);

                Fight.Hold(0, Fight.X);
                Fight.Hold(0, Fight.B);
                Fight.Hold(0, Fight.Y);
                Fight.Tick(2);
                // Each held button arms its action once. Releasing B and Y clears their flags on
                // the next tick. Holding X for 40 more ticks neither rearms the attack nor leaves
                // the fighter attacking.
                Assert.True(p.CanAttack);
                Assert.True(p.CanDoSpecial && p.CanDoWeaponSwap);
                Fight.Release(0, Fight.B);
                Fight.Release(0, Fight.Y);
                Fight.Tick();
                Assert.False(p.CanDoSpecial || p.CanDoWeaponSwap);
                Fight.Tick(40);
                Assert.False(p.CanAttack);
                Assert.NotEqual("attack", Fight.State(me));
            }
            finally
            {
                // Clears the stick and every button still held, so no input outlives the test.
                Fight.Stick(0, 0, 0);
                Fight.Release(0, Fight.A);
                Fight.Release(0, Fight.X);
                Fight.End();
            }
        }

        /// <summary>
        /// A human pad's controller as the test sees it: whether it rumbles, and a pad that had been
        /// plugged in (this machine has none, so from then on it reads as pulled out).
        /// </summary>
        private class Pad : MBBaseController
        {
            /// <summary>
            /// Binds the controller to the given pad index.
            /// </summary>
            public Pad(int pad) { Initialize(pad); }

            public bool Rumbling { get { return _isVibrating; } }

            /// <summary>
            /// Marks the pad as connected. Since no pad is attached, the next update reads it as
            /// pulled out.
            /// </summary>
            public void WasConnected() { _bConnected = true; }
        }

        /// <summary>
        /// Paths of the GUI art currently visible, such as the per-player pause banners.
        /// </summary>
        private static List<string> Banners() { return TestGame.VisibleArt((TorqueFolder)GUI.MBGUI.Instance.GUI); }

        [Fact]
        public void RumbleLastsItsTicksAndAPulledPadPausesWithItsBannerUntilAOrB()
        {
            Game game = Fight.Start(Fixtures.Match(out T2DAnimatedSprite[] players));
            try
            {
                Pad pad = new Pad(0);
                // Strength 1 for 3 ticks: still rumbling after two ticks, stopped after the third.
                pad.SetVibrate(1, 3);
                Fight.Tick(2);
                Assert.True(pad.Rumbling);
                Fight.Tick();
                Assert.False(pad.Rumbling);
                pad.SetVibrate(1, 100);
                // Reloading the level stops a rumble that still has ticks left.
                game.ReloadLevel();
                Assert.False(pad.Rumbling);

                Pad pulled = new Pad(0);
                pulled.WasConnected();
                // A pulled pad pauses the game on the next tick and shows that pad's banner.
                Fight.Tick();
                Assert.True(game._paused);
                Assert.Equal(new[] { "data\\images\\GUI\\Player1Pause.png" }, Banners());
                GameplayLogic.BaseGame mode = game.CurrentMode;
                // A on the pulled pad resumes with a new mode object and hides the banner. On pad
                // 1, B instead quits to the options screen and leaves no game running.
                TestGame.Press(0, Fight.A);
                Assert.NotSame(mode, game.CurrentMode);
                Assert.False(game._paused);
                Assert.Empty(Banners());

                pulled = new Pad(1);
                pulled.WasConnected();
                Fight.Tick();
                Assert.Equal(new[] { "data\\images\\GUI\\Player2Pause.png" }, Banners());
                TestGame.Press(1, Fight.B);
                Assert.False(game._paused || game.IsGameActive());
                Assert.Same(game.OptionsScreen, GUICanvas.Instance.ContentControl);
            }
            finally
            {
                // Fresh maps for pads 0 and 1 over the paused pad's, which would still take A and B.
                Fight.Start(Fixtures.Match(out players), 2);
                Fight.End();
            }
        }

        /// <summary>Reads the settings with the level loop on or off, as a settings file saying so would give.</summary>
        private static void LevelLoop(bool on)
        {
            string original = System.IO.File.ReadAllText("MBSettings.xml");
            // bool's text is "True" or "False", matching the file's own casing. If the file lacks
            // the exact "<EnableLevelLoop>True<" text, nothing changes.
            System.IO.File.WriteAllText("MBSettings.xml", original.Replace("<EnableLevelLoop>True<", "<EnableLevelLoop>" + on + "<"));
            try
            {
                // Only the values read here change; the file is restored in finally, so only the
                // in-memory setting differs.
                MBConfig.ConfigGame.GetXmlValues();
            }
            finally
            {
                System.IO.File.WriteAllText("MBSettings.xml", original);
            }
        }

        [Fact]
        public void PastTheEdgeAFighterWrapsOrIsHeldBelowTheFloorItComesBackAndTheCameraSteps()
        {
            List<TorqueObject> scene = Fixtures.Match(out T2DAnimatedSprite[] players);
            // Starts player one 10 units inside the right edge, which is 400.
            players[0].Position = new Vector2(390, 0);
            Game game = Fight.Start(scene);
            T2DSceneCamera camera = Assert.Single(Views(game)).Camera;
            T2DAnimatedSprite me = players[0];
            try
            {
                Fight.Tick();
                // The camera steps between fixed x positions rather than following: 300 near the
                // right edge, -300 after the wrap.
                Assert.Equal(300f, camera.Position.X);
                Fight.Stick(0, 1, 0);
                // Walks right for at most 30 ticks, stopping as soon as x turns negative; the
                // fighter should appear again just inside the left edge, -400 to -395.
                for (int i = 0; i < 30 && me.Position.X > 0; i++)
                    Fight.Tick();
                Assert.InRange(me.Position.X, -400, -395);
                Assert.Equal(-300f, camera.Position.X);

                // With the loop off, pushing left for 5 ticks holds the fighter at the edge, at
                // most 2 units past it.
                LevelLoop(false);
                Fight.Stick(0, -1, 0);
                Fight.Tick(5);
                Assert.InRange(me.Position.X, -402, -400);
                LevelLoop(true);

                // Drops through the floor, then ticks while y stays at or below 0, for at most
                // 1200 ticks. The fighter should come back above the floor at y -100 to -99.
                Fight.Stick(0, 0, -1);
                Fight.Hold(0, Fight.A);
                Fight.Tick(2);
                Fight.Release(0, Fight.A);
                Fight.Stick(0, 0, 0);
                for (int i = 0; i < 1200 && me.Position.Y >= 0; i++)
                    Fight.Tick();
                Assert.InRange(me.Position.Y, -100, -99);
            }
            finally
            {
                // Rereads the restored settings file, so later tests see the loop on again.
                MBConfig.ConfigGame.GetXmlValues();
                Fight.Stick(0, 0, 0);
                Fight.End();
            }
        }
    }
}
