/*
 * Shared setup for every test class. When the type initializes, it creates a unique temporary root
 * and points the registry path, HOME and the XDG config and data folders at it. Each test class
 * touches TestEnv before the code under test runs. It also finds the repository by its solution
 * file, copies repo folders under the root, and pumps the WinForms loop for tests that wait on
 * timers or queued actions.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Tests
{
    /// <summary>Points the registry, the user's folders and the UI culture of this test run at temporary places.</summary>
    public static class TestEnv
    {
        public static readonly string Root = MakeRoot();

        public static readonly string Repo = FindRepo();

        static string MakeRoot()
        {
            // The "N" format gives 32 hex digits without dashes, so separate runs get separate
            // roots.
            string root = Path.Combine(Path.GetTempPath(), "parts-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            // These variables only affect code that reads them after this point, which is why test
            // classes touch TestEnv before building the code under test.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(root, "home"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            return root;
        }

        static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up one folder at a time until Parts.sln is found. TrimEnd drops a trailing
            // separator so that GetDirectoryName goes up a level instead of returning the same
            // folder.
            while (!File.Exists(Path.Combine(dir, "Parts.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        /// <summary>A fresh copy of a folder of the repo, under this run's temporary root.</summary>
        public static string CopyOf(string repoFolder)
        {
            string target = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(Path.Combine(Repo, repoFolder), "*", SearchOption.AllDirectories))
            {
                // Cuts the source folder and one separator off to keep the relative path. For
                // example, Repo/a/b/c.txt copied with folder "a" lands at target/b/c.txt.
                string to = Path.Combine(target, file.Substring(Path.Combine(Repo, repoFolder).Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            return target;
        }

        /// <summary>Runs the WinForms message loop until the condition holds or the time is up.</summary>
        public static bool Pump(Func<bool> until, int ms)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                // DoEvents runs queued messages, timer ticks and BeginInvoke actions. The
                // condition is checked after each round, with 10 ms sleeps in between.
                System.Windows.Forms.Application.DoEvents();
                if (until())
                    return true;
                Thread.Sleep(10);
            }
            // One last check at the deadline, so a condition met during the final sleep still
            // counts.
            return until();
        }

        public static void EnglishUI()
        {
            // Sets both the UI and the formatting culture, so resource texts and formatted numbers
            // come out as the English strings the tests compare.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }
    }
}
