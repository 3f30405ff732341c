/*
 * Checks that ConfigGame.GetXmlValues loads the settings file's values: four players, gamepad
 * input rather than keyboard, single-player mode and a loopback server address.
 */
using MBConfig;
using Xunit;

namespace BelraDor.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void GetXmlValuesReadsTheSettingsFile()
        {
            ConfigGame.GetXmlValues();

            Assert.Equal(4, ConfigGame.PlayerCount);
            Assert.False(ConfigGame.UsingKeyboard);
            Assert.True(ConfigGame.SinglePlayerMode);
            Assert.Equal("127.0.0.1", ConfigGame.ServerIP);
        }
    }
}
