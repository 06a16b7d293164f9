/*
 * Hosts the trainer's Form1 for tests. The constructor writes the event lines to a file named by
 * MAGELLAN_EVENTS. It then starts a 50 ms timer that records each new modal dialog in Dialogs and
 * closes it with Answer's result, shows the form, and pumps for 300 ms. Form1's private fields and
 * handlers are reached by reflection. Dispose closes the form with every dialog answered OK.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using _3DDemo;
using Microsoft.Win32;

namespace Tests.Trainer
{
    /// <summary>Runs the trainer's Form1 with an event file for the device stand-in, and answers its dialogs.</summary>
    public sealed class Trainer : IDisposable
    {
        public const string Key = @"Software\dravaNo\3DxTrainer";
        public readonly Form1 Form;
        public readonly List<Form> Dialogs = new List<Form>();
        public Func<Form, DialogResult> Answer = f => DialogResult.OK;
        readonly System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer { Interval = 50 };

        public Trainer(bool commandLine = false, params string[] events)
        {
            string file = Path.Combine(TestEnv.Root, Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, events);
            // Set before Form1 is created, so the form starts with this test's events.
            Environment.SetEnvironmentVariable("MAGELLAN_EVENTS", file);
            watcher.Tick += (s, e) =>
            {
                // Only modal forms not seen before are handled. Setting DialogResult closes a form
                // opened with ShowDialog, and Dialogs keeps each form from being answered twice.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !Dialogs.Contains(f)).ToList())
                {
                    Dialogs.Add(f);
                    f.DialogResult = Answer(f);
                }
            };
            watcher.Start();
            // The last test expects commandLine set to true to show the welcome dialog.
            Form = new Form1(commandLine);
            Form.Show();
            // Lets Form1 finish loading and lets the watcher answer any startup dialog before the
            // test goes on.
            Pump(() => false, 300);
        }

        public static void ClearRegistry()
        {
            // false means no exception when the key is missing. Both hives are cleared because the
            // tests write Progress under LocalMachine and read it under CurrentUser.
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        }

        public T Get<T>(string field) => (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

        /// <summary>
        /// Invokes a private handler with the given sender and empty EventArgs.
        /// </summary>
        public void Call(string method, object sender) =>
            typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new[] { sender, EventArgs.Empty });

        public void Click(string button) => Get<Button>(button).PerformClick();

        public void Menu(string item) => Get<MenuItem>(item).PerformClick();

        public TabControl Tabs => Get<TabControl>("tabControl1");

        public AxWMPLib.AxWindowsMediaPlayer Player => Get<AxWMPLib.AxWindowsMediaPlayer>("axWindowsMediaPlayer1");

        public IEnumerable<Type> DialogTypes => Dialogs.Select(d => d.GetType());

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        public static bool Pump(Func<bool> until, int ms) => TestEnv.Pump(until, ms);

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                // Reset to OK so that dialogs raised while closing don't get a test's No answer
                // and keep the form open.
                Answer = f => DialogResult.OK;
                Form.Close();
                Form.Dispose();
            }
            watcher.Stop();
        }
    }
}
