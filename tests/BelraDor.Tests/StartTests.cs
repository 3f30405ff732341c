/*
 * Drives the shared test game through its opening. The splash screen stays up for about eight
 * seconds of 1/60 s frames and then gives way to the options menu, or gives way earlier on a key
 * release. The test also checks which bitmaps the menu shows.
 */
using GarageGames.Torque.GUI;
using GarageGames.Torque.Platform;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BelraDor.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashFadesThenShowsTheOptionsMenu()
        {
            Game game = TestGame.Instance;
            Assert.Same(game.SplashScreen, TestGame.FirstContent);
            Assert.NotNull(game.Engine.SFXDevice);

            GUICanvas.Instance.SetContentControl(game.SplashScreen);
            // After 7.8 s the splash must still be the content, and 0.3 s more must switch to the
            // options menu, so the switch falls between those two times.
            TestGame.Run(7.8f);
            Assert.Same(game.SplashScreen, GUICanvas.Instance.ContentControl);
            TestGame.Run(0.3f);
            Assert.Same(game.OptionsScreen, GUICanvas.Instance.ContentControl);
            Assert.Contains("data\\images\\GUI\\Menu2\\MenuBG_trial.png", TestGame.VisibleArt(game.OptionsScreen));
            Assert.Contains("data\\images\\GUI\\Overlay.png", TestGame.VisibleArt(game.OptionsScreen));
        }

        [Fact]
        public void AKeyReleaseEndsTheSplashEarly()
        {
            Game game = TestGame.Instance;
            GUICanvas.Instance.SetContentControl(game.SplashScreen);
            TestGame.Run(1.0f);
            TestGame.Key(Keys.Space);
            Assert.Same(game.OptionsScreen, GUICanvas.Instance.ContentControl);
        }
    }
}
