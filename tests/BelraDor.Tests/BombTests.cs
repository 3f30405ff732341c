/*
 * Checks the Castle Bomb items through the running game: picking up, tossing, throwing, exploding
 * and respawning bombs. Input comes from events posted for pad 0, followed by frames run with
 * TestGame. Bombs builds the scene pieces and the match. Start adds the player-support objects and
 * both castles to the given objects, goes to the menu, loads them as the scene and presses
 * through, so the human on pad 0 is TestGame's first player. Trigger overlaps are simulated by
 * calling PickupTriggerComponent.Enter directly, and each test finishes with TestGame.Menu, the
 * same call Start makes before loading.
 */
using System.Collections.Generic;
using System.Linq;
using BelraDor.Platforms;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.Platform;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PickupObjects;
using StructureObjects;
using Xunit;
using Assert = Xunit.Assert;

namespace BelraDor.Tests
{
    /// <summary>A Castle Bomb level's items, as its scene holds them, and the human player's hands on pad 0.</summary>
    internal static class Bombs
    {
        /// <summary>Two frames, so at least one engine tick runs.</summary>
        public const float Frame = 2.0f / 60.0f;

        /// <summary>An item as the scene places it: a sprite with the item component and its pickup trigger.</summary>
        public static T2DAnimatedSprite Item(PickupObject item, string name, float x, float y)
        {
            T2DAnimatedSprite sprite = new T2DAnimatedSprite();
            sprite.Name = name;
            sprite.Size = new Vector2(8, 8);
            sprite.Position = new Vector2(x, y);
            sprite.AnimationData = Fixtures.Anim("bombIdle");
            item.InAirAnim = Fixtures.Anim("bombAir", 2, true);
            item.ExplodeAnim = Fixtures.Anim("bombExplode");
            sprite.Components.Add(item);
            sprite.Components.Add(new PickupTriggerComponent());
            return sprite;
        }

        /// <summary>The scene's "TossBomb" template, which the referee and the stork clone.</summary>
        public static T2DAnimatedSprite TossTemplate()
        {
            // At (0, -300) the template sits far above the fighters, who stand near y 0.
            T2DAnimatedSprite template = Item(new ExplodeTossObject(), "TossBomb", 0, -300);
            template.IsTemplate = true;
            return template;
        }

        /// <summary>
        /// A bare named object whose only use is its name and position: a warp mark, or a bomb
        /// spawn point once a bombRespawn component is added.
        /// </summary>
        public static T2DSceneObject Marker(string name, float x, float y)
        {
            T2DSceneObject marker = new T2DSceneObject();
            marker.Name = name;
            marker.Position = new Vector2(x, y);
            return marker;
        }

        /// <summary>
        /// A 100 by 10 object carrying the given platform component, so items can be landed on it,
        /// as the FloatingPlatform ledge is.
        /// </summary>
        public static T2DSceneObject Platform(PlatformComponent platform, float x, float y)
        {
            T2DSceneObject obj = new T2DSceneObject();
            obj.Position = new Vector2(x, y);
            obj.Size = new Vector2(100, 10);
            obj.Components.Add(platform);
            return obj;
        }

        /// <summary>
        /// Builds on LevelTests.Tower and names its animation after team and id, for example
        /// "castleRed3", standing at y 50.
        /// </summary>
        public static T2DAnimatedSprite Tower(string team, int id, float x)
        {
            T2DAnimatedSprite sprite = LevelTests.Tower(team, id);
            sprite.AnimationData = Fixtures.Anim("castle" + team + id);
            sprite.Position = new Vector2(x, 50);
            return sprite;
        }

        /// <summary>Both castles, five towers each, far from the fighters, so the match does not end.</summary>
        public static List<TorqueObject> Castles()
        {
            List<TorqueObject> towers = new List<TorqueObject>();
            for (int id = 0; id < 5; id++)
            {
                // Towers are ten apart: red runs from -380 to -340 and blue from 340 to 380, since
                // id 4 gives -380 + 40 = -340 and 340 + 40 = 380.
                towers.Add(Tower("Red", id, -380 + id * 10));
                towers.Add(Tower("Blue", id, 340 + id * 10));
            }
            return towers;
        }

        /// <summary>A carrier (the referee, the stork) with its movement and its item spawn point.</summary>
        public static T2DAnimatedSprite Carrier(string name, TorqueComponent movement, float x, float y)
        {
            T2DAnimatedSprite sprite = new T2DAnimatedSprite();
            sprite.Name = name;
            sprite.Size = new Vector2(20, 20);
            sprite.Position = new Vector2(x, y);
            sprite.AnimationData = Fixtures.Anim(name + "Fly", 4, true);
            sprite.Components.Add(movement);
            sprite.Components.Add(new Items.ItemSpawnPoint());
            return sprite;
        }

        /// <summary>A locked-start level: the "TossBomb" template, the referee's marks and the referee.</summary>
        public static List<TorqueObject> Level(float refereeX)
        {
            List<TorqueObject> level = new List<TorqueObject> { TossTemplate() };
            level.Add(Marker("RefWarpCenter", 0, -100));
            level.Add(Marker("RefWarpRed", -300, -100));
            level.Add(Marker("RefWarpBlue", 300, -100));
            // The referee starts at refereeX, at the marks' height of -100.
            level.Add(Carrier("Referee", new Items.RefereeMovement(), refereeX, -100));
            return level;
        }

        /// <summary>The item a carrier or a fighter has mounted.</summary>
        public static T2DSceneObject Load(T2DSceneObject carrier)
        {
            // Searches every PickupObject the game tracks and returns the first scene object
            // mounted to the carrier, or null when none is.
            return TestGame.Instance.PickupObjects.Select(p => p.SceneObject).FirstOrDefault(o => o.MountedTo == carrier);
        }

        /// <summary>Runs until the tossed bomb comes down again.</summary>
        public static void Fall(T2DSceneObject bomb)
        {
            // Negative Y velocity is upward, so the loop stops at the top of the arc or after 300
            // frames, which is 300 × 2/60 = 10 seconds of game time.
            for (int i = 0; i < 300 && bomb.Physics.VelocityY < 0; i++)
                TestGame.Run(Frame);
        }

        /// <summary>Starts a Castle Bomb match with both castles from pad 0, so the first fighter is the human on pad 0.</summary>
        public static Game Start(params TorqueObject[] objects)
        {
            List<TorqueObject> scene = Fixtures.PlayerSupport();
            scene.AddRange(Castles());
            scene.AddRange(objects);
            TestGame.Menu();
            TestGame.Scene(scene.ToArray());
            TestGame.Key(Keys.Up);
            TestGame.Press(0, GamepadInputCode.BUTTON_A);
            Post(GamepadInputCode.LeftThumbX, 0);
            Post(GamepadInputCode.BUTTON_Y, 0);
            return TestGame.Instance;
        }

        public static void Post(GamepadInputCode code, float value)
        {
            // The input code's integer is the object id on pad 0; 1 presses a button and 0
            // releases it.
            InputManager.Instance.PostEvent(0, (int)code, value);
        }

        /// <summary>Pad 0's button held for a tick, the engine's trigger calls meanwhile, then released.</summary>
        public static void Button(GamepadInputCode code, params T2DSceneObject[] overlaps)
        {
            Post(code, 1);
            TestGame.Run(Frame);
            // The overlaps are entered after the press frame and before the release frame, while
            // the button is still down; the pickup test shows that the same Enter made before any
            // press picks nothing up.
            foreach (T2DSceneObject item in overlaps)
                Enter(item, Human);
            Post(code, 0);
            // The release frame lets the next Button call register as a fresh press.
            TestGame.Run(Frame);
        }

        /// <summary>The engine's part: the fighter overlaps the item's pickup trigger.</summary>
        public static void Enter(T2DSceneObject item, T2DSceneObject fighter)
        {
            item.Components.FindComponent<PickupTriggerComponent>().Enter(fighter);
        }

        /// <summary>The human picks the bomb up with the special and throws it with the next.</summary>
        public static void Arm(T2DSceneObject bomb)
        {
            Button(GamepadInputCode.BUTTON_B, bomb);
            Button(GamepadInputCode.BUTTON_B);
        }

        public static T2DAnimatedSprite Human
        {
            // Start begins from pad 0, so Players[0] is pad 0's controller, and the owner of its
            // player component is the fighter sprite.
            get { return (T2DAnimatedSprite)((MBBaseController)TestGame.Instance.Players[0]).GetPlayer().Owner; }
        }

        public static MBBasePlayer P(T2DSceneObject fighter) { return fighter.Components.FindComponent<MBBasePlayer>(); }

        public static PickupObject Of(T2DSceneObject item) { return item.Components.FindComponent<PickupObject>(); }
    }

    public class BombTests
    {
        [Fact]
        public void TheSpecialPicksUpABombOverlappingItsTrigger()
        {
            T2DAnimatedSprite red = Fixtures.Player("Red", -100), blue = Fixtures.Player("Blue", -90);
            T2DAnimatedSprite bomb = Bombs.Item(new ExplodeTossObject(), "bomb", -100, 0);
            T2DAnimatedSprite other = Bombs.Item(new ExplodeTossObject(), "other", -100, 0);
            WeaponPickup cleaver = new WeaponPickup();
            cleaver.WeaponType = MBConfig.ConfigGame.classHeavy;
            T2DAnimatedSprite weapon = Bombs.Item(cleaver, "cleaver", -90, 0);
            Game game = Bombs.Start(red, blue, bomb, other, weapon);
            MBBasePlayer p = Bombs.P(red);
            // Speed and jump are saved before the pickup because holding divides both by 1.4; a
            // speed of 140, for example, drops to 100.
            float speed = p.MaxMoveSpeed, jump = p.JumpForce;

            Bombs.Enter(bomb, red);
            Assert.False(p.HoldingObject);
            // Two bombs are entered during one press, but only bomb is taken and other stays
            // loose.
            Bombs.Button(GamepadInputCode.BUTTON_B, bomb, other);
            Assert.True(p.HoldingObject);
            Assert.Same(red, bomb.MountedTo);
            // Smaller Y is higher, so the held bomb rides above the fighter.
            Assert.True(bomb.Position.Y < red.Position.Y);
            Assert.True(Bombs.Of(bomb).IsHeld);
            Assert.Equal("Red", Bombs.Of(bomb).HolderTeam);
            Assert.Equal(speed / 1.4f, p.MaxMoveSpeed, 3);
            Assert.Equal(jump / 1.4f, p.JumpForce, 3);
            Assert.False(other.IsMounted);

            // prepareSpecial is called on the blue computer's controller in place of a button
            // press, so the Enter that follows counts as a pickup attempt.
            MBBaseController ai = (MBBaseController)game.Players[1];
            ai.prepareSpecial();
            Bombs.Enter(bomb, blue);
            // A bomb already mounted on red stays with red when blue overlaps it.
            Assert.Same(red, bomb.MountedTo);
            Assert.False(Bombs.P(blue).HoldingObject);

            // A weapon swap followed by entering the cleaver's trigger mounts the cleaver on blue
            // and turns blue into the heavy class.
            ai.prepareWeaponSwap();
            Bombs.Enter(weapon, blue);
            Assert.Same(blue, weapon.MountedTo);
            Assert.Equal(MBConfig.ConfigGame.classHeavy, Bombs.P(blue).PlayerType);
            ai.prepareSpecial();
            // Even with its special ready, the heavy blue fighter does not pick up the loose bomb.
            Bombs.Enter(other, blue);
            Assert.False(other.IsMounted);
            // A controller outlives its match and still ticks, so it goes back to the Base class, whose special kicks nothing.
            ai.prepareWeaponSwap();
            TestGame.Menu();
        }

        /// <summary>Tosses what the human holds after running the stick for a moment; returns it a frame later.</summary>
        private static PickupObject Toss(T2DSceneObject item, float stickX, float stickY = 0)
        {
            // The stick first runs at stickX, or at 1 when stickX is 0, for 0.1 s before it is set
            // to stickX for the throw, so even a centred toss follows a moment of movement.
            Bombs.Post(GamepadInputCode.LeftThumbX, stickX == 0 ? 1 : stickX);
            Bombs.Post(GamepadInputCode.LeftThumbY, stickY);
            TestGame.Run(0.1f);
            Bombs.Post(GamepadInputCode.LeftThumbX, stickX);
            Bombs.Button(GamepadInputCode.BUTTON_B, item);
            Bombs.Button(GamepadInputCode.BUTTON_B);
            // Both axes are zeroed afterward, so the next toss or frame starts with the stick
            // centred.
            Bombs.Post(GamepadInputCode.LeftThumbX, 0);
            Bombs.Post(GamepadInputCode.LeftThumbY, 0);
            return Bombs.Of(item);
        }

        [Fact]
        public void TheSpecialTossesBombsAndThrowsProjectilesWhichExplodeWhenArmed()
        {
            T2DAnimatedSprite red = Fixtures.Player("Red", -100);
            T2DAnimatedSprite bomb = Bombs.Item(new ExplodeTossObject(), "bomb", -100, 0);
            T2DAnimatedSprite projectile = Bombs.Item(new ExplodingProjectile(), "projectile", -100, 0);
            T2DSceneObject floor = Fixtures.Floor(0, 20), ledge = Bombs.Platform(new FloatingPlatform(), -100, -40);
            Bombs.Start(red, bomb, projectile, floor, ledge);
            Fixtures.Land(red, floor);

            // A stick of -1 tosses the bomb left and upward and arms it on release.
            PickupObject toss = Toss(bomb, -1);
            Assert.False(toss.IsHeld);
            Assert.True(toss.CanExplode);
            Assert.False(toss.TossedRight);
            Assert.True(bomb.Physics.VelocityX < 0 && bomb.Physics.VelocityY < 0);
            // A centred stick at the throw gives zero X velocity, even though the stick ran right
            // first.
            Toss(bomb, 0);
            Assert.Equal(0, bomb.Physics.VelocityX);
            Toss(bomb, 1);
            Assert.True(toss.TossedRight);
            Assert.True(bomb.Physics.VelocityX > 0);

            // A stick of (1, 1) still throws the projectile right and upward, but unlike the bomb
            // it is not armed when thrown.
            PickupObject thrown = Toss(projectile, 1, 1);
            Assert.True(projectile.Physics.VelocityX > 0 && projectile.Physics.VelocityY < 0);
            Assert.False(thrown.CanExplode);
            // The projectile arms only after 320 ms of real time have passed and a frame has run.
            System.Threading.Thread.Sleep(320);
            TestGame.Run(Bombs.Frame);
            Assert.True(thrown.CanExplode);
            // Once armed, the projectile explodes on the frame after landing and stays at the x
            // where it landed.
            Fixtures.Land(projectile, floor);
            float x = projectile.Position.X;
            TestGame.Run(Bombs.Frame);
            Assert.True(thrown.IsExploding);
            Assert.Equal(x, projectile.Position.X);

            // On the floating ledge, the bomb last tossed right keeps sliding right without
            // exploding; landing on the floor then sets it off.
            Fixtures.Land(bomb, ledge);
            x = bomb.Position.X;
            TestGame.Run(0.1f);
            Assert.True(toss.MoveSpeed.X > 0 && bomb.Position.X > x);
            Assert.False(toss.IsExploding);
            Fixtures.Land(bomb, floor);
            TestGame.Run(Bombs.Frame);
            Assert.True(toss.IsExploding);
            TestGame.Menu();
        }

        [Fact]
        public void AnExplosionBlastsThePlayersInRangeAndTheBombRespawnsAtASpawnPoint()
        {
            T2DAnimatedSprite red = Fixtures.Player("Red", -100), blue = Fixtures.Player("Blue", 150);
            T2DAnimatedSprite bomb = Bombs.Item(new ExplodeTossObject(), "bomb", -100, 0);
            T2DSceneObject floor = Fixtures.Floor(0, 20), spawn = Bombs.Marker("spawn", 50, -30);
            spawn.Components.Add(new bombRespawn());
            Bombs.Start(red, blue, bomb, floor, spawn);
            Fixtures.Land(red, floor);
            PickupObject pickup = Bombs.Of(bomb);

            // Arm picks the bomb up at red's x of -100 and throws it, and landing it on the floor
            // sets off the explosion on the next frame.
            Bombs.Arm(bomb);
            Fixtures.Land(bomb, floor);
            TestGame.Run(Bombs.Frame);
            Assert.True(pickup.IsExploding);
            // The blast grows the bomb from its 8 by 8 item size to 30 by 30, stops it and turns
            // its collisions off; all of this is undone when it respawns.
            Assert.Equal(new Vector2(30, 30), bomb.Size);
            Assert.Equal(Vector2.Zero, bomb.Physics.Velocity);
            Assert.False(bomb.CollisionsEnabled);
            Assert.Same(pickup.ExplodeAnim, bomb.AnimationData);
            Assert.True(bomb.IsAnimationPlaying);
            Assert.Equal(1, BelraDor.GUI.CameraMgr.GetCamera(0).ShakeMagnitude);
            Assert.Equal(7, Bombs.P(red).Health);
            // Red, standing where the bomb was thrown, is knocked upward.
            Assert.True(red.Physics.VelocityY < 0);
            Assert.Equal(7, Bombs.P(blue).Health);

            // Half a second later the explosion is over, and the bomb is back, registered and
            // loose, at the only marker's (50, -30).
            TestGame.Run(0.5f);
            Assert.False(pickup.IsExploding);
            Assert.Equal(spawn.Position, bomb.Position);
            Assert.Equal(new Vector2(8, 8), bomb.Size);
            Assert.True(bomb.CollisionsEnabled);
            Assert.False(pickup.IsHeld);
            Assert.True(bomb.IsRegistered);
            TestGame.Menu();
        }

        [Fact]
        public void AKickOrATornadoThrowsALooseBombAwayFromIt()
        {
            T2DAnimatedSprite red = Fixtures.Player("Red", -100);
            T2DAnimatedSprite near = Bombs.Item(new ExplodeTossObject(), "near", -90, 0);
            WeaponPickup cleaver = new WeaponPickup();
            cleaver.WeaponType = MBConfig.ConfigGame.classHeavy;
            T2DAnimatedSprite weapon = Bombs.Item(cleaver, "cleaver", -100, 0);
            // Thirteen loose bombs at y -90 run from x -180 to 180 in steps of 30, since -180 + 12
            // × 30 = 180.
            List<T2DAnimatedSprite> row = Enumerable.Range(0, 13).Select(i => Bombs.Item(new ExplodeTossObject(), "row" + i, -180 + i * 30, -90)).ToList();
            T2DSceneObject floor = Fixtures.Floor(0, 20);
            Bombs.Start(row.Concat(new TorqueObject[] { red, near, weapon, floor }).ToArray());
            foreach (T2DSceneObject actor in row.Concat(new[] { red, near }))
                Fixtures.Land(actor, floor);

            // Y with the cleaver's trigger entered swaps the human to the heavy class, and after
            // 0.7 s the B special sends the bomb at -90, ten units to the right, off right and
            // upward.
            Bombs.Button(GamepadInputCode.BUTTON_Y, weapon);
            TestGame.Run(0.7f);
            Bombs.Button(GamepadInputCode.BUTTON_B);
            Assert.True(near.Physics.VelocityX > 0 && near.Physics.VelocityY < 0);

            T2DAnimatedSprite tornado = new T2DAnimatedSprite();
            tornado.AnimationData = Fixtures.Anim("tornado", 4, true);
            tornado.Components.Add(new EnvEffects.TornadoObject());
            TorqueObjectDatabase.Instance.Register(tornado);
            // Frames run until any bomb in the row starts rising, for at most 30 frames.
            for (int i = 0; i < 30 && row.All(b => b.Physics.VelocityY == 0); i++)
                TestGame.Run(Bombs.Frame);
            T2DAnimatedSprite thrown = row.First(b => b.Physics.VelocityY < 0);
            // The sign of the rising bomb's X velocity must match the sign of its offset from the
            // tornado, so it moves away from the tornado.
            Assert.Equal(System.Math.Sign(thrown.Position.X - tornado.Position.X), System.Math.Sign(thrown.Physics.VelocityX));
            ((MBBaseController)TestGame.Instance.Players[0]).prepareWeaponSwap(); // back to Base, as in the pickup test
            TestGame.Menu();
        }

        [Fact]
        public void BombSpawnPointsAreWhereBombsRespawnAndWithoutOneABombKeepsItsPlace()
        {
            T2DSceneObject left = Bombs.Marker("left", -50, -30), right = Bombs.Marker("right", 50, -30);
            left.Components.Add(new bombRespawn());
            right.Components.Add(new bombRespawn());
            Game game = Bombs.Start(Fixtures.Player("Red", -100), left, right);
            // Forty draws give exactly the two markers' positions, so each bombRespawn is a spawn
            // point and both of them get picked.
            List<Vector2> picks = Enumerable.Range(0, 40).Select(i => game.respawnMgr.getNextBombSpawnPoint()).Distinct().ToList();
            Assert.Equal(2, picks.Count);
            Assert.Contains(left.Position, picks);
            Assert.Contains(right.Position, picks);

            T2DAnimatedSprite bomb = Bombs.Item(new ExplodeTossObject(), "bomb", -100, 0);
            T2DSceneObject floor = Fixtures.Floor(0, 20);
            // This second match has no bombRespawn marker.
            Bombs.Start(Fixtures.Player("Red", -100), bomb, floor);
            Fixtures.Land(Bombs.Human, floor);
            Bombs.Arm(bomb);
            Fixtures.Land(bomb, floor);
            TestGame.Run(0.5f);
            // With no spawn point, the manager returns Vector2.Zero, yet the exploded bomb
            // reappears at its scene position (-100, 0) rather than at the origin.
            Assert.Equal(Vector2.Zero, game.respawnMgr.getNextBombSpawnPoint());
            Assert.Equal(new Vector2(-100, 0), bomb.Position);
            TestGame.Menu();
        }
    }
}
