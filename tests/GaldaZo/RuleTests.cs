/*
 * Tests the data rules behind the panel without showing it: ControlXml's applet order, how Applet
 * builds its command, arguments, working directory and icon paths from registry values, which
 * culture section AppletXml reads, and the report for a missing applet file. Each test instance
 * works on its own copy of the shipped data, and Parse writes applet bodies into rule.xml inside
 * that copy.
 */
using System.Globalization;
using System.Linq;
using System.IO;
using System.Threading;
using _galdaZo;
using Microsoft.Win32;
using Xunit;

namespace Tests.GaldaZo
{
    /// <summary>The rules the panel's jobs rest on: applet order, command building, culture fallback.</summary>
    public class RuleTests
    {
        /// <summary>
        /// A field initializer, so the new instance xUnit makes for each test gets its own copy.
        /// </summary>
        readonly string home = TestEnv.CopyOf("_galdaZo/data");
        /// <summary>
        /// Ends with the separator because paths are built by appending a file name to it, as the
        /// icon check shows with dir + i.png.
        /// </summary>
        string dir => Path.Combine(home, "galdaZo") + Path.DirectorySeparatorChar;

        public RuleTests() => TestEnv.EnglishUI();

        /// <summary>
        /// Wraps the body in a root element and reads it back as AppletXml.
        /// </summary>
        AppletXml Parse(string body)
        {
            string file = Path.Combine(dir, "rule.xml");
            File.WriteAllText(file, "<A>" + body + "</A>");
            return new AppletXml(file);
        }

        /// <summary>
        /// The four elements every section here gets besides the ones under test.
        /// </summary>
        const string Icons = "<Icon>i.png</Icon><IconSelected>s.png</IconSelected><IconPressed>p.png</IconPressed><ToolTip>t</ToolTip>";

        [Fact]
        public void GetNextAppletSkipsDisabledAndFollowsPosition()
        {
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\dravaNo\\3DxWare", "Home Directory", home + Path.DirectorySeparatorChar);
            File.WriteAllText(Path.Combine(dir, "galdaZo.xml"), "<Control><ShowAtStartup>False</ShowAtStartup><ShowAtStartupText><en-US>x</en-US></ShowAtStartupText><Applets>"
                + "<Applet><Name>applet1.xml</Name><Position>1</Position><Enabled>True</Enabled></Applet>"
                + "<Applet><Name>applet2.xml</Name><Position>4</Position><Enabled>False</Enabled></Applet>"
                + "<Applet><Name>applet3.xml</Name><Position>7</Position><Enabled>True</Enabled></Applet></Applets></Control>");
            // The file is deleted straight after construction, so the queries below show the data
            // were read at construction.
            var control = new ControlXml();
            File.Delete(Path.Combine(dir, "galdaZo.xml"));
            // last carries the position of the applet returned before; starting at 0 means the
            // search begins before position 1.
            int last = 0;
            Assert.Equal("Terminal", control.GetNextApplet(ref last).Label);
            // Position 4 is disabled, so the second call skips to position 7 and leaves last at 7.
            Assert.Equal("Web Help", control.GetNextApplet(ref last).Label);
            Assert.Equal(7, last);
            // Nothing enabled follows position 7, so the call gives null.
            Assert.Null(control.GetNextApplet(ref last));
            Assert.Equal(2, control.NumberOfEnabledApplets());
        }

        [Fact]
        public void OpenUrlReplacesCommandAndRegistryPrefixesArguments()
        {
            // The value ends with a space, so prefix and arguments join as --from-registry a.
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\galdaZoTest", "Args", "--from-registry ");
            var applet = new Applet(Parse("<en-US><Label>L</Label>" + Icons + "<Command>tool</Command><OpenURL>https://example.org/</OpenURL><Arguments>a</Arguments>"
                + "<ArgPrefixPathReg><Key>HKEY_LOCAL_MACHINE\\SOFTWARE\\galdaZoTest</Key><Value>Args</Value></ArgPrefixPathReg></en-US>"), "rule.xml", 1, dir, true);
            // OpenURL replaces the command tool entirely.
            Assert.Equal("https://example.org/", applet.Command);
            Assert.Equal("--from-registry a", applet.Arguments);
            // Icon names are taken relative to the applet folder.
            Assert.Equal(dir + "i.png", applet.IconFileName);
        }

        [Fact]
        public void PathRegPrefixesCommandAndSetsWorkingDirectory()
        {
            Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\galdaZoTest", "Path", "/opt/tools/");
            var applet = new Applet(Parse("<en-US><Label>L</Label>" + Icons + "<Command>tool</Command>"
                + "<PathReg><Key>HKEY_LOCAL_MACHINE\\SOFTWARE\\galdaZoTest</Key><Value>Path</Value></PathReg></en-US>"), "rule.xml", 1, dir, true);
            // The registry path goes in front of the command name: /opt/tools/ + tool.
            Assert.Equal("/opt/tools/tool", applet.Command);
            Assert.Equal("/opt/tools/", applet.WorkingDirectory);
        }

        [Fact]
        public void UnknownCultureFallsBackToEnglish()
        {
            string body = "<de-DE><Label>Rechner</Label>" + Icons + "</de-DE><en-US><Label>Calculator</Label>" + Icons + "</en-US>";
            // A de-DE section exists and is used; there is no fr-FR section, so the en-US one is
            // read.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            Assert.Equal("Rechner", Parse(body).Label);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
            Assert.Equal("Calculator", Parse(body).Label);
        }

        [Fact]
        public void MissingAppletFileIsReportedAndLeavesTheAppletWithoutALabel()
        {
            string shown = null;
            // AppletXml's report is modal and blocks its constructor; this timer ticks in its
            // message loop every 50 ms, records the first modal form's caption and closes it.
            var closer = new System.Windows.Forms.Timer { Interval = 50 };
            closer.Tick += (s, e) =>
            {
                var box = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Modal);
                if (box == null) return;
                shown = box.Text;
                box.Close();
            };
            closer.Start();
            var applet = new AppletXml(Path.Combine(dir, "no-such-applet.xml"));
            closer.Stop();
            // Only the missing-file report has the program's caption.
            Assert.Equal("galdaZo", shown);
            // The constructor returns after the report, with Label left null.
            Assert.Null(applet.Label);
        }
    }
}
