/*
 * Drives the options menu with keyboard keys and gamepad buttons through TestGame. It reads the
 * menu's state from the art it shows and from its player ids. The tests cover moving between the
 * four entries, choosing fighters for both slots, holding fighters during the trial, the
 * marketplace button, and which pads start the match. Trial mode is on in the shared
 * TestGame.Instance, so tests that turn it off, or add signed-in gamers, undo this in finally.
 */
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BelraDor.Tests
{
    public class MenuTests
    {
        private const string Menu2 = "data\\images\\GUI\\Menu2\\";

        [Fact]
        public void UpAndDownMoveThroughTheEntriesWithWraparound()
        {
            GUI.OptionsScreen menu = TestGame.Menu();
            Assert.Contains(Menu2 + "Players_Highlighted.png", TestGame.VisibleArt(menu));
            Assert.Contains(Menu2 + "Players_P2_CPU.png", TestGame.VisibleArt(menu));

            // The entries run Players, Controls, Objective, Start. Two Downs from Objective wrap
            // to Players, and Up from Players wraps to Start. Pad 1's DOWN moves the same
            // highlight as the keyboard.
            TestGame.Key(Keys.Down);
            Assert.Contains(Menu2 + "Controls_Highlighted.png", TestGame.VisibleArt(menu));
            TestGame.Press(1, GamepadInputCode.DOWN);
            Assert.Contains(Menu2 + "Objective_Highlighted_trial.png", TestGame.VisibleArt(menu));
            TestGame.Key(Keys.Down);
            TestGame.Key(Keys.Down);
            Assert.Contains(Menu2 + "Players_Highlighted.png", TestGame.VisibleArt(menu));
            TestGame.Key(Keys.Up);
            Assert.Contains(Menu2 + "Start_Highlighted.png", TestGame.VisibleArt(menu));
        }

        [Fact]
        public void PlayerSelectionCyclesFightersAndSkipsTheOtherSlot()
        {
            GUI.OptionsScreen menu = TestGame.Menu();
            // Player 2 gets no pad, and trial mode is turned off so the fighters can change.
            TestGame.Instance.Player2PadID = -1;
            Guide.IsTrialMode = false;
            try
            {
                TestGame.Key(Keys.A);
                Assert.Contains(Menu2 + "Players_P1.png", TestGame.VisibleArt(menu));
                Assert.Contains(Menu2 + "Players_RedKnight.png", TestGame.VisibleArt(menu));
                // Left on fighter 0 gives 3, so fighter ids wrap around.
                TestGame.Key(Keys.Left);
                Assert.Equal(3, menu.GetPlayer1ID());

                TestGame.Key(Keys.Down);
                Assert.Contains(Menu2 + "Players_P2.png", TestGame.VisibleArt(menu));
                // Slot 2 starts at 4. Right wraps it to 0, Left returns it to 4, and the next Left
                // skips 3, player 1's fighter, and lands on 2.
                TestGame.Key(Keys.Right);
                Assert.Equal(0, menu.GetPlayer2ID());
                TestGame.Key(Keys.Left);
                Assert.Equal(4, menu.GetPlayer2ID());
                TestGame.Key(Keys.Left);
                Assert.Equal(2, menu.GetPlayer2ID());
                Assert.True(menu.IsTwoPlayer());

                // Leaving the selection with two fighters chosen asks for sign-in once, with two
                // panes.
                int signIns = Guide.SignInRequests;
                TestGame.Key(Keys.B);
                Assert.Contains(Menu2 + "Players_Highlighted.png", TestGame.VisibleArt(menu));
                Assert.Contains(Menu2 + "Players_P2_BlueGerman.png", TestGame.VisibleArt(menu));
                Assert.Equal(signIns + 1, Guide.SignInRequests);
                Assert.Equal(2, Guide.LastSignInPaneCount);

                // From 2, Right skips 3 and gives 4. Confirming again asks for no further sign-in.
                TestGame.Key(Keys.A);
                TestGame.Key(Keys.Down);
                TestGame.Key(Keys.Right);
                Assert.Equal(4, menu.GetPlayer2ID());
                TestGame.Key(Keys.A);
                Assert.Equal(signIns + 1, Guide.SignInRequests);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void TrialHoldsTheFightersUntilTheTrialEnds()
        {
            Game game = TestGame.Instance;
            GUI.OptionsScreen menu = TestGame.Menu();
            // During the trial the fighters stay 0 and 4, and Right leaves slot 2 at 4 with the
            // CPU picture shown.
            Assert.True(game.isTrial());
            Assert.Equal(0, menu.GetPlayer1ID());
            Assert.Equal(4, menu.GetPlayer2ID());

            TestGame.Key(Keys.A);
            TestGame.Key(Keys.Down);
            TestGame.Key(Keys.Right);
            Assert.Equal(4, menu.GetPlayer2ID());
            Assert.Contains(Menu2 + "Players_CPU.png", TestGame.VisibleArt(menu));
            TestGame.Key(Keys.B);

            // Once the trial ends, one frame switches to the full background. Right then moves
            // slot 2 from 4 past 0, player 1's fighter, to 1.
            Guide.IsTrialMode = false;
            try
            {
                TestGame.Run(0.05f);
                Assert.Contains(Menu2 + "MenuBG.png", TestGame.VisibleArt(menu));
                TestGame.Key(Keys.A);
                TestGame.Key(Keys.Down);
                TestGame.Key(Keys.Right);
                Assert.Equal(1, menu.GetPlayer2ID());
            }
            finally
            {
                // Back in the trial, one frame restores the trial background.
                Guide.IsTrialMode = true;
                TestGame.Run(0.05f);
            }
            Assert.Contains(Menu2 + "MenuBG_trial.png", TestGame.VisibleArt(menu));
        }

        [Fact]
        public void MarketplaceButtonOffersThePurchaseToThePressingPad()
        {
            TestGame.Menu();
            int signIns = Guide.SignInRequests, offers = Guide.MarketplaceRequests;
            // With no gamer signed in on pad 1, X asks for sign-in instead of making an offer.
            TestGame.Press(1, GamepadInputCode.BUTTON_X);
            Assert.Equal(signIns + 1, Guide.SignInRequests);

            // A gamer on PlayerIndex.Two who may buy content. Pad 1's X now opens one offer for
            // that player, while pad 0, which has no gamer, gets a sign-in request.
            SignedInGamer gamer = new SignedInGamer(PlayerIndex.Two, true);
            gamer.Privileges.AllowPurchaseContent = true;
            Gamer.SignedInGamers.Add(gamer);
            try
            {
                TestGame.Press(1, GamepadInputCode.BUTTON_X);
                Assert.Equal(offers + 1, Guide.MarketplaceRequests);
                Assert.Equal(PlayerIndex.Two, Guide.LastMarketplacePlayer);
                TestGame.Press(0, GamepadInputCode.BUTTON_X);
                Assert.Equal(signIns + 2, Guide.SignInRequests);

                // Outside the trial, X makes no offer.
                Guide.IsTrialMode = false;
                TestGame.Press(1, GamepadInputCode.BUTTON_X);
                Assert.Equal(offers + 1, Guide.MarketplaceRequests);
            }
            finally
            {
                Guide.IsTrialMode = true;
                Gamer.SignedInGamers.Clear();
            }
        }
    
        [Fact]
        public void StartLoadsTheLevelForThePressingPad()
        {
            Game game = TestGame.Instance;
            GUI.OptionsScreen menu = TestGame.Menu();
            TestGame.Scene();
            TestGame.Key(Keys.Up);
            // Pad 2's A on Start makes pad 2 player 1's pad and puts player 2 on pad 3. It also
            // hides the menu background and shows the play screen.
            TestGame.Press(2, GamepadInputCode.BUTTON_A);

            Assert.False(menu.m_MenuBG.Visible);
            Assert.Equal(2, game.Player1PadID);
            Assert.Equal(3, game.Player2PadID);
            Assert.True(game.IsGameActive());
            Assert.Same(game.PlayScreen, GUICanvas.Instance.ContentControl);

            TestGame.Menu();
            TestGame.Key(Keys.Up);
            // The keyboard's A gives player 1 pad id 4, and player 2 stays on 3. When pad 3
            // starts, player 2 gets pad 2.
            TestGame.Key(Keys.A);
            Assert.Equal(4, game.Player1PadID);
            Assert.Equal(3, game.Player2PadID);

            TestGame.Menu();
            TestGame.Key(Keys.Up);
            TestGame.Press(3, GamepadInputCode.BUTTON_A);
            Assert.Equal(2, game.Player2PadID);
            TestGame.Menu();
        }
    }
}
