/*
 * Tests MenuCfg against the shipped configuration. Before each test, the constructor copies every
 * file of radial_menus/cfg into the directory LcdCfg.GetDir reports, so each test starts from the
 * shipped menucfg.xml. The tests then read that file, delete it, or edit it and wait for
 * MenuCfgChanged.
 */
using System;
using System.IO;
using System.Threading;
using radial_menus;
using Xunit;

namespace Tests.RadialMenus
{
    /// <summary>The radial menu's configuration, read from menucfg.xml in the config directory.</summary>
    public class MenuCfgTests
    {
        readonly string file;

        public MenuCfgTests()
        {
            string dir = null;
            // GetDir fills dir through the ref. Copying with overwrite set removes edits left by
            // an earlier test.
            briteza.LcdCfg.GetDir(ref dir);
            foreach (string shipped in Directory.GetFiles(Path.Combine(TestEnv.Repo, "radial_menus", "cfg")))
                File.Copy(shipped, Path.Combine(dir, Path.GetFileName(shipped)), true);
            file = Path.Combine(dir, "menucfg.xml");
        }

        [Fact]
        public void ShippedMenuGivesTextsImagesStyleAndGestures()
        {
            using (var cfg = new MenuCfg())
            {
                var menu = cfg.CurrentMenu;
                Assert.Equal("FourButton", menu.Style);
                Assert.True(menu.Gestures);
                Assert.Equal("Top view", menu.Text(VBUTTON.RMB_NORTH));
                Assert.Equal("Left view", menu.Text(VBUTTON.RMB_WEST));
                Assert.Equal(32, menu.Image(VBUTTON.RMB_EAST).Width);
                // A button with no entry gives an empty text and a null image.
                Assert.Equal("", menu.Text(VBUTTON.RMB_MIDDLE));
                Assert.Null(menu.Image(VBUTTON.RMB_MIDDLE));
            }
        }

        [Fact]
        public void MissingFileLeavesNoMenu()
        {
            File.Delete(file);
            using (var cfg = new MenuCfg())
            {
                MenuCfg received = null;
                // received is set before the assert only if subscribing raises MenuCfgChanged at
                // once with the current config, which this test requires.
                cfg.MenuCfgChanged += (s, e) => received = e.MenuCfg;
                Assert.Same(cfg, received);
                Assert.Null(cfg.CurrentMenu);
            }
        }

        [Fact]
        public void FileChangeRaisesMenuCfgChangedWithTheNewMenu()
        {
            using (var cfg = new MenuCfg())
            using (var changed = new ManualResetEventSlim())
            {
                cfg.MenuCfgChanged += (s, e) => { if (e.MenuCfg.CurrentMenu?.Text(VBUTTON.RMB_NORTH) == "Zoom") changed.Set(); };
                // Edits the file on disk. The handler waits for an event whose menu shows the new
                // north text, since an earlier event may still carry the old menu; the Gestures
                // change is checked after that.
                File.WriteAllText(file, File.ReadAllText(file).Replace("Top view", "Zoom").Replace("<Gestures>true", "<Gestures>false"));
                Assert.True(changed.Wait(TimeSpan.FromSeconds(20)));
                Assert.False(cfg.CurrentMenu.Gestures);
            }
        }
    }
}
