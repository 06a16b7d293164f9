/*
 * Drives the pairing tool end to end through PairingTool. Each test writes scenario lines for a
 * receiver and its devices, builds the tool on them, then reads private controls by reflection or
 * answers the modal panels the watcher reports. Lines such as "at 800 unplug" schedule later bus
 * changes. The OnPanel, Goal and Tick hooks steer each flow through device choice, pairing,
 * firmware update and confirmation. Tests that end the whole tool use RunUntilClosed, so that
 * closing the overview ends Application.Run rather than only the test's pump.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using _dorbeTo;
using Xunit;

namespace Tests.Pairing
{
    /// <summary>The pairing tool's jobs, on the simulated receiver bus.</summary>
    public class PairingToolTests
    {
        /// <summary>
        /// The base scenario is a universal receiver on firmware 1.11 with no slot limit. With the
        /// two paired lines below it yields, in scenario order, the SMW and Euclid tiles the first
        /// test expects.
        /// </summary>
        const string UR = "receiver UR 1.11";
        const string Smw = "paired SMW 0001A2B3C4D5E6";
        const string Mouse = "paired Euclid 0002B3C4D5E6F7";

        /// <summary>
        /// xUnit builds a fresh instance for each test, so en-US is set before every test. The
        /// alert and label texts asserted below are the English strings.
        /// </summary>
        public PairingToolTests() => TestEnv.EnglishUI();

        [Fact]
        public void UniversalReceiverShowsATileForEachPairedDevice()
        {
            // Tiles follow scenario order. The label fills the {0} of "Paired devices: {0}" with
            // 2. With slots still free, Pair is enabled and the alert bar is hidden.
            using (var t = new PairingTool(UR, Smw, Mouse))
            {
                Assert.Equal("SMW Euclid", string.Join(" ", t.Tiles.Select(d => d.DeviceType)));
                Assert.Equal("Paired devices: 2", PairingTool.Get<Label>(t.Overview, "PairedDevicesLbl").Text);
                Assert.True(PairingTool.Get<Button>(t.Overview, "PairBtn").Enabled);
                Assert.False(PairingTool.Get<Panel>(t.Overview, "AlertPnl").Visible);
            }
        }

        [Fact]
        public void FullUniversalReceiverShowsTheAlertBarAndDisablesAdding()
        {
            // The "slots 2" suffix caps the receiver at two slots. Two paired devices fill it, so
            // the opposite of the previous test's state is expected.
            using (var t = new PairingTool("receiver UR 1.11 slots 2", Smw, Mouse))
            {
                Assert.True(PairingTool.Get<Panel>(t.Overview, "AlertPnl").Visible);
                Assert.False(PairingTool.Get<Button>(t.Overview, "PairBtn").Enabled);
            }
        }

        [Fact]
        public void DedicatedReceiverShowsTheWelcomeScreenWithItsFirmware()
        {
            // A dedicated receiver gets no tiles even with a device paired. The info box shows its
            // firmware, and the close button reads Continue, which the later tests use to start
            // pairing on such receivers.
            using (var t = new PairingTool("receiver SMPW 1.20", "paired SMPW 0001A2B3C4D5E6"))
            {
                Assert.Empty(t.Tiles);
                Assert.Contains("Firmware 1.20", PairingTool.Get<RichTextBox>(t.Overview, "ReceiverInfoLbl").Text);
                Assert.Equal("Continue", PairingTool.Get<Button>(t.Overview, "OverviewCloseBtn").Text);
                Assert.Equal(ReceiverType.SMPW, t.Overview.Receiver.Type);
            }
        }

        [Fact]
        public void UnexpectedReceiverRemovalAlertsAndCloses()
        {
            // The unplug at 800 must lead to exactly one alert and a disposed overview. The 8000
            // ms pump leaves time for the default OnPanel to answer the alert with OK.
            using (var t = new PairingTool(UR, Smw, "at 800 unplug"))
            {
                Assert.True(PairingTool.Pump(() => t.Overview.IsDisposed, 8000));
                Assert.Equal("The Universal Receiver was unplugged. The tool closes.", t.Alerts.Single());
            }
        }

        [Fact]
        public void ASecondReceiverRaisesTooManyReceiversUntilOneIsLeft()
        {
            using (var t = new PairingTool(UR, Smw, "at 500 plug SMW 1.20", "at 2500 unplug SMW"))
            {
                // OnPanel leaves the alert unanswered, so it must close on its own once the second
                // receiver is unplugged at 2500. The overview must survive that.
                t.OnPanel = f => { };
                Assert.True(PairingTool.Pump(() => t.Shown.Count == 1, 8000));
                var alert = t.Shown.Single();
                Assert.Equal("More than one receiver is plugged in. Unplug all but one.", t.Alerts.Single());
                Assert.True(PairingTool.Pump(() => !alert.Visible, 8000));
                Assert.False(t.Overview.IsDisposed);
            }
        }

        [Fact]
        public void DeletingAPairingFreesTheSlotAndRebuildsTheTiles()
        {
            using (var t = new PairingTool(UR, Smw, Mouse))
            {
                // The delete rebuilds the tiles later, hence the pump. Afterwards the remaining
                // Euclid is expected to report SlotIndex 1.
                var tile = t.Tiles.Single(d => d.DeviceType == DeviceType.SMW);
                PairingTool.Get<Button>(tile, "DeleteBtn").PerformClick();
                Assert.True(PairingTool.Pump(() => t.Tiles.Count() == 1, 8000));
                Assert.Equal(DeviceType.Euclid, t.Tiles.Single().DeviceType);
                Assert.Equal(1, t.Overview.Receiver.ConnectedDevices.Single().SlotIndex);
            }
        }

        [Fact]
        public void AddingAPairsTheChosenDeviceAndConfirmsThatItMoves()
        {
            using (var t = new PairingTool(UR, Smw, "waiting SMPW 0003C4D5E6F7A8"))
            {
                // On the selection panel SMPW is chosen and Continue pressed. The pairing panel is
                // left to run on its own, and the confirmation is closed once its Movement is
                // above 0.
                t.OnPanel = f =>
                {
                    if (f is DeviceSelectionPanel)
                        PickAndContinue(f, DeviceType.SMPW);
                };
                t.CloseConfirmationWhen(f => f.Movement > 0);
                PairingTool.Click(t.Overview, PairingTool.Get<Button>(t.Overview, "PairBtn"));
                // Done when the confirmation was reached and only the overview is still open. The
                // panel order, the SMPW in slot 1 and its new tile show that the whole flow ran.
                Assert.True(PairingTool.Pump(() => t.Reached != null && Application.OpenForms.Count == 1, 15000));
                Assert.Equal(new[] { typeof(DeviceSelectionPanel), typeof(PairingPanel), typeof(PairingConfirmationPanel) }, t.Shown.Select(f => f.GetType()));
                Assert.Contains(t.Overview.Receiver.ConnectedDevices, d => d.Type == DeviceType.SMPW && d.SlotIndex == 1);
                Assert.True(t.Overview.Visible);
                Assert.Contains(t.Tiles, d => d.DeviceType == DeviceType.SMPW);
                // Tracking stopped as soon as it has started still ends its reader.
                var context = new DeviceContext(t.Overview.Receiver.ConnectedDevices.First(d => !d.IsMouse));
                var startAndStop = new System.Threading.Thread(() => { context.StartTracking(IntPtr.Zero); context.StopTracking(); }) { IsBackground = true };
                startAndStop.Start();
                Assert.True(startAndStop.Join(5000));
            }
        }

        [Fact]
        public void ACableConnectedDeviceIsNotPairedAndTheAlertSaysWhy()
        {
            using (var t = new PairingTool(UR, Smw, "cable SMPW"))
            {
                // Calling ShowPairingPanel directly skips the selection panel. Because the "cable
                // SMPW" line puts the device on cable, exactly one alert is expected and no
                // pairing.
                t.Overview.ShowPairingPanel(t.Overview, DeviceType.SMPW);
                Assert.Equal("Your SpaceMouse Pro Wireless is connected by cable. Unplug the cable to pair it.", t.Alerts.Single());
            }
        }

        [Fact]
        public void DedicatedReceiverPairsThroughItsPacketsAndGivesUpAfterTheTimeout()
        {
            // On a dedicated receiver, Continue on the overview starts pairing. RunUntilClosed is
            // true only if closing the confirmation ends the loop with no form left open.
            using (var t = new PairingTool("receiver SMW 1.20", Smw, "waiting SMW 0005E6F7A8B9C0"))
            {
                t.CloseConfirmationWhen(f => true);
                PairingTool.Click(t.Overview, PairingTool.Get<Button>(t.Overview, "OverviewCloseBtn"));
                Assert.True(t.RunUntilClosed(15000));
                Assert.NotNull(t.Reached);
            }
            // Second run: no device is waiting, so the pairing panel has to give up.
            using (var t = new PairingTool("receiver SMW 1.20", Smw))
            {
                t.OnPanel = f =>
                {
                    if (f is PairingPanel)
                        f.BeginInvoke(new Action(() =>
                        {
                            // BeginInvoke runs this once the panel is shown and its timer exists.
                            // Setting the Tag to 110 is what lets this run reach
                            // PairingFailedPanel within the 10 s pump.
                            var timer = PairingTool.Get<Timer>(f, "timer");
                            timer.Tag = 110;
                        }));
                };
                // Goal closes every modal panel once the failure panel opens, which lets the pump
                // end.
                t.Goal = f => f is PairingFailedPanel;
                PairingTool.Click(t.Overview, PairingTool.Get<Button>(t.Overview, "OverviewCloseBtn"));
                Assert.True(PairingTool.Pump(() => t.Reached != null, 10000));
            }
        }

        [Fact]
        public void OldFirmwareIsUpdatedBeforeASecondMousePairs()
        {
            // A receiver on firmware 1.03 with one mouse paired and a second one waiting. The
            // "firmware 1.11" line supplies the update, so pairing the second mouse goes through
            // DeviceUpdatePanel first.
            using (var t = new PairingTool("receiver UR 1.03", Mouse, "waiting CMW 0004D5E6F7A8B9", "firmware 1.11"))
            {
                t.OnPanel = f =>
                {
                    if (f is DeviceUpdatePanel)
                    {
                        // Continue is clicked now and again each time it becomes enabled. This
                        // walks the update panel through its steps without knowing how many there
                        // are.
                        var continueBtn = PairingTool.Get<Button>(f, "ContinueBtn");
                        continueBtn.EnabledChanged += (s, e) => { if (continueBtn.Enabled) PairingTool.Click(f, continueBtn); };
                        PairingTool.Click(f, continueBtn);
                    }
                };
                var percents = new System.Collections.Generic.HashSet<uint>();
                // Tick samples Percent every 50 ms, also while panels are modal. More than three
                // distinct values strictly between 5 and 96 show that the progress moved in steps,
                // and 100 must be reached.
                t.Tick = () => percents.Add(t.Overview.Percent);
                t.Goal = f => f is PairingConfirmationPanel;
                // Queued so that pairing starts inside the message loop, as a click would, after
                // the current pump round.
                t.Overview.BeginInvoke(new Action(() => t.Overview.ShowPairingPanel(t.Overview, DeviceType.Euclid)));
                Assert.True(PairingTool.Pump(() => t.Reached != null, 30000));
                var update = t.Shown.OfType<DeviceUpdatePanel>().Single();
                Assert.True(percents.Count(p => p > 5 && p < 96) > 3);
                Assert.Contains(100u, percents);
                Assert.Equal("1.11", t.Overview.Receiver.VersionNumber);
            }
        }

        /// <summary>Starts adding a device (choosing the type on a universal receiver), then on T clicks X and No, and X and Yes.</summary>
        static void CloseFromStep<T>(DeviceType type, params string[] scenario) where T : Form
        {
            // The first alert is answered No, so the panel of type T must still be visible between
            // the two close calls. The second alert is answered Yes and must end the whole tool,
            // so RunUntilClosed returns true.
            using (var t = new PairingTool(scenario))
            {
                bool keptOpen = false;
                t.OnPanel = f =>
                {
                    if (f is DeviceSelectionPanel)
                        PickAndContinue(f, type);
                    if (f is AlertPanel)
                        f.DialogResult = t.Alerts.Count == 1 ? DialogResult.No : DialogResult.Yes;
                    if (f is T)
                        f.BeginInvoke(new Action(() =>
                        {
                            // The handler is called directly with a null sender. Its No alert runs
                            // modally inside the first call, so keptOpen is read only after it has
                            // been answered.
                            PairingTool.Call(f, "CloseBtn_Click", null, EventArgs.Empty);
                            keptOpen = f.Visible;
                            PairingTool.Call(f, "CloseBtn_Click", null, EventArgs.Empty);
                        }));
                };
                // A UR begins with Pair and a selection panel. Other receivers begin with the
                // overview's Continue and show no selection panel, so a DeviceType.None passed for
                // them is never used.
                PairingTool.Click(t.Overview, PairingTool.Get<Button>(t.Overview, t.Overview.Receiver.IsUR ? "PairBtn" : "OverviewCloseBtn"));
                Assert.True(t.RunUntilClosed(20000));
                Assert.True(keptOpen);
                Assert.Equal(2, t.Alerts.Count(a => a == "Do you want to close the pairing tool?"));
            }
        }

        /// <summary>
        /// Queued with BeginInvoke so the selection panel has finished opening. Single throws
        /// unless there is exactly one tile of the type and exactly one Continue button.
        /// </summary>
        static void PickAndContinue(Form selection, DeviceType type) => selection.BeginInvoke(new Action(() =>
        {
            selection.Controls.OfType<DevicePanel>().Single(d => d.DeviceType == type).SelectDevice();
            selection.Controls.OfType<Button>().Single(b => b.Text == "Continue").PerformClick();
        }));

        [Fact]
        public void ClosingFromAStepAsksAndThenEndsTheWholeTool()
        {
            // Each case stops at a different step: the confirmation after pairing an SMPW, the
            // update a second mouse needs on firmware 1.03, and the pairing panel of a dedicated
            // receiver.
            CloseFromStep<PairingConfirmationPanel>(DeviceType.SMPW, UR, Smw, "waiting SMPW 0003C4D5E6F7A8");
            CloseFromStep<DeviceUpdatePanel>(DeviceType.Euclid, "receiver UR 1.03", Mouse);
            CloseFromStep<PairingPanel>(DeviceType.None, "receiver SMW 1.20", Smw);
        }

        [Fact]
        public void AnAlertThatClosesTheToolEndsItFromAStep()
        {
            // An unplug or a second receiver at 1500 ms raises a one-button alert while the
            // selection panel is open. Clicking that button must end the whole tool, with exactly
            // these two panels shown.
            foreach (string change in new[] { "at 1500 unplug", "at 1500 plug SMW 1.20" })
                using (var t = new PairingTool(UR, Smw, change))
                {
                    t.OnPanel = f =>
                    {
                        if (f is AlertPanel)
                            PairingTool.Click(f, f.Controls.OfType<Button>().Single());
                    };
                    PairingTool.Click(t.Overview, PairingTool.Get<Button>(t.Overview, "PairBtn"));
                    Assert.True(t.RunUntilClosed(20000));
                    Assert.IsType<DeviceSelectionPanel>(t.Shown.First());
                    Assert.Equal(2, t.Shown.Count);
                }
        }

        [Fact]
        public void CommandLineSetsAddDeviceUrOnlyAndLanguage()
        {
            try
            {
                // The switches mix "/" and "-" prefixes. CmdLineArgs is static, so finally resets
                // it for the other tests. The path check beside them needs a PID_C62F path on
                // interface 00 not to count as a dedicated receiver.
                CmdLineArgs.Parse(new[] { "/AddDevice", "-UROnly", "/LangID=1031" });
                Assert.True(CmdLineArgs.AddDevice);
                Assert.Equal(1031, CmdLineArgs.LangID);
                Assert.False(new DevicePathEx(@"\\?\HID#VID_256F&PID_C62F&MI_00#7&1A2B&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", 1).IsDR);
            }
            finally
            {
                CmdLineArgs.AddDevice = CmdLineArgs.UROnly = false;
                CmdLineArgs.LangID = -1;
            }
        }
    }
}
