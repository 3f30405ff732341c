/*
 * Drives whole matches through Fight's pad-level helpers and checks combat outcomes: clashing
 * swings, combo chaining, hit damage and knockback, death and return home, weapon classes and
 * their specials, gliding, and hazards. Each test builds a scene from Fixtures.Match, or from
 * Duel, which adds the reaper's objects and fixes positions. It starts the match with
 * Fight.Start(scene, 2), so pad 1 drives the third fighter. It then alternates posted input with
 * counted ticks, asserting between steps. Fight.End runs in every finally so the next test finds
 * the menu in its first state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Xunit;
using Assert = Xunit.Assert;

namespace BelraDor.Tests
{
    public class PlayerCombatTests
    {
        /// <summary>
        /// Forwards to Fight.P, which looks up the sprite's MBBasePlayer component.
        /// </summary>
        private static MBBasePlayer P(T2DSceneObject sprite) { return Fight.P(sprite); }

        [Fact]
        public void SwingsChainWithinComboTimeHitTheOtherTeamInReachAndClash()
        {
            List<TorqueObject> scene = Fixtures.Match(out T2DAnimatedSprite[] players);
            // Moves the pad-1 fighter close enough that the two opening swings meet.
            players[2].Position = new Vector2(-90, 0);
            // Shortens every "_ATK" animation to 0.2 s so each swing ends well inside the tick
            // gaps of the combo run.
            foreach (T2DAnimationData attack in scene.OfType<T2DAnimationData>().Where(a => a.Name.EndsWith("_ATK")))
                attack.AnimationDuration = 0.2f;
            Fight.Start(scene, 2);
            MBBasePlayer me = P(players[0]), them = P(players[2]);
            try
            {
                // Both pads press X on the same tick and hold it for three ticks, so the swings
                // overlap: each fighter enters "clash" and no damage lands.
                Fight.Hold(0, Fight.X);
                Fight.Hold(1, Fight.X);
                Fight.Tick(3);
                Fight.Release(0, Fight.X);
                Fight.Release(1, Fight.X);
                Assert.Equal(("clash", "clash"), (Fight.State(players[0]), Fight.State(players[2])));
                Assert.Equal(10f, them.Health);
                // Lets the clash play out before the combo run starts from a neutral state.
                Fight.Tick(40);

                // Ticks waited before each tap. Tap itself adds two ticks, so a 16 gap puts 18
                // ticks between presses and the 30 gap puts 32. Expected counts: 1, then 2
                // (chained), then 1 (the 32-tick pause broke the chain), then 2, 3, 4, and 1 again
                // on the fifth chained press.
                int[] gaps = { 0, 16, 30, 16, 16, 16, 16 };
                List<int> combos = new List<int>();
                foreach (int gap in gaps)
                {
                    Fight.Tick(gap);
                    Fight.Tap(0, Fight.X);
                    combos.Add(me.ComboCount);
                    // Only after the first tap, two extra ticks let the hit register: 10 falls to
                    // 8, the target enters "damage" and is pushed right and upward, since negative
                    // Y is up.
                    if (combos.Count == 1)
                    {
                        Fight.Tick(2);
                        Assert.Equal(8f, them.Health);
                        Assert.Equal("damage", Fight.State(players[2]));
                        Assert.True(players[2].Physics.VelocityX > 0 && players[2].Physics.VelocityY < 0);
                    }
                }
                Assert.Equal(new[] { 1, 2, 1, 2, 3, 4, 1 }, combos);
                // Health is still 8, so none of the later swings in the run damaged the target.
                Assert.Equal(8f, them.Health);
            }
            finally
            {
                Fight.End();
            }
        }

        /// <summary>Player one, player two (pad 1) at its left, and a held computer teammate of player one.</summary>
        private static List<TorqueObject> Duel(out T2DAnimatedSprite[] players, float x)
        {
            // The reaper objects go in first, so the names "Reaper", "ReaperHead" and the warp
            // points resolve once the scene loads.
            List<TorqueObject> scene = Fight.Reaper();
            scene.AddRange(Fixtures.Match(out players));
            players[0].Position = new Vector2(x, 0);
            // Player one's computer teammate; HoldComputers keeps it still.
            players[1].Position = new Vector2(-100, 0);
            players[2].Position = new Vector2(-110, 0);
            // Player two's computer teammate, placed far from the fight.
            players[3].Position = new Vector2(300, 0);
            foreach (T2DAnimatedSprite p in players)
                P(p).ReaperName = "Reaper";
            return scene;
        }

        [Fact]
        public void AHitKnocksBackDropsTheLoadAndLocksTheFighterUntilTheDamageEnds()
        {
            List<TorqueObject> scene = Duel(out T2DAnimatedSprite[] players, -100);
            // The bomb sits on player one, so Take can pick it up at once.
            T2DAnimatedSprite bomb = Fight.Bomb(-100);
            scene.Add(bomb);
            Fight.Start(scene, 2);
            Fight.HoldComputers();
            MBBasePlayer me = P(players[0]);
            try
            {
                // Player one picks up the bomb with B; pad 1's fighter stands 10 units to its
                // left.
                Fight.Take(0, Fight.B, bomb, players[0]);
                Assert.True(me.HoldingObject);
                Fight.Tap(1, Fight.X);
                Fight.Tick(2);
                // One swing costs 2 health (10 to 8), drops the carried bomb and locks movement.
                Assert.Equal(8f, me.Health);
                Assert.False(me.HoldingObject || bomb.IsMounted);
                Assert.True(me.MyController.MovementLock);
                Fight.Tick();
                // The knockback shows a tick later: right and up, away from the attacker on the
                // left.
                Assert.True(players[0].Physics.VelocityX > 0 && players[0].Physics.VelocityY < 0);
                // The lock holds past 30 ticks after landing and is gone 10 ticks later, so it
                // spans the whole damage animation rather than the flight.
                Fight.Land(players[0]);
                Fight.Tick(30);
                Assert.True(me.MyController.MovementLock);
                Fight.Tick(10);
                Assert.False(me.MyController.MovementLock);
            }
            finally
            {
                Fight.End();
            }
        }

        [Fact]
        public void AtZeroHealthAFighterDropsItsWeaponAndAfterASecondIsWarpedOrCarriedHome()
        {
            List<TorqueObject> scene = Duel(out T2DAnimatedSprite[] players, -20);
            T2DAnimatedSprite axe = Fight.Weapon(1, -20);
            scene.Add(axe);
            Fight.Start(scene, 2);
            Fight.HoldComputers();
            MBBasePlayer me = P(players[0]), mate = P(players[1]);
            T2DSceneObject reaper = TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("Reaper");
            try
            {
                // Taking weapon type 1 makes player one class 1; dying must undo this.
                Fight.Take(0, Fight.Y, axe, players[0]);
                Assert.Equal(1, me.PlayerType);
                // With 2 health and a spawn animation, the teammate standing at -100 falls to a
                // single swing.
                mate.Health = 2;
                mate.SpawnAnim = Fixtures.Anim("mateSpawn");
                Fight.Tap(1, Fight.X);
                Fight.Tick(30);
                Assert.False(mate.Alive);
                // Walks player one left until it reaches the attacker's reach at -100, then stops
                // the stick.
                Fight.Stick(0, -1, 0);
                while (players[0].Position.X > -100)
                    Fight.Tick();
                Fight.Stick(0, 0, 0);
                me.Health = 2;
                Fight.Tick(10);
                Fight.Tap(1, Fight.X);
                Fight.Tick(3);
                // At zero health the class reverts to 0 and the axe leaves the fighter.
                Assert.False(me.Alive);
                Assert.Equal(0, me.PlayerType);
                Assert.False(axe.IsMounted);

                // The return waits on one second of wall-clock time, so the test sleeps rather
                // than ticking.
                Thread.Sleep(1000);
                TestGame.Run(0.05f);
                // The teammate is back at its start x of -100 playing its "dead" state. Player one
                // is still down while the reaper's head shows, so it is being carried.
                Assert.True(mate.Alive);
                Assert.Equal(-100f, players[1].Position.X);
                Assert.Equal("dead", mate.CurrentState.StateName);
                Assert.False(me.Alive);
                Assert.True(TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("ReaperHead").Visible);
                Fight.Tick(60);
                Assert.True(me.Alive);
                // Sixty ticks later player one is alive at its own start x of -20, and the reaper
                // has moved off that spot.
                Assert.Equal(-20f, players[0].Position.X);
                Assert.NotEqual(new Vector2(-20, 0), reaper.Position);
            }
            finally
            {
                Fight.End();
            }
        }

        [Fact]
        public void WeaponsChangeTheClassAndEachClassHasItsSpecial()
        {
            List<TorqueObject> scene = Duel(out T2DAnimatedSprite[] players, -100);
            // Both blue fighters stand just right of player one: pad 1's at -88 and its computer
            // teammate at -85.
            players[2].Position = new Vector2(-88, 0);
            players[3].Position = new Vector2(-85, 0);
            // The loose bomb at -95 checks that the special also pushes pickups; the axe and
            // shield sit at 0 until taken.
            T2DAnimatedSprite bomb = Fight.Bomb(-100), loose = Fight.Bomb(-95), axe = Fight.Weapon(1, 0), shield = Fight.Weapon(2, 0);
            scene.AddRange(new[] { bomb, loose, axe, shield });
            Fight.Start(scene, 2);
            Fight.HoldComputers();
            MBBasePlayer me = P(players[0]);
            try
            {
                Fight.Take(0, Fight.B, bomb, players[0]);
                // Walking with the bomb for three ticks keeps it mounted; B then throws it right
                // and up.
                Fight.Stick(0, 0.5f, 0);
                Fight.Tick(3);
                Assert.True(me.HoldingObject && bomb.IsMounted);
                Fight.Tap(0, Fight.B);
                Fight.Stick(0, 0, 0);
                Assert.False(me.HoldingObject || bomb.IsMounted);
                Assert.True(bomb.Physics.VelocityX > 0 && bomb.Physics.VelocityY < 0);

                Fight.Take(0, Fight.Y, axe, players[0]);
                // Class 1 stats: strength 4, top speed 52, jump force 90, with the heavy knight's
                // idle animation.
                Assert.Equal((1, 4f, 52f, 90f), (me.PlayerType, me.Strength, me.MaxMoveSpeed, me.JumpForce));
                Assert.Equal("RED_KNI_HVY_IDL", me.IdleAnim.Name);
                Assert.Equal("transform", Fight.State(players[0]));
                // The change plays "transform" with movement locked; the 30 ticks below let it
                // finish.
                Assert.True(me.MyController.MovementLock);
                Fight.Tick(30);
                // A one-tick B press fires the class-1 special: the enemy and the loose bomb fly
                // right and up, while the red teammate at -100 is not moved.
                Fight.Hold(0, Fight.B);
                Fight.Tick();
                Fight.Release(0, Fight.B);
                Assert.True(players[2].Physics.VelocityX > 0 && players[2].Physics.VelocityY < 0);
                Assert.Equal("damage", Fight.State(players[2]));
                Assert.True(loose.Physics.VelocityX > 0 && loose.Physics.VelocityY < 0);
                Assert.Equal(0f, players[1].Physics.VelocityX);
                Fight.Tick(40);
                Fight.Tap(0, Fight.X);
                Fight.Tick(3);
                // The axe swing lands a tick after the tap's three ticks: 7 less strength 4 gives
                // 3.
                Assert.Equal(7f, P(players[3]).Health);
                Fight.Tick();
                Assert.Equal(3f, P(players[3]).Health);

                // Y with a weapon drops it: the class falls back to 0 and the axe lies loose and
                // visible.
                Fight.Tap(0, Fight.Y);
                Assert.Equal(0, me.PlayerType);
                Assert.True(!axe.IsMounted && axe.Visible);
                Fight.Tick(30);

                Fight.Take(0, Fight.Y, shield, players[0]);
                Fight.Tick(30);
                T2DSceneObject head = me.HeadShield.SceneObject;
                // Class 2 shows a head shield that starts in front.
                Assert.True(me.PlayerType == 2 && head.Visible && me.ShieldInFront);
                // With the shield in front, landing on it does not set OnGround; after B raises
                // it, the shield acts as a platform.
                Fixtures.Land(players[2], head);
                Assert.False(P(players[2]).OnGround);
                Fight.Tap(0, Fight.B);
                Assert.False(me.ShieldInFront);
                Assert.True(me.HeadShield.PlatformEnabled);
                Fixtures.Land(players[2], head);
                Assert.True(P(players[2]).OnGround);
                Fight.Tick(10);
                // Toggling the shield does not leave player one in the "special" state; a second B
                // brings it back in front and turns the platform off.
                Assert.NotEqual("special", Fight.State(players[0]));
                Fight.Tap(0, Fight.B);
                Assert.True(me.ShieldInFront);
                Assert.False(me.HeadShield.PlatformEnabled);
            }
            finally
            {
                Fight.End();
            }
        }

        [Fact]
        public void ADefenderWithItsShieldRaisedGlidesOnAKnockWhileJumpIsHeld()
        {
            List<TorqueObject> scene = Duel(out T2DAnimatedSprite[] players, -100);
            T2DAnimatedSprite shield = Fight.Weapon(2, 0);
            scene.Add(shield);
            Fight.Start(scene, 2);
            Fight.HoldComputers();
            MBBasePlayer me = P(players[0]);
            try
            {
                Fight.Take(0, Fight.Y, shield, players[0]);
                Fight.Tick(30);
                // Raises the shield and waits for the toggle to settle before the hit.
                Fight.Tap(0, Fight.B);
                Fight.Tick(10);
                Assert.False(me.ShieldInFront);

                // Jump stays held while pad 1 swings for four ticks.
                Fight.Hold(0, Fight.A);
                Fight.Hold(1, Fight.X);
                Fight.Tick(4);
                Fight.Release(1, Fight.X);
                Assert.Equal("damage", Fight.State(players[0]));
                // Above 90, the knock carries the fighter much farther than its normal move speed.
                Assert.True(me.MoveSpeed.X > 90);
            }
            finally
            {
                // Releasing A here keeps a held jump from carrying into the next test.
                Fight.Release(0, Fight.A);
                Fight.End();
            }
        }

        [Fact]
        public void AMeteorHitsATornadoThrowsAndABlastInRangeKnocksBack()
        {
            List<TorqueObject> scene = Fixtures.Match(out T2DAnimatedSprite[] players);
            // No Duel and no HoldComputers: only the positions are set, with players[1] near
            // player one and players[3] far off.
            players[1].Position = new Vector2(-70, 0);
            players[2].Position = new Vector2(100, 0);
            players[3].Position = new Vector2(300, 0);
            Fight.Start(scene, 2);
            try
            {
                // The meteor's component is private to MeteorShower: the test calls what its contact calls.
                P(players[3]).ObjectHitPlayer(5, true);
                // Five damage takes 7 to 2, and the hit sets velocity to exactly (-10, -25).
                Assert.Equal(2f, P(players[3]).Health);
                Assert.Equal(new Vector2(-10, -25), players[3].Physics.Velocity);

                T2DAnimatedSprite tornado = new T2DAnimatedSprite();
                tornado.AnimationData = Fixtures.Anim("tornado");
                tornado.Components.Add(new EnvEffects.TornadoObject());
                TorqueObjectDatabase.Instance.Register(tornado);
                // The tornado runs seven ticks, then is placed 20 units right of its target for
                // one tick. Deleting it right after keeps it from touching anyone again.
                Fight.Tick(7);
                tornado.Position = players[2].Position + new Vector2(20, 0);
                Fight.Tick();
                tornado.MarkForDelete = true;
                Assert.Equal("damage", Fight.State(players[2]));
                Fight.Tick();
                // The thrown fighter moves left and up, away from the tornado's side.
                Assert.True(players[2].Physics.VelocityX < 0 && players[2].Physics.VelocityY < 0);

                T2DAnimatedSprite bomb = Fight.Bomb(-100);
                // The explosion animation is set before Register, because a bomb added after Start
                // is registered by hand rather than loaded with the scene.
                bomb.Components.FindComponent<PickupObjects.PickupObject>().ExplodeAnim = Fixtures.Anim("explosion");
                TorqueObjectDatabase.Instance.Register(bomb);
                Fight.Take(0, Fight.B, bomb, players[0]);
                Fight.Tick();
                Fight.Tap(0, Fight.B);
                // Landing the thrown bomb starts its explosion on the next tick.
                Fight.Land(bomb);
                Fight.Tick();
                Assert.True(bomb.Components.FindComponent<PickupObjects.PickupObject>().IsExploding);
                Fight.Tick();
                // The blast takes 3 from each fighter in range, teammate included: 10 to 7 and 7
                // to 4.
                Assert.Equal((7f, 4f), (P(players[0]).Health, P(players[1]).Health));
                Assert.Equal("damage", Fight.State(players[1]));
                Fight.Tick();
                // The knock comes a tick after the damage state, moving the teammate right and up.
                Assert.True(players[1].Physics.VelocityX > 0 && players[1].Physics.VelocityY < 0);
            }
            finally
            {
                Fight.End();
            }
        }
    }
}
