using System.Linq;
using BelraDor.Player;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Assert = Xunit.Assert;

namespace BelraDor.Tests
{
    public class PlayerTests
    {
        internal static Game StartMatch(out T2DAnimatedSprite[] players)
        {
            TestGame.Menu();
            TestGame.Scene(Fixtures.Match(out players).ToArray());
            TestGame.Key(Keys.Up);
            TestGame.Key(Keys.A);
            return TestGame.Instance;
        }

        private static MBBasePlayer P(T2DAnimatedSprite sprite) { return sprite.Components.FindComponent<MBBasePlayer>(); }

        [Fact]
        public void JoiningAMatchGivesEachFighterItsControllerNameAndHealth()
        {
            Game game = StartMatch(out T2DAnimatedSprite[] players);
            Assert.Equal(4, game.Players.Count);
            Assert.IsNotType<MBAIController>(game.Players[0]);
            Assert.IsType<MBAIController>(game.Players[1]);
            Assert.Equal("RED_KNI", P(players[0]).PlayerName);
            Assert.Equal("BLUE_VIK", P(players[3]).PlayerName);
            Assert.Equal(10, P(players[0]).Health);
            Assert.Equal(7, P(players[1]).Health);
            TestGame.Run(0.2f);
            Assert.True(players[0].Position.Y > 0);
            T2DSceneObject floor = Fixtures.Floor(0, 20);
            TorqueObjectDatabase.Instance.Register(floor);
            Fixtures.Land(players[0], floor);
            Assert.True(P(players[0]).OnGround);
            TestGame.Menu();
        }
    }
}
