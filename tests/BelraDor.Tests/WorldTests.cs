/*
 * Plays a Castle Bomb match started from the menu, with four fighters, and checks the arena's
 * moving parts. These are a blimp's marquee and path, seasons switched on a 30 s timer, one-way
 * and moving platforms, a trampoline, and the 45 s timer that brings tornados and meteor showers.
 * Timers are fired directly through ModeTests instead of being waited out, and frames are stepped
 * with TestGame.Run. Each test returns to the menu in a finally block, so a failed assertion still
 * leaves the shared game ready for the next test.
 */
using System.Collections.Generic;
using System.Linq;
using BelraDor.OtherObjects;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Packages;
using Xunit;
using Assert = Xunit.Assert;

namespace BelraDor.Tests
{
    public class WorldTests
    {
        private static MBBasePlayer P(T2DSceneObject sprite) { return sprite.Components.FindComponent<MBBasePlayer>(); }

        /// <summary>Starts a Castle Bomb match from the menu on a scene with four fighters and these objects.</summary>
        private static Game StartMatch(out T2DAnimatedSprite[] players, params TorqueObject[] objects)
        {
            // The extra objects are appended to the fighters' scene, which TestGame.StartMatch
            // then serves for CastleBomb scene paths before pressing Up and A on the keyboard.
            List<TorqueObject> scene = Fixtures.Match(out players);
            scene.AddRange(objects);
            return TestGame.StartMatch(scene.ToArray());
        }

        /// <summary>A blimp whose marquee text the test can read.</summary>
        private class WatchedBlimp : Blimp
        {
            /// <summary>
            /// Exposes the inherited _scrollText so the test can read the marquee's text and
            /// position.
            /// </summary>
            public GarageGames.Torque.GUI.GUIText Marquee { get { return _scrollText; } }
        }

        [Fact]
        public void ABlimpScrollsTheModesMarqueeAboveItselfAndTurnsAtEachNode()
        {
            T2DSceneObject airship = new T2DSceneObject();
            airship.Position = new Vector2(0, -150);
            WatchedBlimp blimp = new WatchedBlimp();
            blimp.Nodes.Add(new Vector2(-100, -150));
            blimp.Nodes.Add(new Vector2(100, -150));
            blimp.Speed = 100;
            airship.Components.Add(blimp);
            StartMatch(out _, airship);
            try
            {
                // The marquee starts as 25 blanks, and each 500 ms tick shifts it one character
                // left, so at most 30 ticks bring the first letter into the leftmost slot.
                Assert.Equal(new string(' ', 25), blimp.Marquee.Text);
                MBTimer scroll = ModeTests.Timer(blimp, 500);
                for (int step = 0; step < 30 && !blimp.Marquee.Text.StartsWith("D"); step++)
                    ModeTests.Fire(scroll);
                Assert.Equal("Destroy the other teams c", blimp.Marquee.Text);
                ModeTests.Fire(scroll);
                Assert.Equal("estroy the other teams ca", blimp.Marquee.Text);

                T2DSceneCamera camera = BelraDor.GUI.CameraMgr.GetCamera(0);
                camera.Position = new Vector2(0, -100);
                TestGame.Run(0.3f);
                // The marquee's Y is the airship's Y plus 18.5, taken relative to the camera's top
                // edge and scaled by 720 over the camera's height to reach screen units.
                Assert.Equal((airship.Position.Y + 18.5f - camera.SceneMin.Y) * 720 / camera.Extent.Y, blimp.Marquee.Position.Y, 3);
                // The three runs catch the airship at points along the path between the nodes at
                // -100 and 100. It is first left of -50 with FlipX off, then back between -50 and
                // 0 with FlipX on, and finally between 50 and 99 with FlipX off and the marquee
                // hidden.
                Assert.InRange(airship.Position.X, -99, -50);
                Assert.False(airship.FlipX);
                Assert.True(blimp.Marquee.Visible);
                TestGame.Run(1.0f);
                Assert.InRange(airship.Position.X, -50, 0);
                Assert.True(airship.FlipX);
                Assert.True(blimp.Marquee.Visible);
                TestGame.Run(1.5f);
                Assert.InRange(airship.Position.X, 50, 99);
                Assert.False(airship.FlipX);
                Assert.False(blimp.Marquee.Visible);
            }
            finally
            {
                TestGame.Menu();
            }
        }

        [Fact]
        public void SeasonsTakeTurnsEveryThirtySecondsWithABlankSpellAndStopOnAReset()
        {
            T2DParticleEffect rain = new T2DParticleEffect(), snow = new T2DParticleEffect();
            rain.Components.Add(new SeasonObjects.RainComponent());
            snow.Components.Add(new SeasonObjects.SnowComponent());
            Game game = StartMatch(out _, rain, snow);
            try
            {
                MBTimer seasons = ModeTests.Timer(SeasonObjects.SeasonManager.Instance, 30000);
                // Looped counts as a season being on and OnceAndStop as off.
                T2DParticleEffectData.EffectLifeMode[] Modes() { return new[] { rain.CurrentEffectData.LifeMode, snow.CurrentEffectData.LifeMode }; }
                const T2DParticleEffectData.EffectLifeMode On = T2DParticleEffectData.EffectLifeMode.Looped, Off = T2DParticleEffectData.EffectLifeMode.OnceAndStop;
                Assert.DoesNotContain(On, Modes());
                ModeTests.Fire(seasons);
                // The first 30 s tick turns rain on while snow still reads KILL. The next ticks
                // turn on snow, then a blank season with both off, then rain again.
                Assert.Equal(new[] { On, T2DParticleEffectData.EffectLifeMode.KILL }, Modes());
                Assert.True(rain.IsPlaying);
                Assert.False(snow.IsPlaying);
                ModeTests.Fire(seasons);
                Assert.Equal(new[] { Off, On }, Modes());
                ModeTests.Fire(seasons);
                Assert.Equal(new[] { Off, Off }, Modes());
                ModeTests.Fire(seasons);
                Assert.Equal(new[] { On, Off }, Modes());

                // Going back to the main menu stops the cycle, leaving both effects on
                // OnceAndStop.
                game.MainMenu();
                Assert.Equal(new[] { Off, Off }, Modes());
            }
            finally
            {
                TestGame.Menu();
            }
        }

        /// <summary>A loose bomb: an actor that is no player.</summary>
        private static T2DAnimatedSprite Bomb(float x)
        {
            T2DAnimatedSprite bomb = new T2DAnimatedSprite();
            bomb.AnimationData = Fixtures.Anim("bomb");
            bomb.Position = new Vector2(x, 0);
            bomb.Components.Add(new PickupObjects.PickupObject());
            return bomb;
        }

        [Fact]
        public void FloatingPlatformsAreOneWayFloorsSolidAndAPlayerLandingStartsAMovingPlatform()
        {
            T2DSceneObject floor = Fixtures.Floor(0, 20), ceiling = Fixtures.Floor(0, -100);
            T2DSceneObject floating = new T2DSceneObject();
            floating.Position = new Vector2(0, -50);
            floating.Size = new Vector2(60, 5);
            floating.Components.Add(new BelraDor.Platforms.FloatingPlatform());
            GarageGames.Torque.PlatformerFramework.PlatformMoveComponent mover = new GarageGames.Torque.PlatformerFramework.PlatformMoveComponent();
            // With StartOnRegister off, the mover stays idle until StartMoveOnLandPlatformBehavior
            // starts it. It then heads for the node at x 100 at 50 units per second.
            mover.StartOnRegister = false;
            mover.Nodes.Add(new Vector2(100, -50));
            mover.Nodes.Add(new Vector2(0, -50));
            mover.Speed = 50;
            floating.Components.Add(mover);
            floating.Components.Add(new BelraDor.Platforms.StartMoveOnLandPlatformBehavior());
            T2DAnimatedSprite bomb = Bomb(0);
            StartMatch(out T2DAnimatedSprite[] players, floor, ceiling, floating, bomb);
            try
            {
                MBBasePlayer player = P(players[0]);
                Fixtures.Land(players[0], floor);
                player.Jump();
                TestGame.Run(1.0f / 60.0f);
                Assert.False(player.OnGround);
                float rise = players[0].Physics.VelocityY;
                Assert.True(rise < 0);
                // Hitting the floating platform from below keeps the rising velocity, so it can be
                // passed from underneath; the ceiling, an ordinary floor, stops the rise.
                players[0].Collide(floating, new Vector2(0, 1));
                Assert.Equal(rise, players[0].Physics.VelocityY);
                players[0].Collide(ceiling, new Vector2(0, 1));
                Assert.Equal(0, players[0].Physics.VelocityY);

                // A landed bomb is no player, so the mover must stay idle with the platform at x
                // 0; only the player's landing starts it.
                Fixtures.Land(bomb, floating);
                TestGame.Run(0.1f);
                Assert.False(mover.IsRunning);
                Assert.Equal(0, floating.Position.X);
                Fixtures.Land(players[0], floating);
                Assert.True(player.OnGround);
                Assert.True(mover.IsRunning);
                TestGame.Run(0.5f);
                // At 50 units per second toward x 100, 0.5 s gives about 25, hence the window of
                // 20 to 30.
                Assert.InRange(floating.Position.X, 20, 30);
            }
            finally
            {
                TestGame.Menu();
            }
        }

        [Fact]
        public void ATrampolineBouncesAPlayerWhoLandsHigherWhenJumping()
        {
            T2DSceneObject trampoline = Fixtures.Floor(0, 20);
            BelraDor.Platforms.TrampolinePlatformBehavior springs = new BelraDor.Platforms.TrampolinePlatformBehavior();
            springs.BounceMagnitude = 100;
            springs.JumpBounceMagnitude = 250;
            trampoline.Components.Add(springs);
            T2DAnimatedSprite bomb = Bomb(0);
            StartMatch(out T2DAnimatedSprite[] players, trampoline, bomb);
            try
            {
                // A bomb stays on the ground on the trampoline; only a player bounces.
                Fixtures.Land(bomb, trampoline);
                Assert.True(bomb.Components.FindComponent<PickupObjects.PickupObject>().OnGround);

                MBBasePlayer player = P(players[0]);
                Fixtures.Land(players[0], trampoline);
                Assert.False(player.OnGround);
                // Landing without jumping sets the upward speed to BounceMagnitude, -100 in Y. One
                // frame of gravity then leaves it between -100 and -90.
                Assert.Equal(-100, players[0].Physics.VelocityY);
                TestGame.Run(1.0f / 60.0f);
                Assert.InRange(players[0].Physics.VelocityY, -100, -90);

                Fixtures.Land(players[0], trampoline);
                player.Jump();
                TestGame.Run(1.0f / 60.0f);
                // Jumping while on the trampoline uses JumpBounceMagnitude instead, so the speed
                // reads exactly -250 after the frame.
                Assert.Equal(-250, players[0].Physics.VelocityY);
            }
            finally
            {
                TestGame.Menu();
            }
        }

        /// <summary>A template as the scene holds it, with its component made by its type name as the scene file gives it.</summary>
        private static T2DAnimatedSprite Template(string name, string component)
        {
            T2DAnimatedSprite template = new T2DAnimatedSprite();
            template.Name = name;
            template.IsTemplate = true;
            template.AnimationData = Fixtures.Anim(name + "Anim", 4, true);
            template.Size = new Vector2(10, 10);
            // The type is looked up by name in the game's assembly, where '+' separates a nested
            // type from its outer type. The true argument lets Activator use a non-public
            // constructor.
            template.Components.Add((TorqueComponent)System.Activator.CreateInstance(typeof(Game).Assembly.GetType(component), true));
            return template;
        }

        private static List<T2DSceneObject> Tornados()
        {
            // Live tornados are registered scene objects that carry a TornadoObject and are not
            // the template.
            return TorqueObjectDatabase.Instance.Objects.OfType<T2DSceneObject>().Where(o => !o.IsTemplate && o.Components.FindComponent<EnvEffects.TornadoObject>() != null).ToList();
        }

        private static List<MBTimer> Showers()
        {
            // Shower timers are recognised by their handler, which is a static method (null
            // Target) declared on MeteorShower.
            return ModeTests.Timers.All.Where(t => t.ElapsedHandler.Target == null && t.ElapsedHandler.Method.DeclaringType == typeof(EnvEffects.MeteorShower)).ToList();
        }

        [Fact]
        public void EveryFortyFiveSecondsOneOfFivePicksBringsATornadoOrAMeteorShower()
        {
            T2DSceneObject tornadoTemplate = new T2DSceneObject { Name = "TornadoTemplate", IsTemplate = true };
            tornadoTemplate.Components.Add(new EnvEffects.TornadoObject());
            StartMatch(out _, tornadoTemplate);
            try
            {
                MBTimer chaos = ModeTests.Timer(EnvEffects.EnvEffectsManager.Instance, 45000);
                int tornados = 0, showers = 0, calm = 0;
                for (int pick = 0; pick < 50; pick++)
                {
                    // Each tick's result is the change in tornado and shower-timer counts, and no
                    // tick may add more than one. Across 50 ticks there must be at least one of
                    // each, and more calm ticks than either.
                    int t = Tornados().Count, m = Showers().Count;
                    ModeTests.Fire(chaos);
                    t = Tornados().Count - t;
                    m = Showers().Count - m;
                    Assert.InRange(t + m, 0, 1);
                    tornados += t;
                    showers += m;
                    calm += 1 - t - m;
                }
                Assert.True(tornados > 0 && showers > 0 && calm > tornados && calm > showers);
            }
            finally
            {
                TestGame.Menu();
            }
        }

        [Fact]
        public void ATornadoWandersThrowsNearbyPlayersAndLooseBombsAndFadesOut()
        {
            T2DAnimatedSprite near = Bomb(0), far = Bomb(0);
            StartMatch(out T2DAnimatedSprite[] players, Template("TornadoTemplate", "EnvEffects.TornadoObject"), near, far);
            try
            {
                MBTimer chaos = ModeTests.Timer(EnvEffects.EnvEffectsManager.Instance, 45000);
                // Fires the 45 s timer up to 100 times until a tornado appears.
                for (int pick = 0; pick < 100 && Tornados().Count == 0; pick++)
                    ModeTests.Fire(chaos);
                T2DSceneObject tornado = Tornados().Single();
                tornado.Position = new Vector2(0, 100);
                TestGame.Run(1.0f / 60.0f);
                // One frame after being placed at (0, 100), the tornado's Y is 100 minus a third
                // of its distance from x 0; for example, X = 6 gives Y = 98.
                Assert.Equal(100 - System.Math.Abs(tornado.Position.X) / 3, tornado.Position.Y, 3);
                Vector2 at = tornado.Position;
                T2DSceneObject floor = Fixtures.Floor(at.X, at.Y + 10);
                TorqueObjectDatabase.Instance.Register(floor);
                // The player and the near bomb share the tornado's spot, while far sits 70 units
                // to the right.
                players[0].Position = near.Position = at;
                far.Position = at + new Vector2(70, 0);
                foreach (T2DSceneObject actor in new[] { players[0], near, far })
                    Fixtures.Land(actor, floor);
                TestGame.Run(10.0f / 60.0f);
                Assert.True(System.Math.Abs(tornado.Position.X - at.X) >= 5);
                // Within ten frames the tornado has moved at least 5 units and flung both nearby
                // actors at 9000 or more sideways, while the bomb 70 units away is not moved.
                Assert.True(System.Math.Abs(players[0].Physics.VelocityX) >= 9000);
                Assert.True(System.Math.Abs(near.Physics.VelocityX) >= 9000);
                Assert.Equal(0, far.Physics.VelocityX);

                // The lifetime timer is the one whose handler targets this tornado's component,
                // with an interval of 5 to 15 s. Firing it starts the fade, and 2 s later the
                // tornado is unregistered.
                MBTimer life = ModeTests.Timers.All.Single(t => t.ElapsedHandler.Target == tornado.Components.FindComponent<EnvEffects.TornadoObject>());
                Assert.InRange(life.TimeInterval, 5000, 14999);
                ModeTests.Fire(life);
                Assert.True(tornado.VisibilityLevel < 1);
                TestGame.Run(2.0f);
                Assert.False(tornado.IsRegistered);
            }
            finally
            {
                TestGame.Menu();
            }
        }

        [Fact]
        public void AMeteorShowerDropsSmallMeteorsThenABigOneThatHitPlayersSmashAndShakeTheCameras()
        {
            T2DAnimatedSprite small = Template("SmallMeteorTemplate", "EnvEffects.MeteorShower+MeteorComponent");
            T2DAnimatedSprite big = Template("BigMeteorTemplate", "EnvEffects.MeteorShower+MeteorComponent");
            T2DAnimationData smash = Fixtures.Anim("meteor_smashAnimation", 2);
            T2DSceneObject ground = Fixtures.Floor(-100, 150);
            StartMatch(out T2DAnimatedSprite[] players, small, big, smash, ground);
            try
            {
                MBBasePlayer player = P(players[0]);
                players[0].Position = new Vector2(-100, 140);
                Fixtures.Land(players[0], ground);
                // Matches by animation, so a meteor that has switched to the smash animation no
                // longer counts as small or big.
                List<T2DAnimatedSprite> Meteors(T2DAnimatedSprite template)
                {
                    return TorqueObjectDatabase.Instance.Objects.OfType<T2DAnimatedSprite>().Where(m => !m.IsTemplate && m.AnimationData == template.AnimationData).ToList();
                }
                // Keeps putting the player on the meteor, one frame at a time for up to 10 frames,
                // until the player's health changes.
                void HitBy(T2DAnimatedSprite meteor)
                {
                    float health = player.Health;
                    for (int tick = 0; tick < 10 && player.Health == health; tick++)
                    {
                        players[0].Position = meteor.Position;
                        TestGame.Run(1.0f / 60.0f);
                    }
                }

                EnvEffects.MeteorShower.StartShower();
                MBTimer shower = Showers().Single();
                // StartShower adds one timer with an interval of 100 to 599 ms, and its first
                // firing spawns a single small meteor.
                Assert.InRange(shower.TimeInterval, 100, 599);
                ModeTests.Fire(shower);
                T2DAnimatedSprite first = Meteors(small).Single();
                HitBy(first);
                // A small meteor takes health to 5, switches to the smash animation and shakes
                // camera 0 by 0.5.
                Assert.Equal(5, player.Health);
                Assert.Same(smash, first.AnimationData);
                Assert.Equal(0.5f, GUI.CameraMgr.GetCamera(0).ShakeMagnitude);

                HashSet<T2DAnimatedSprite> smalls = new HashSet<T2DAnimatedSprite> { first };
                // Fires the shower timer until it removes itself, capped at 45 firings. By then 19
                // to 39 distinct small meteors must have spawned, followed by exactly one big one.
                for (int spawn = 0; spawn < 45 && Showers().Contains(shower); spawn++)
                {
                    ModeTests.Fire(shower);
                    smalls.UnionWith(Meteors(small));
                }
                Assert.DoesNotContain(shower, Showers());
                Assert.InRange(smalls.Count, 19, 39);
                T2DAnimatedSprite last = Meteors(big).Single();
                // Respawns the player before the big hit, which takes health to 0; within 300
                // frames the big meteor smashes with a shake of 5.
                player.Respawn();
                HitBy(last);
                Assert.Equal(0, player.Health);
                for (int tick = 0; tick < 300 && last.AnimationData != smash; tick++)
                    TestGame.Run(1.0f / 60.0f);
                Assert.Same(smash, last.AnimationData);
                Assert.Equal(5.0f, GUI.CameraMgr.GetCamera(0).ShakeMagnitude);
            }
            finally
            {
                TestGame.Menu();
            }
        }
    }
}
