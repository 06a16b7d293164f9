/*
 * Checks the notification server's Placeholders substitution and its Log file, with an English UI
 * so the region comes out as en-US.
 */
using System;
using System.IO;
using Microsoft.Win32;
using NotificationServer_Local;
using Xunit;

namespace Tests.NotificationServer
{
    /// <summary>The toast server's placeholders and log.</summary>
    public class ToastServerTests
    {
        public ToastServerTests() => TestEnv.EnglishUI();

        [Fact]
        public void PlaceholdersFillDefaultsAndAddedKeys()
        {
            // Source of the {obviRoWinCoreDir} value checked below.
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\dravaNo\\obviRoWare", "Home Directory", "/opt/obviRo/");
            var ph = new Placeholders();
            ph.Add("{DevName}", "Wireless device");
            // A second Add for the same key replaces the first value.
            ph.Add("{DevName}", "Device with display");
            // Known keys are filled, {Region} from the UI culture and {obviRoWinCoreDir} from the
            // registry; a key it does not know stays as written.
            Assert.Equal("Device with display in en-US at /opt/obviRo/ {Unknown}", ph.Translate("{DevName} in {Region} at {obviRoWinCoreDir} {Unknown}"));
            // The temp folder gets dravaNo and a backslash appended, whatever separator the
            // platform uses.
            Assert.Equal(Path.GetTempPath() + "dravaNo\\", ph.Translate("{obviRoTmpDir}"));
        }

        [Fact]
        public void LogAppendsMessagesToItsFile()
        {
            string file = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\dravaNo\obviRoWare\zalviNex.log";
            Log.Init();
            Log.Message("first\n");
            Log.Message("second\n");
            string[] lines = File.ReadAllLines(file);
            // Each message's own newline ends its line, and Log puts a prefix ending in a closing
            // parenthesis, a colon and a space before the text.
            Assert.EndsWith("): first", lines[lines.Length - 2]);
            Assert.EndsWith("): second", lines[lines.Length - 1]);
        }
    }
}
