/*
 * Starts matches through TestGame and checks what loading a level sets up, how Castle Bomb ends,
 * pausing, reloading, returning to the main menu, the objectives screen and choosing another mode.
 * All tests share TestGame.Instance, so a test that changes the mode sets it back to 0 in a
 * finally block. Console and gamer changes are undone there too. Win pictures are found by their
 * image paths among the overlay's visible art.
 */
using System;
using System.IO;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using StructureObjects;
using Xunit;
using Assert = Xunit.Assert;

namespace BelraDor.Tests
{
    public class LevelTests
    {
        private const string RedWins = "data\\images\\GUI\\tempRedWins.png";
        private const string BlueWins = "data\\images\\GUI\\tempBlueWins.png";

        /// <summary>
        /// A tower sprite that holds only a CastleTower component. In these tests id 0 is the only
        /// tower of its team.
        /// </summary>
        internal static T2DAnimatedSprite Tower(string team, int id)
        {
            T2DAnimatedSprite sprite = new T2DAnimatedSprite();
            CastleTower tower = new CastleTower();
            tower.CastleTeam = team;
            tower.CastleID = id;
            sprite.Components.Add(tower);
            return sprite;
        }

        private static CastleTower TowerOf(TorqueObject obj) { return obj.Components.FindComponent<CastleTower>(); }

        /// <summary>
        /// The win pictures are drawn on MBGUI's GUI, which is read here as a folder of controls.
        /// </summary>
        private static TorqueFolder Overlay { get { return (TorqueFolder)GUI.MBGUI.Instance.GUI; } }

        [Fact]
        public void LoadLevelMakesTheMatchFromTheMenuAndTheScene()
        {
            T2DSceneObject referee = new T2DSceneObject();
            referee.Name = "Referee";
            Game game = TestGame.StartMatch(referee);

            // With the menu's defaults, the fighters are 0 and 4, the mode is one-player Castle
            // Bomb, and the arena runs from x = -400 to 400 up to a height of 225.
            Assert.NotNull(game.respawnMgr);
            Assert.NotNull(game.itemMgr);
            Assert.NotNull(Game.seasonMgr);
            Assert.Equal(0, game.Player1ID);
            Assert.Equal(4, game.Player2ID);
            Assert.False(game.bTwoPlayerMode);
            Assert.IsType<GameplayLogic.CastleBombGame>(game.CurrentMode);
            Assert.Same(game.PlayScreen, GUICanvas.Instance.ContentControl);
            Assert.Same(GUICanvas.Instance, GUI.MBGUI.Instance.GUI.Folder);
            Assert.Contains("data\\levels\\CastleBomb-widescreen_trial.txscene", TestGame.ScenePaths);
            Assert.Equal(-400, ArenaPlatform.Arena.ArenaStart);
            Assert.Equal(400, ArenaPlatform.Arena.ArenaEnd);
            Assert.Equal(225, ArenaPlatform.Arena.ArenaMaxHeight);
            Assert.True(game.Lockable);
            TestGame.Run(0.05f);
            Assert.Null(TorqueObjectDatabase.Instance.FindObject("Camera"));
        }

        [Fact]
        public void CastleBombEndsWhenATeamHasNoTowerHealthLeft()
        {
            T2DAnimatedSprite red = Tower("Red", 0), blue = Tower("Blue", 0);
            Game game = TestGame.StartMatch(red, blue);
            TestGame.Run(0.5f);
            Assert.False(game.CurrentMode.GameOver);

            // A signed-in gamer on player 1's pad who may buy content, so the game over can open
            // one marketplace offer. Console output is captured so the test can read the "Game
            // Over" line.
            SignedInGamer gamer = new SignedInGamer((PlayerIndex)game.Player1PadID, true);
            gamer.Privileges.AllowPurchaseContent = true;
            Gamer.SignedInGamers.Add(gamer);
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            int offers = Guide.MarketplaceRequests;
            try
            {
                // Three damage takes blue's only tower to zero, so red wins, and afterwards the
                // red tower list is empty too.
                TowerOf(blue).TakeDamage(3);
                TestGame.Run(0.5f);
            }
            finally
            {
                // Runs even if the damage throws, so later tests get the real console back and see
                // no signed-in gamers.
                Console.SetOut(console);
                Gamer.SignedInGamers.Clear();
            }
            Assert.True(game.CurrentMode.GameOver);
            Assert.Contains(RedWins, TestGame.VisibleArt(Overlay));
            Assert.DoesNotContain(BlueWins, TestGame.VisibleArt(Overlay));
            Assert.Empty(CastleTowerMgr.RedCastle);
            Assert.Equal("Game Over", output.ToString().Trim());
            Assert.Equal(offers + 1, Guide.MarketplaceRequests);

            GameplayLogic.BaseGame ended = game.CurrentMode;
            // B on pad 0 after the end makes a new mode object and clears the win picture.
            TestGame.Press(0, GamepadInputCode.BUTTON_B);
            Assert.NotSame(ended, game.CurrentMode);
            Assert.Empty(TestGame.VisibleArt(Overlay));

            // In the next match red loses, and B from the keyboard then goes to the options
            // screen.
            TowerOf(red).TakeDamage(3);
            TestGame.Run(0.5f);
            Assert.Contains(BlueWins, TestGame.VisibleArt(Overlay));
            TestGame.Key(Keys.B);
            Assert.Same(game.OptionsScreen, GUICanvas.Instance.ContentControl);
        }

        [Fact]
        public void EnterPausesAndResumesTheMatch()
        {
            Game game = TestGame.StartMatch(Tower("Red", 0), Tower("Blue", 0));
            // Enter pauses the match: half a second of frames leaves TorqueTime unchanged. A
            // second Enter sets the time scale back to 1, and time moves again.
            TestGame.Key(Keys.Enter);
            Assert.True(game._paused);
            float time = game.Engine.TorqueTime;
            TestGame.Run(0.5f);
            Assert.Equal(time, game.Engine.TorqueTime);
            TestGame.Key(Keys.Enter);
            Assert.Equal(1, game.Engine.GameTimeScale);
            TestGame.Run(0.1f);
            Assert.True(game.Engine.TorqueTime > time);
        }

        [Fact]
        public void ReloadResetsAndStartsAFreshMatchThatEndsOnce()
        {
            T2DAnimatedSprite red = Tower("Red", 0), blue = Tower("Blue", 0);
            Game game = TestGame.StartMatch(red, blue);
            TestGame.Key(Keys.Enter);
            // Sets up a paused match with a win picture showing, so the reload has both to clear.
            GUI.MBGUI.Instance.toggleBlueWinImage(true);
            GameplayLogic.BaseGame first = game.CurrentMode;

            // ReloadLevel unpauses, ends the old mode, makes a new one and hides the overlay. The
            // scene's tower stays registered, and one red tower is listed.
            game.ReloadLevel();
            Assert.False(game._paused);
            Assert.Equal(1, game.Engine.GameTimeScale);
            Assert.True(first.GameOver);
            Assert.NotSame(first, game.CurrentMode);
            Assert.Empty(TestGame.VisibleArt(Overlay));
            Assert.True(red.IsRegistered);
            Assert.Single(CastleTowerMgr.RedCastle);

            // The new match still prints "Game Over" and shows blue's win when red's tower falls.
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                TowerOf(red).TakeDamage(3);
                TestGame.Run(0.5f);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal("Game Over", output.ToString().Trim());
            Assert.Contains(BlueWins, TestGame.VisibleArt(Overlay));
        }

        [Fact]
        public void MainMenuEndsTheMatchAndShowsTheFirstEntry()
        {
            Game game = TestGame.StartMatch(Tower("Red", 0), Tower("Blue", 0));
            GameplayLogic.BaseGame mode = game.CurrentMode;
            // Moves the highlight off Players first. Because MainMenu still shows Players
            // highlighted, the menu starts again at its first entry.
            TestGame.Key(Keys.Down);
            game.MainMenu();
            Assert.True(mode.GameOver);
            Assert.False(game.IsGameActive());
            Assert.Same(game.OptionsScreen, GUICanvas.Instance.ContentControl);
            Assert.Contains("data\\images\\GUI\\Menu2\\Players_Highlighted.png", TestGame.VisibleArt(game.OptionsScreen));
            Assert.Empty(CastleTowerMgr.BlueCastle);
        }

        [Fact]
        public void ObjectiveEntryShowsTheModePictureAndItsKeys()
        {
            Game game = TestGame.Instance;
            TestGame.Menu();
            TestGame.Scene();
            // Two Downs reach the Objective entry, and A opens it with the Castle Bomb picture. B
            // goes back to the menu.
            TestGame.Key(Keys.Down);
            TestGame.Key(Keys.Down);
            TestGame.Key(Keys.A);
            Assert.Same(game.ObjectivesScreen, GUICanvas.Instance.ContentControl);
            Assert.Equal(@"data\images\GUI\ObjCB.png", game.ObjectivesScreen.Bitmap);
            TestGame.Key(Keys.B);
            Assert.Same(game.OptionsScreen, GUICanvas.Instance.ContentControl);

            // From the objectives screen, A on pad 3 starts the match.
            game.LoadObjectives();
            TestGame.Press(3, GamepadInputCode.BUTTON_A);
            Assert.Same(game.PlayScreen, GUICanvas.Instance.ContentControl);
            Assert.True(game.IsGameActive());
            TestGame.Menu();
        }

        [Fact]
        public void SetGameModeChoosesTheModeThatLoadLevelMakes()
        {
            Game game = TestGame.Instance;
            TestGame.Menu();
            // Mode 2 is Deathmatch, which has its own objectives picture.
            game.SetGameMode(2);
            try
            {
                Assert.Equal("Deathmatch", game.GetActiveGameMode);
                game.LoadObjectives();
                Assert.Equal(@"data\images\GUI\ObjDM.png", game.ObjectivesScreen.Bitmap);
                // Only Castle Bomb loads a scene, so without one the arena has no camera.
                Assert.Throws<NullReferenceException>(() => game.LoadLevel());
                Assert.IsType<GameplayLogic.DeathmatchGame>(game.CurrentMode);
            }
            finally
            {
                // Sets the mode back to 0 so later tests load Castle Bomb.
                game.SetGameMode(0);
                TestGame.Menu();
            }
        }
    }
}
