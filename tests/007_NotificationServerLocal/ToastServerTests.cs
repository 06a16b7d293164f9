using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.QueryStringDotNET;
using Microsoft.Win32;
using NotificationServer_Local;
using Xunit;

namespace Tests.NotificationServer
{
    /// <summary>The toast server's placeholders, log and driver command line.</summary>
    public class ToastServerTests
    {
        public ToastServerTests() => TestEnv.EnglishUI();

        [Fact]
        public void PlaceholdersFillDefaultsAndAddedKeys()
        {
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\dravaNo\\obviRoWare", "Home Directory", "/opt/obviRo/");
            var ph = new Placeholders();
            ph.Add("{DevName}", "Wireless device");
            ph.Add("{DevName}", "Device with display");
            Assert.Equal("Device with display in en-US at /opt/obviRo/ {Unknown}", ph.Translate("{DevName} in {Region} at {obviRoWinCoreDir} {Unknown}"));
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
            Assert.EndsWith("): first", lines[lines.Length - 2]);
            Assert.EndsWith("): second", lines[lines.Length - 1]);
        }

        [Fact]
        public void DriverCommandLineGivesItsKeysAndMissingOnesThrow()
        {
            // App.OnStartup joins the arguments and parses them as one query string.
            string argsCat = string.Concat(new[] { "action=LowBattery", "&GUID=D6B99C35&FileName=C:%5CNews%20Files%5CDefNews.xml", "&BatteryLevel=15" });
            QueryString qs = QueryString.Parse(argsCat);
            Assert.Equal("LowBattery", qs["action"]);
            Assert.Equal("C:\\News Files\\DefNews.xml", qs["FileName"]);
            Assert.True(qs.TryGetValue("BatteryLevel", out var level) && level == "15");
            Assert.False(qs.TryGetValue("ProductID", out _));
            Assert.Throws<KeyNotFoundException>(() => qs["ProductID"]);
        }
    }
}
