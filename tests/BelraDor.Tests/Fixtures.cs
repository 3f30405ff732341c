/*
 * Builds the scene objects the tests register in place of a level file: animations, fighters with
 * a team colour, the objects a fighter's registration looks up, floors, and a full four-fighter
 * match. Each builder returns new, unregistered objects, so a test can change them before
 * registering them. Land calls an actor's collision with a platform below it, which the engine
 * would otherwise do. Match starts from PlayerSupport, so the support objects come before the
 * fighters in the list.
 */
using System.Collections.Generic;
using BelraDor.Platforms;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;

namespace BelraDor.Tests
{
    /// <summary>The objects a level's scene holds, made as the scene file would make them.</summary>
    internal static class Fixtures
    {
        /// <summary>
        /// Frames are numbered from zero and joined with spaces, and the duration is a tenth of a
        /// second per frame: the default 4 frames give "0 1 2 3" over 0.4 seconds. cycle decides
        /// whether the animation loops.
        /// </summary>
        public static T2DAnimationData Anim(string name, int frames = 4, bool cycle = false)
        {
            T2DAnimationData data = new T2DAnimationData();
            data.Name = name;
            data.Material = new SimpleMaterial();
            data.AnimationFrames = string.Join(" ", System.Linq.Enumerable.Range(0, frames));
            data.AnimationDuration = frames / 10.0f;
            data.AnimationCycle = cycle;
            return data;
        }

        /// <summary>A fighter: an animated sprite with a poly collision image and an MBBasePlayer.</summary>
        public static T2DAnimatedSprite Player(string team, float x)
        {
            T2DAnimatedSprite sprite = new T2DAnimatedSprite();
            sprite.AnimationData = Anim("playerSprite");
            sprite.Size = new Vector2(10, 10);
            sprite.Position = new Vector2(x, 0);
            T2DPolyImage poly = new T2DPolyImage();
            // The collision image is a square from -1 to 1 on both axes around the sprite's
            // centre.
            poly.CollisionPoly = new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };
            sprite.Collision.InstallImage(poly);
            MBBasePlayer player = new MBBasePlayer();
            player.TeamColor = team;
            sprite.Components.Add(player);
            return sprite;
        }

        /// <summary>What a player's registration looks up: help cards, the head shield template, animations.</summary>
        public static List<TorqueObject> PlayerSupport()
        {
            T2DAnimatedSprite cards = new T2DAnimatedSprite();
            cards.Name = "HelpCards";
            cards.AnimationData = Anim("helpCards");
            T2DSceneObject shield = new T2DSceneObject();
            shield.Name = "HeadShieldTemplate";
            shield.Size = new Vector2(10, 2);
            shield.Components.Add(new FloatingPlatform());
            List<TorqueObject> objects = new List<TorqueObject> { cards, shield, Anim("DEATH"), Anim("TRANSFORM") };
            // Every fighter name gets every suffix. Run and idle animations loop over 4 frames and
            // the rest play 6 frames once: RED_KNI_BASE_RUN loops every 0.4 s, and RED_KNI_HVY_ATK
            // lasts 0.6 s.
            foreach (string name in new[] { "RED_KNI", "RED_TRJ", "BLUE_GMN", "BLUE_VIK" })
                foreach (string suffix in new[] { "_BASE_RUN", "_BASE_IDL", "_BASE_ATK", "_BASE_CLASH", "_BASE_PICKUP", "_BASE_DMG", "_BASE_FAL", "_BASE_LND", "_BASE_JUMP",
                    "_BASE_RUN_B", "_BASE_IDL_B", "_BASE_TOSS", "_BASE_FAL_B", "_BASE_LND_B", "_BASE_JUMP_B",
                    "_HVY_RUN", "_HVY_IDL", "_HVY_ATK", "_HVY_KCK", "_HVY_DMG", "_HVY_FAL", "_HVY_LND", "_HVY_JMP",
                    "_DEF_RUN_F", "_DEF_IDL_F", "_DEF_ATK", "_DEF_DMG_F", "_DEF_FAL_F", "_DEF_LND_F", "_DEF_JMP_F",
                    "_DEF_RUN_U", "_DEF_IDL_U", "_DEF_DMG_U", "_DEF_LND_U", "_DEF_JMP_U", "_DEF_GLD" })
                    objects.Add(Anim(name + suffix, suffix.Contains("RUN") || suffix.Contains("IDL") ? 4 : 6, suffix.Contains("RUN") || suffix.Contains("IDL")));
            return objects;
        }

        /// <summary>A floor platform under x, as a scene's ground.</summary>
        public static T2DSceneObject Floor(float x, float y)
        {
            T2DSceneObject floor = new T2DSceneObject();
            floor.Position = new Vector2(x, y);
            floor.Size = new Vector2(400, 10);
            floor.Components.Add(new FloorPlatform());
            return floor;
        }

        /// <summary>The engine's part: the actor lands on the platform below it.</summary>
        public static void Land(T2DSceneObject actor, T2DSceneObject platform)
        {
            // The normal (0, -1) is a contact from above; the tests pass fighters, bombs and
            // robots to it alike.
            actor.Collide(platform, new Vector2(0, -1));
        }

        /// <summary>A scene with the support objects and four fighters, two red and two blue.</summary>
        public static List<TorqueObject> Match(out T2DAnimatedSprite[] players)
        {
            List<TorqueObject> scene = PlayerSupport();
            // Red fighters are at -100 and -80 and blue ones at 80 and 100, so indexes 0 and 1 are
            // red and 2 and 3 are blue. ModeTests relies on this order.
            players = new[] { Player("Red", -100), Player("Red", -80), Player("Blue", 80), Player("Blue", 100) };
            scene.AddRange(players);
            return scene;
        }
    }
}
