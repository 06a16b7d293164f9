/*
 * Checks LcdCfg against the shipped lcdcfg.xml and against small files written under TestEnv.Root:
 * device lookup by product ID, layout, key presses and icon paths, what a bad file does to data
 * already read, the Observer picking up a rewrite, and the order in which Log appends lines.
 * Device answers from the file straight after ReadFile, with no explicit Read. Subscribing to
 * LcdCfgChanged hands over the current data at once, and several tests rely on that before any
 * file changes.
 */
using System;
using System.IO;
using System.Threading;
using briteza;
using Xunit;

namespace Tests.BriteZa
{
    /// <summary>Reading lcdcfg.xml, and the Observer that rereads it on change.</summary>
    public class LcdCfgTests
    {
        static readonly string Shipped = Path.Combine(TestEnv.Repo, "BriteZa.VirtualLCD", "lcdcfg.xml");

        /// <summary>
        /// Builds an LcdCfg whose data come from the given file; callers query it without calling
        /// Read first.
        /// </summary>
        static LcdCfg ReadFile(string file)
        {
            var cfg = new LcdCfg();
            cfg.CfgReader = new LcdCfg.XmlReader(file);
            return cfg;
        }

        [Fact]
        public void ShippedFileHasEveryDeviceTheHostCreatesPanelsFor()
        {
            LcdCfg received = null;
            var cfg = ReadFile(Shipped);
            // The handler runs during the subscription itself, so received is already set on the
            // next line although the file was never touched.
            cfg.LcdCfgChanged += (s, e) => received = e.LcdCfg;
            Assert.Same(cfg, received);
            foreach (int pid in new[] { 50729, 50731, 50737, 50738, 50739 })
                Assert.NotNull(cfg.Device(pid));
            var sp3 = cfg.Device(50739);
            Assert.Equal(82u, sp3.Layout.LCDIntensity);
            Assert.Equal(LcdCfg.ButtonStyle.IconsAndText, sp3.Layout.ButtonStyle);
            // ButtonPressed comes back lower-cased, as the next test shows with V3DK_2; v3dk_12 is
            // not marked as pressed in the shipped file.
            Assert.Equal("v3dk_invalid", sp3.ButtonPressed);
            Assert.False(sp3.IsKeyPress("v3dk_12"));
        }

        /// <summary>
        /// Device content goes after ProductID C633, which Device finds as 0xC633 (50739), so the
        /// product ID text is read as hexadecimal.
        /// </summary>
        static string Device(string inner) =>
            "<LCDCfg><Device><ProductID>C633</ProductID>" + inner + "</Device></LCDCfg>";

        [Fact]
        public void KeysLayoutAndPressedButtonAreRead()
        {
            string file = Path.Combine(TestEnv.Root, Guid.NewGuid() + ".xml");
            // The pressed button and both Button keys are written upper-case and queried
            // lower-case; the Image source uses the img prefix declared on its element, bound to
            // the relative folder images/.
            File.WriteAllText(file, Device("<InfoLine><ButtonPressed>V3DK_2</ButtonPressed><Image xmlns:img=\"images/\"><Source>[img:icon.png]</Source></Image></InfoLine><Layout><LCDIntensity>0</LCDIntensity><ButtonStyle>TextOnly</ButtonStyle><TextSize>Small</TextSize></Layout>"
                + "<Button><V3DK>V3DK_2</V3DK><Pressed>true</Pressed></Button><Button><V3DK>V3DK_3</V3DK><Pressed>false</Pressed></Button>"));
            var sp3 = ReadFile(file).Device(0xC633);
            Assert.Equal("v3dk_2", sp3.ButtonPressed);
            Assert.True(sp3.IsKeyPress("v3dk_2"));
            Assert.False(sp3.IsKeyPress("v3dk_3"));
            Assert.Equal(0u, sp3.Layout.LCDIntensity);
            Assert.Equal(LcdCfg.ButtonStyle.TextOnly, sp3.Layout.ButtonStyle);
            Assert.Equal(LcdCfg.TextSize.Small, sp3.Layout.TextSize);
            // A relative prefix is taken against the file's folder.
            Assert.Equal(new Uri(Path.Combine(TestEnv.Root, "images", "icon.png")), sp3.AppIcon);
        }

        [Theory]
        [InlineData("<Filters><Rotation>maybe</Rotation></Filters>")]
        [InlineData("<ProductID>XYZ</ProductID>")]
        public void BadFileThrowsFromReadAndKeepsThePreviousData(string bad)
        {
            string file = Path.Combine(TestEnv.Root, Guid.NewGuid() + ".xml");
            // A valid first version, so the first read succeeds and the device exists before the
            // file goes bad.
            File.WriteAllText(file, Device(""));
            var cfg = ReadFile(file);
            File.WriteAllText(file, "<LCDCfg><Device>" + bad + "</Device></LCDCfg>");
            // Moves the write time a minute ahead, so the rewrite cannot carry the same write time
            // as the first version.
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(1));
            // Either bad value, a Rotation that is not a boolean or a ProductID that is not
            // hexadecimal, makes Read throw, and the device read before must still be there
            // afterwards.
            Assert.ThrowsAny<Exception>(() => cfg.Read());
            Assert.NotNull(cfg.Device(0xC633));
        }

        [Fact]
        public void ObserverRaisesLcdCfgChangedWhenTheFileChanges()
        {
            string dir = null;
            // GetDir fills dir with the folder that holds the lcdcfg.xml the Observer reads.
            LcdCfg.GetDir(ref dir);
            string file = Path.Combine(dir, "lcdcfg.xml");
            // An LCD switched off in the file is off at once: subscribing hands over the current data.
            File.WriteAllText(file, File.ReadAllText(Shipped).Replace("<LCDIntensity>82</LCDIntensity>", "<LCDIntensity>0</LCDIntensity>"));
            using (var observer = new LcdCfg.Observer())
            using (var changed = new ManualResetEventSlim())
            {
                uint? intensity = null;
                // The handler runs on every raise, including the one during subscription; only
                // intensity 40 sets the event, so the initial 0 does not end the wait.
                observer.LcdCfgChanged += (s, e) => { intensity = e.LcdCfg.Device(50739).Layout.LCDIntensity; if (intensity == 40) changed.Set(); };
                Assert.Equal(0u, intensity);
                File.WriteAllText(file, File.ReadAllText(Shipped).Replace("<LCDIntensity>82</LCDIntensity>", "<LCDIntensity>40</LCDIntensity>"));
                // Waits up to 20 seconds for the Observer to notice the rewrite; Wait returns
                // false on timeout, which fails the test.
                Assert.True(changed.Wait(TimeSpan.FromSeconds(20)));
            }
        }

        [Fact]
        public void LogAppendsLinesToItsFile()
        {
            Log.Init();
            Log.Message("first", false);
            Log.Message("second", false);
            // Earlier runs may have left lines in the file, so only the last two are checked, in
            // order.
            string[] lines = File.ReadAllLines(Log.FileName);
            Assert.EndsWith("first", lines[lines.Length - 2]);
            Assert.EndsWith("second", lines[lines.Length - 1]);
        }
    }
}
