/*
 * Runs the galdaZo panel form under Mono WinForms against a copy of the shipped data, whose path
 * the constructor stores as the Home Directory registry value. Each test starts the form with
 * Started, finds its buttons and labels among the form's controls, and drives them through the
 * protected or private handlers a click would reach, either by subclassing or through Call's
 * reflection. Changes the panel saves go to a per-user galdaZo.xml, deleted before and after each
 * test, and a new ControlXml reads them back. The last test runs the program's Main twice in
 * separate AppDomains to see the closing position come back.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using _galdaZo;
using Microsoft.Win32;
using Xunit;

namespace Tests.GaldaZo
{
    /// <summary>The panel's jobs, run on a fresh copy of the shipped data as its Home Directory.</summary>
    public class PanelTests : IDisposable
    {
        const string HomeKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\dravaNo\\3DxWare";
        readonly string home;
        readonly string userFile;

        public PanelTests()
        {
            TestEnv.EnglishUI();
            // A fresh copy per test, so applets enabled or disabled by one test do not carry over
            // into the next.
            home = TestEnv.CopyOf("_galdaZo/data") + Path.DirectorySeparatorChar;
            Registry.SetValue(HomeKey, "Home Directory", home);
            // The per-user settings file the panel saves to; deleting it makes the form start from
            // the data in the copy, and File.Delete does nothing if the file is missing.
            userFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "dravaNo", "3DxWare", "galdaZo", "galdaZo.xml");
            File.Delete(userFile);
        }

        public void Dispose() => File.Delete(userFile);

        /// <summary>
        /// Walks from the runtime type up through the base types to the first one that declares the
        /// non-public instance method; DeclaredOnly is used because a private method of a base type
        /// is not found through a derived type.
        /// </summary>
        static void Call(object target, string method, params object[] args)
        {
            Type type = target.GetType();
            while (type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly) == null) type = type.BaseType;
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(target, args);
        }

        /// <summary>
        /// Show plus one DoEvents pass lets the form's load and layout run, so its buttons exist
        /// when the caller looks for them.
        /// </summary>
        static _galdaZoForm Started()
        {
            var form = new _galdaZoForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        static _galdaZoButton[] Buttons(Form form) => form.Controls.OfType<_galdaZoButton>().ToArray();

        /// <summary>
        /// Writes an applet file labelled with its own file name, with the icon set every applet
        /// here gets, followed by the given body.
        /// </summary>
        void WriteApplet(string name, string body)
        {
            File.WriteAllText(Path.Combine(home, "galdaZo", name), "<A><en-US><Label>" + name + "</Label><Icon>icons/applet.png</Icon><IconSelected>icons/applet_sel.png</IconSelected><IconPressed>icons/applet_press.png</IconPressed><ToolTip>t</ToolTip>" + body + "</en-US></A>");
        }

        [Fact]
        public void StartShowsEnabledAppletsInThreeColumnGridWithCaption()
        {
            using (var form = Started())
            {
                var buttons = Buttons(form);
                // Only enabled applets appear, in the shipped order.
                Assert.Equal(new[] { "Terminal", "Files", "Web Help", "Calculator", "Editor", "Clock", "System Monitor" }, buttons.Select(b => b.Applet.Label));
                // Columns step 96 from x 24, so the third button is at 24 + 2 × 96 = 216; the
                // fourth wraps to the second row, 112 lower at y 214.
                Assert.Equal(new Point(24, 102), buttons[0].Location);
                Assert.Equal(new Point(216, 102), buttons[2].Location);
                Assert.Equal(new Point(24, 214), buttons[3].Location);
                Assert.Contains(form.Controls.OfType<Label>(), l => l.Text == "Show at system startup");
            }
            // A settings file that does not parse is reported, and the panel starts empty.
            Directory.CreateDirectory(Path.GetDirectoryName(userFile));
            // An unclosed root element, so the file cannot be parsed.
            File.WriteAllText(userFile, "<Control>");
            var reported = new System.Collections.Generic.List<string>();
            // The report is modal and blocks Started; this WinForms timer still ticks inside its
            // message loop, and every 100 ms it records the caption of each open MessageBoxForm,
            // Mono's message box window, and closes it.
            var closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    reported.Add(box.Text);
                    box.Close();
                }
            };
            closer.Start();
            using (var form = Started())
                Assert.Empty(Buttons(form));
            closer.Stop();
            // Exactly one box was shown, with the program's caption.
            Assert.Equal(new[] { "galdaZo" }, reported);
        }

        /// <summary>
        /// Exposes the protected mouse handlers, so a test can click, enter and leave an 80 × 80
        /// button at 0,0 without real input.
        /// </summary>
        class ClickableButton : _galdaZoButton
        {
            public ClickableButton(_galdaZoForm form, ControlXml file, Applet applet) : base(form, file, applet, 0, 0, 80, 80) { }
            public void Click(MouseButtons button) => OnMouseClick(new MouseEventArgs(button, 1, 1, 1, 0));
            public void Enter() => OnMouseEnter(EventArgs.Empty);
            public void Leave() => OnMouseLeave(EventArgs.Empty);
        }

        [Fact]
        public void LeftClickStartsTheCommandAndRightClickDoesNot()
        {
            // Each run appends one line, ran, to ran.txt; the XML entities give the shell its >>
            // redirection.
            WriteApplet("run.xml", "<Command>/bin/sh</Command><Arguments>-c \"echo ran &gt;&gt; ran.txt\"</Arguments>");
            // Built straight from the file rather than taken from the panel's list, with position
            // 1, the applet folder and enabled set to true.
            var applet = new Applet(new AppletXml(Path.Combine(home, "galdaZo", "run.xml")), "run.xml", 1, Path.Combine(home, "galdaZo") + Path.DirectorySeparatorChar, true);
            using (var form = Started())
            {
                var button = new ClickableButton(form, form.ControlFile, applet);
                string marker = Path.Combine(home, "galdaZo", "ran.txt");
                // Right click first: if it also started the command, the file would get a second
                // line.
                button.Click(MouseButtons.Right);
                button.Click(MouseButtons.Left);
                // Polls up to 50 × 100 ms = 5 s for the file, then waits 300 ms more, so a late
                // second run would have written before the lines are counted.
                for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
                Thread.Sleep(300);
                Assert.Equal(new[] { "ran" }, File.ReadAllLines(marker));
            }
        }

        [Fact]
        public void HoverPressAndLeaveSwapTheIcons()
        {
            using (var form = Started())
            {
                var button = new ClickableButton(form, form.ControlFile, form.ControlFile.AppletList[0]);
                // The colour at the centre of the 80 × 80 image shows which icon is displayed.
                Func<Color> centre = () => ((Bitmap)button.Image).GetPixel(40, 40);
                Color normal = centre();
                button.Enter();
                Color hover = centre();
                // MouseDown is handled by a private method of the button, so it is invoked by name
                // with a left-button event.
                Call(button, "_galdaZoButton_MouseDown", button, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                Color pressed = centre();
                button.Leave();
                // The normal, hover and pressed icons must all differ, and leaving restores the
                // normal one.
                Assert.Equal(3, new[] { normal, hover, pressed }.Distinct().Count());
                Assert.Equal(normal, centre());
            }
        }

        [Fact]
        public void DeleteAppletDisablesItInUserFileAndRebuildsGrid()
        {
            using (var form = Started())
            {
                // Index 1 is Files, in the shipped order checked in the first test.
                var files = Buttons(form)[1];
                // The first item of the button's context menu deletes the applet; OnItemClicked is
                // protected on the strip, so Call reaches it.
                Call(files.ContextMenuStrip, "OnItemClicked", new ToolStripItemClickedEventArgs(files.ContextMenuStrip.Items[0]));
                // Seven minus one: the grid was rebuilt without Files.
                Assert.Equal(6, Buttons(form).Length);
                Assert.DoesNotContain(Buttons(form), b => b.Applet.Label == "Files");
                // A new ControlXml reads the saved user file, where Files is now disabled rather
                // than removed.
                Assert.False(new ControlXml().AppletList.Single(a => a.Label == "Files").Enabled);
                Assert.True(File.Exists(userFile));
            }
        }

        [Fact]
        public void AddAppletListsDisabledAndEnablesTheChosenOne()
        {
            using (var form = Started())
            using (var dialog = new AddAppletForm(form, form.ControlFile))
            {
                var list = dialog.Controls.OfType<ListBox>().Single();
                Assert.Equal(new[] { "Broken Tool", "Eyes", "Logo" }, list.Items.Cast<string>());
                list.SelectedItem = "Eyes";
                // OK is pressed through its protected OnClick, and the panel grows from seven
                // buttons to eight.
                Call(dialog.Controls.OfType<Button>().Single(b => b.Text == "OK"), "OnClick", EventArgs.Empty);
                Assert.Equal(8, Buttons(form).Length);
                Assert.True(new ControlXml().AppletList.Single(a => a.Label == "Eyes").Enabled);
            }
        }

        [Fact]
        public void CaptionClickTogglesAndSavesShowAtStartup()
        {
            using (var form = Started())
            {
                var caption = form.Controls.OfType<Label>().Single(l => l.Name == "ShowAtStartupLabel");
                // Each click flips ShowAtStartup and saves it at once: a new ControlXml sees false
                // after the first click and true after the second.
                Call(caption, "OnClick", EventArgs.Empty);
                Assert.False(new ControlXml().ShowAtStartup);
                Call(caption, "OnClick", EventArgs.Empty);
                Assert.True(new ControlXml().ShowAtStartup);
            }
        }

        /// <summary>One start of the program's Main in an AppDomain of its own on its galdaZo.exe.config, as a new process has it: returns where the panel opened, then moves it to 100,120 and closes it.</summary>
        static Point StartMoveAndClose()
        {
            string exe = typeof(_galdaZoForm).Assembly.Location;
            // Flushing writes the registry values set by the constructor to the store before the
            // program's Main reads them in the new domain.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\dravaNo\\3DxWare"))
                key.Flush();
            // ApplicationBase and ConfigurationFile make the domain load galdaZo.exe.config as its
            // own, so user settings are kept where a real start would keep them.
            AppDomain domain = AppDomain.CreateDomain("galdaZo", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(exe), ConfigurationFile = exe + ".config" });
            // Not unloaded: under Mono, unloading a domain that ran WinForms crashes the test host later.
            domain.DoCallBack(() =>
            {
                // Runs inside the new domain: an English UI, and MoveAndClose hooked to run once
                // the panel's message loop goes idle.
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                Application.Idle += MoveAndClose;
            });
            // Runs Main, which returns once MoveAndClose has closed the form; the opening position
            // it stored is then read back from the domain's data.
            domain.ExecuteAssembly(exe);
            return (Point)domain.GetData("opened");
        }

        static void MoveAndClose(object sender, EventArgs e)
        {
            // Unhooks first, so later idle events in this domain do nothing.
            Application.Idle -= MoveAndClose;
            Form form = Application.OpenForms[0];
            AppDomain.CurrentDomain.SetData("opened", form.Location);
            form.Location = new Point(100, 120);
            form.Close();
        }

        [Fact]
        public void ClosingSavesLocationForNextStart()
        {
            StartMoveAndClose();
            // The first start moves the panel to 100,120 before closing; the second must open
            // there, which shows that closing saved the location.
            Assert.Equal(new Point(100, 120), StartMoveAndClose());
        }
    }
}
