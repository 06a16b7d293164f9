/*
 * Walks the user through a receiver firmware update as a three-state flow driven by the Continue
 * button: Waiting, then Updating, then Done. The constructor fills in localized text and the
 * firmware versions. The first Continue click starts a 100 ms poll timer and hands
 * OverviewPanel.Instance.UpdateFirmware a callback. The timer copies
 * OverviewPanel.Instance.Percent into the bar, and the callback moves the state to Done. A second
 * Continue click then closes the panel with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace _dorbeTo
{
    public partial class DeviceUpdatePanel : SingleBorderPanel
    {
        public DeviceUpdatePanel()
        {
            InitializeComponent();
            AppName.Text = EmbeddedResources.GetString("PairingAppName");
            BackBtn.Text = EmbeddedResources.GetString("Back");
            ContinueBtn.Text = EmbeddedResources.GetString("Continue");
            TitleLbl.Text = EmbeddedResources.GetString("DeviceUpdateTitleWaiting");
            InstructionsLbl.Text = EmbeddedResources.GetString("DeviceUpdateMustUpdate").Replace("{0}", EmbeddedResources.GetString("UniversalReceiver"));
            PressLbl.Clear();
            PressLbl.SelectionAlignment = HorizontalAlignment.Center;
            PressLbl.Rtf = EmbeddedResources.GetString("DeviceUpdateWaiting").Replace("{0}", EmbeddedResources.GetString("UniversalReceiver"));
            uint error;
            ushort version = 0;
            // The firmware label is filled in only when this call returns 0; on any other code it
            // keeps its designer text.
            error = DeviceUpdate.GetFirmwareVersion((int)OverviewPanel.Instance.Receiver.Type, ref version);
            if (error == 0)
            {
                string text = EmbeddedResources.GetString("DeviceUpdateFirmware");
                text = text.Replace("{0}", OverviewPanel.Instance.Receiver.VersionNumber);
                text = text.Replace("{1}", ReceiverInfo.FormatVersionNumber(version));
                FirmwareVersionLbl.Rtf = text;
            }
            // Each button's width is its text width plus 60 px. Continue is right-aligned so it
            // ends at x=704, and Back sits 10 px to its left. For example, 45 px of text gives a
            // width of 105 and a Left of 599.
            ContinueBtn.Width = ContinueBtn.MeasureText().Width + 60;
            ContinueBtn.Left = 704 - ContinueBtn.Width;
            BackBtn.Width = BackBtn.MeasureText().Width + 60;
            BackBtn.Left = ContinueBtn.Left - BackBtn.Width - 10;
            Percent = 0.0f;
            SetProgressPercent(Percent);
            // A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
            // SetProgressPercent marshals to the UI thread. The timer is created here but not
            // started until Continue is clicked.
            pollPercentTimer = new System.Timers.Timer(100);
            pollPercentTimer.Elapsed += OnPollPercentTimer_Elapsed;
            // Only the Done branch of ContinueBtn_Click sets OK, so a panel closed any other way
            // through this code reports None.
            DialogResult = DialogResult.None;
            DeviceUpdateState = EnumUpdateState.Waiting;
        }

        public void SetProgressPercent(float percent)
        {
            // Values outside 0–100 are dropped silently and leave the bar unchanged.
            if (percent < 0 || percent > 100)
                return;
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run the same call
                // again.
                this.Invoke(new Action(() => { this.SetProgressPercent(percent); }));
                return;
            }
            // The value is scaled to the 380 px maximum and rounded to the nearest pixel. For
            // example, 37.3 gives 0.373 × 380 + 0.5 = 142.24, truncated to 142.
            ProgressBar.Width = (int)((percent / 100) * ProgressBar.MaximumSize.Width + 0.5f);
        }

        #region Window Interaction Methods
        private void DeviceUpdateImg_VisibleChanged(object sender, EventArgs e)
        {
            // This checks the panel's own Visible, not the image's. Once shown, the bar is reset
            // and hidden until an update starts.
            if (Visible)
            {
                ProgressBar.Width = 0;
                ProgressBar.Visible = false;
                ProgressBarImg.Visible = false;
            }
        }
        #endregion

        #region Window Action Methods
        private void MainPanel_MouseDown(object sender, MouseEventArgs e)
        {
            BaseMouseDown(sender, e);
        }
        private void MinimizeBtn_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }
        protected override void CloseBtn_Click(object sender, EventArgs e)
        {
            var dlgResult = AlertPanel.Show(EmbeddedResources.GetString("AskClose"), AlertPanelButtons.YesNo);
            // Any answer other than Yes cancels the close.
            if (dlgResult != DialogResult.Yes)
                return;
            CloseAllPanels();
        }
        private void BackBtn_Click(object sender, EventArgs e)
        {
            // The owner is repositioned with MeasureLocation and shown again, so Owner must be
            // set.
            Close();
            Owner.Location = MeasureLocation(Owner);
            Owner.Show();
        }
        private void ContinueBtn_Click(object sender, EventArgs e)
        {
            switch (DeviceUpdateState)
            {
                case EnumUpdateState.Waiting:
                    // Back, Close and Minimize are hidden and Continue is disabled, so none of
                    // them can be used while the update runs.
                    ContinueBtn.Enabled = false;
                    BackBtn.Visible = false;
                    CloseBtn.Visible = false;
                    MinimizeBtn.Visible = false;
                    ProgressBar.Visible = true;
                    ProgressBarImg.Visible = true;
                    FirmwareVersionLbl.Visible = false;
                    TitleLbl.Text = EmbeddedResources.GetString("DeviceUpdateTitleUpdating");
                    PressLbl.Rtf = EmbeddedResources.GetString("DeviceUpdateUpdating").Replace("{0}", EmbeddedResources.GetString("UniversalReceiver"));
                    InstructionsLbl.Rtf = EmbeddedResources.GetString("DeviceUpdateWarn").Replace("{0}", EmbeddedResources.GetString("UniversalReceiver"));
                    DeviceUpdateState = EnumUpdateState.Updating;
                    // The timer starts before UpdateFirmware so that progress is polled from the
                    // moment the update begins. The callback may arrive on another thread.
                    pollPercentTimer.Start();
                    OverviewPanel.Instance.UpdateFirmware(this, (bool done) => { OnDeviceUpdateDone(done); });
                    return;
                case EnumUpdateState.Done:
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                // Continue is disabled during Updating, so this branch only logs.
                case EnumUpdateState.Updating:
                default:
                    Log.WriteLine(String.Format("State machine error. State: is {0}", DeviceUpdateState));
                    return;
            }
        }
        #endregion

        #region Timer Methods
        private void OnPollPercentTimer_Elapsed(object sender, EventArgs e)
        {
            // The bar is redrawn only when the shared percent has changed, using an exact float
            // comparison.
            if (Percent != OverviewPanel.Instance.Percent)
            {
                Percent = OverviewPanel.Instance.Percent;
                SetProgressPercent(Percent);
            }
        }
        #endregion

        private void OnDeviceUpdateDone(bool updateSuccess)
        {
            // The update callback can arrive off the UI thread, so the call is re-run on it.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => { this.OnDeviceUpdateDone(updateSuccess); }));
                return;
            }
            DeviceUpdateState = EnumUpdateState.Done;
            CloseBtn.Visible = true;
            MinimizeBtn.Visible = true;
            ProgressBar.Visible = false;
            ProgressBarImg.Visible = false;
            // Stopping the timer ends polling; the bar is hidden at this point anyway.
            pollPercentTimer.Stop();
            if (updateSuccess)
            {
                ContinueBtn.Enabled = true;
                TitleLbl.Text = EmbeddedResources.GetString("DeviceUpdateTitleFinished");
                PressLbl.Rtf = EmbeddedResources.GetString("DeviceUpdateFinished");
                string text = EmbeddedResources.GetString("DeviceUpdateSuccess");
                text = text.Replace("{0}", EmbeddedResources.GetString("UniversalReceiver"));
                text = text.Replace("{1}", OverviewPanel.Instance.Receiver.VersionNumber);
                InstructionsLbl.Rtf = text;
            }
            else
            {
                // On failure the state is still Done but Continue stays disabled, so Back or Close
                // are the only ways out.
                BackBtn.Visible = true;
            }
        }
    }
}
