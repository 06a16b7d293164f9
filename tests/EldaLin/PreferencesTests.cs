/*
 * Checks Preferences over the numpad's settings object, read by reflection as
 * Properties.Settings.Default, which each test resets to its defaults first.
 */
using System.Configuration;
using _eldaLin;
using Xunit;

namespace Tests.EldaLin
{
    /// <summary>The numpad's preferences over its user settings (the options page and placement rest on them).</summary>
    public class PreferencesTests
    {
        /// <summary>
        /// Looked up by name in Preferences' assembly and read through the static Default property,
        /// so Reset and the indexer below act on the object Default returns.
        /// </summary>
        static readonly ApplicationSettingsBase Settings = (ApplicationSettingsBase)typeof(Preferences).Assembly
            .GetType("_eldaLin.Properties.Settings").GetProperty("Default").GetValue(null);

        public PreferencesTests()
        {
            // HOME points at the tests' temporary folder before Reset writes the user.config.
            Assert.NotNull(TestEnv.Root);
            Settings.Reset();
        }

        [Fact]
        public void NextToInputCheckBoxSwitchesBetweenCaretAndLastPosition()
        {
            // After Reset the flag is true; setting it false switches InitialPosition to
            // LastPosition, and setting it true switches back.
            Assert.True(Preferences.NextToInputCursor);
            Preferences.NextToInputCursor = false;
            Assert.Equal(Preferences.eInitialPosition.LastPosition, Preferences.InitialPosition);
            Assert.False(Preferences.NextToInputCursor);
            Preferences.NextToInputCursor = true;
            Assert.Equal(Preferences.eInitialPosition.NextToInputCursor, Preferences.InitialPosition);
        }

        [Fact]
        public void UnknownStoredPositionFallsBackToNextToInputCursor()
        {
            // The stored string names no eInitialPosition member; reading maps it to
            // NextToInputCursor instead of throwing.
            Settings["InitialPosition"] = "Somewhere";
            Assert.Equal(Preferences.eInitialPosition.NextToInputCursor, Preferences.InitialPosition);
        }

        [Fact]
        public void SizeDefaultsToTheDesignSize()
        {
            Assert.Equal(new System.Windows.Point(200, 260), Preferences.Size);
        }
    }
}
