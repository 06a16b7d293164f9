using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using _dorbeTo;

namespace Tests.Pairing
{
    /// <summary>Runs the pairing tool's OverviewPanel on a simulated receiver bus, and acts on the panels it shows.</summary>
    public sealed class PairingTool : IDisposable
    {
        public readonly OverviewPanel Overview;
        public readonly List<Form> Shown = new List<Form>();
        /// <summary>The texts of the alerts shown, in order.</summary>
        public readonly List<string> Alerts = new List<string>();
        /// <summary>Called once for each modal panel that opens; by default it closes alerts with OK.</summary>
        public Action<Form> OnPanel = f => { if (f is AlertPanel) f.DialogResult = DialogResult.OK; };
        /// <summary>When an open panel meets it, the panel is kept in Reached and every modal panel is closed.</summary>
        public Func<Form, bool> Goal = f => false;
        public Form Reached;
        /// <summary>Called on every tick, also while panels are shown modally.</summary>
        public Action Tick = () => { };
        readonly System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer { Interval = 50 };

        public PairingTool(params string[] scenario)
        {
            string file = Path.Combine(TestEnv.Root, Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, scenario);
            Environment.SetEnvironmentVariable("DORBETO_SCENARIO", file);
            typeof(OverviewPanel).Assembly.GetType("_dorbeTo.ReceiverBus").GetMethod("Load", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { file });
            typeof(OverviewPanel).GetProperty("Instance").SetValue(null, null);
            watcher.Tick += (s, e) =>
            {
                Tick();
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !Shown.Contains(f)).ToList())
                {
                    Shown.Add(f);
                    if (f is AlertPanel)
                        Alerts.Add(f.Controls.OfType<Label>().Single().Text);
                    OnPanel(f);
                }
                Form goal = Reached == null ? Application.OpenForms.Cast<Form>().FirstOrDefault(Goal) : null;
                if (goal != null)
                {
                    Reached = goal;
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToList())
                        f.Close();
                }
            };
            watcher.Start();
            var devices = new List<DevicePathEx>();
            DevicePathEx.EnumerateDevices(devices);
            Overview = new OverviewPanel(devices);
            Overview.Show();
            Pump(() => false, 300);
        }

        public static T Get<T>(object form, string field) =>
            (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        public static void Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        /// <summary>Clicks the button once the current event is done, as a user would.</summary>
        public static void Click(Form form, Button button) => form.BeginInvoke(new Action(() => button.PerformClick()));

        /// <summary>Once the confirmation meets the condition, it is kept in Reached and its Close button is clicked.</summary>
        public void CloseConfirmationWhen(Func<PairingConfirmationPanel, bool> condition) => Tick = () =>
        {
            var confirmation = Application.OpenForms.OfType<PairingConfirmationPanel>().FirstOrDefault(condition);
            if (confirmation != null && Reached == null)
                Click(Reached = confirmation, confirmation.Controls.OfType<Button>().Single(b => b.Text == "Close"));
        };

        /// <summary>Runs the tool's loop as Program does; false when it has not ended in time, after which every loop is made to end.</summary>
        public bool RunUntilClosed(int ms)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            bool late = false;
            Action tick = Tick;
            var context = new ApplicationContext(Overview);
            Tick = () => { tick(); if (DateTime.Now > end) { late = true; context.MainForm = null; Application.ExitThread(); } };
            Application.Run(context);
            return !late && Application.OpenForms.Count == 0;
        }

        public IEnumerable<DevicePanel> Tiles => Overview.Controls.OfType<DevicePanel>();

        public static bool Pump(Func<bool> until, int ms) => TestEnv.Pump(until, ms);

        public void Dispose()
        {
            OnPanel = f => f.Close();
            foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToList())
                f.Close();
            watcher.Stop();
        }
    }
}
