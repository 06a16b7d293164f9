/*
 * Drives FocusAppProfile against a profiles.xml that each test instance writes into a fresh folder
 * under TestEnv.Root and names through the BRITEZA_PROFILES environment variable. One test sets
 * ProductID and reads the data ProfileChanged hands over. The other uses reflection to find the
 * handler the profile's ProfileManager hooks on its ProfileServer.Manager, and checks that Dispose
 * removes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BriteZa;
using Xunit;

namespace Tests.BriteZa
{
    /// <summary>The focused application's profile, read through the profile server stand-in.</summary>
    public class ProfileTests
    {
        readonly string data;

        public ProfileTests()
        {
            // A folder per test instance keeps each test's icon and data file apart.
            string dir = Path.Combine(TestEnv.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(TestEnv.Repo, "tests", "BriteZa", "icon32.png"), Path.Combine(dir, "icon32.png"));
            data = Path.Combine(dir, "profiles.xml");
            Write("Editor");
            // The variable is process-wide, so each new instance points it at its own file.
            Environment.SetEnvironmentVariable("BRITEZA_PROFILES", data);
        }

        /// <summary>
        /// One profile for pid c633: title gives the info line and image the application icon; the
        /// third button has no v3dk attribute.
        /// </summary>
        void Write(string title) => File.WriteAllText(data, "<Profiles><Profile pid='c633' app='editor' title='" + title + "' image='icon32.png'>"
            + "<Button v3dk='V3DK_1' text='Open' action='open'/><Button v3dk='V3DK_3' text='Save' action='save' image='icon32.png'/><Button text='no key'/></Profile></Profiles>");

        [Fact]
        public void FocusAppProfileReadsTextsAndSmallIcons()
        {
            using (var profile = new FocusAppProfile { EnableRaisingEvents = true })
            {
                ProfileData received = null;
                profile.ProfileChanged += (s, e) => received = e.Data;
                // With events enabled, setting ProductID raises ProfileChanged before the setter
                // returns, so received is ready on the next line.
                profile.ProductID = "c633";
                Assert.Equal("Editor", received.Infoline);
                // Images come back 16 pixels wide or high, both the app icon and V3DK_3's button
                // image below.
                Assert.Equal(16, received.AppIcon.Width);
                Assert.Equal("Open", received.Text("v3dk_1"));
                // V3DK_1 has text but no image attribute, so Image gives null rather than a
                // default.
                Assert.Null(received.Image("v3dk_1"));
                Assert.Equal(16, received.Image("v3dk_3").Height);
            }
        }

        [Fact]
        public void ServerStateChangesAreHookedWhileTheProfileIsOpen()
        {
            // Mono's WindowsBase has no Dispatcher.Invoke(Action), so the event cannot be raised
            // here; the hook from the server to the manager is what this checks.
            var profile = new FocusAppProfile();
            // ProfileManager is a non-public instance property of ProfileBase; its ProfileServer
            // holds the hook.
            var manager = (ProfileManager)typeof(ProfileBase).GetProperty("ProfileManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(profile);
            // Reads the private StateChanged field of the server, which holds the event's
            // handlers.
            Func<Delegate> hooked = () => (Delegate)typeof(global::BriteZa.ProfileServer.Manager).GetField("StateChanged", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager.ProfileServer);
            Assert.Equal("Server_StateChanged", hooked().GetInvocationList().Single().Method.Name);
            // Kept before Dispose, so the check after it looks at the same server object.
            var server = manager.ProfileServer;
            profile.Dispose();
            // After Dispose the field is null, so no handler at all is left on the server.
            Assert.Null(typeof(global::BriteZa.ProfileServer.Manager).GetField("StateChanged", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server));
        }
    }
}
