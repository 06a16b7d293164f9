/*
 * Runs the wizard step that pairs a wireless device with the receiver. Showing the panel puts the
 * receiver into pairing mode for the chosen device type, starts a 500 ms timer that animates three
 * dots and counts toward a timeout, and, for non-mouse types, tracks device contexts fed by raw
 * input through WndProc. The first connect report stores the device path, leaves pairing mode and
 * clicks Continue through a one-shot timer, which opens the confirmation dialog. A timeout shows
 * the failure panel instead. The Back, Close and timeout paths each turn pairing mode off, stop
 * tracking and empty the context list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EuclidControl;

namespace _dorbeTo {
  using System.Timers;

  public class PairingPanel : SingleBorderPanel {
    /// <summary>
    /// Maps each device type to the receiver mode sent by SetPairingMode. Any type without an entry
    /// can only ever be sent Disabled.
    /// </summary>
    private static IDictionary<DeviceType, PairingMode> _pairingModes = new Dictionary<DeviceType, PairingMode> {
      {DeviceType.None, PairingMode.Disabled},
      {DeviceType.SMW, PairingMode.SMWOnly},
      {DeviceType.SMPW, PairingMode.SMPWOnly},
      {DeviceType.Euclid, PairingMode.EuclidOnly},
    };

    /// <summary>
    /// In seconds. timer_Tick turns it into a tick count through the timer interval.
    /// </summary>
    private const int PairingInterval = 55;
    /// <summary>
    /// Mirrors the mode last sent to the receiver. SetPairingMode compares against it to skip
    /// repeated commands.
    /// </summary>
    private bool _pairingMode;
    /// <summary>
    /// Filled by OnPairingDone and handed to the confirmation dialog by ContinueBtn_Click.
    /// </summary>
    private DevicePathEx _devicePath;
    /// <summary>
    /// Contexts that WndProc forwards raw input to. The list stays empty for mouse types, which
    /// never start tracking.
    /// </summary>
    private IList<DeviceContext> _deviceContexts = new List<DeviceContext>();
    private DeviceType _deviceType;
    private System.Timers.Timer _continueTimer;

    public PairingPanel(DeviceType deviceType) {
      InitializeComponent();
      AppName.Text = EmbeddedResources.GetString("PairingAppName");
      TitleLbl.Text = EmbeddedResources.GetString("PairingStart");
      BackBtn.Text = EmbeddedResources.GetString("Back");
      ContinueBtn.Text = EmbeddedResources.GetString("Continue");

      // The text is cleared and centred first, so the SelectedText inserted below picks up the
      // centre alignment.
      DetectingLbl.Clear();
      DetectingLbl.SelectionAlignment = HorizontalAlignment.Center;

      // Right align the buttons.
      ContinueBtn.Width = ContinueBtn.MeasureText().Width + 60;
      // 704 is the right edge of the button row. Each width gets 60 px of padding, and Back sits
      // 10 px left of Continue.
      ContinueBtn.Left = 704 - ContinueBtn.Width;
      BackBtn.Width = BackBtn.MeasureText().Width + 60;
      BackBtn.Left = ContinueBtn.Left - BackBtn.Width - 10;

      // A one-shot 10 ms timer that ContinueTimer_Tick answers with a Continue click after a
      // successful pairing.
      _continueTimer = new System.Timers.Timer(10);
      // Elapsed is marshalled onto this form's thread, so PerformClick runs on the UI thread.
      _continueTimer.SynchronizingObject = this;
      _continueTimer.AutoReset = false;
      _continueTimer.Elapsed += new ElapsedEventHandler(ContinueTimer_Tick);

      _deviceType = deviceType;
      DetectingLbl.SelectedText = EmbeddedResources.GetString("MouseDetecting").Replace("{0}", DeviceInfo.GetDeviceName(_deviceType));
      // Mouse types get their own RTF text and the three-image layout. The other types get the
      // two-image layout, and the matching image set is hidden below.
      InstructionLbl.Rtf = EmbeddedResources.GetString(DeviceInfo.IsMouseType(_deviceType) ? "ConnectInstructionCmw" : "ConnectInstruction").Replace("{0}", DeviceInfo.GetDeviceName(_deviceType));
      if (DeviceInfo.IsMouseType(_deviceType)) {
        InstructionImg1.Hide();
        InstructionImg2.Hide();
        // With only the mouse images shown, the detecting text and dots move 10 px lower.
        DetectingLbl.Top += 10;
        Dot1.Top += 10;
        Dot2.Top += 10;
        Dot3.Top += 10;
      }
      else {
        InstructionImgCmw1.Hide();
        InstructionImgCmw2.Hide();
        InstructionImgCmw3.Hide();
      }
    }

    private void PairingPanel_VisibleChanged(object sender, EventArgs e) {
      if (Visible) {
        // Each time the panel is shown, the detecting state is reset. This lets Back and a later
        // re-show start cleanly.
        DetectingLbl.Text = EmbeddedResources.GetString("MouseDetecting").Replace("{0}", DeviceInfo.GetDeviceName(_deviceType));
        Dot1.Visible = Dot2.Visible = Dot3.Visible = true;
        // A disabled Continue is the pending marker that OnPairingDone checks.
        ContinueBtn.Enabled = false;
        BackBtn.Enabled = true;

        if (!DeviceInfo.IsMouseType(_deviceType)) {
          // Passing this form's Handle sends raw input for the tracked devices to WndProc below.
          _deviceContexts = OverviewPanel.Instance.StartTrackingAll(Handle, _deviceType);
          foreach (DeviceContext deviceContext in _deviceContexts) {
            deviceContext.OnDeviceConnected += OnPairingDone;
          }
        }

        Log.WriteLine($"Pairing device type {_deviceType}");
      }

      // This runs on hide as well, so hiding the panel switches the receiver out of pairing mode.
      SetPairingMode(Visible);
    }

    protected override void CloseBtn_Click(object sender, EventArgs e) {
      var result = AlertPanel.Show(EmbeddedResources.GetString("AskClose"), AlertPanelButtons.YesNo);
      if (result != DialogResult.Yes)
        return;

      SetPairingMode(false);
      OverviewPanel.Instance.StopTrackingAll();
      // Emptying the list stops WndProc from dispatching to the contexts that were just released.
      _deviceContexts.Clear();
      CloseAllPanels();
    }

    private void BackBtn_Click(object sender, EventArgs e) {
      SetPairingMode(false);
      OverviewPanel.Instance.StopTrackingAll();
      _deviceContexts.Clear();
      Close();
      // The owner is repositioned relative to this panel before it reappears, so the wizard stays
      // in place.
      Owner.Location = MeasureLocation(Owner);
      Owner.Show();
    }

    private void ContinueBtn_Click(object sender, EventArgs e) {
      // Only an OK from the confirmation dialog closes this panel with OK. Any other result leaves
      // the panel open.
      if (this.ShowDialog<PairingConfirmationPanel, DevicePathEx>(_devicePath) == DialogResult.OK)
        DialogResult = DialogResult.OK;
    }

    private void MainPanel_MouseDown(object sender, MouseEventArgs e) {
      base.BaseMouseDown(sender, e);
    }

    private void MinimizeBtn_Click(object sender, EventArgs e) {
      WindowState = FormWindowState.Minimized;
    }

    private void timer_Tick(object sender, EventArgs e) {
      // Tag holds the tick count. StartTimer must set it before Start, or the unboxing throws.
      var i = (int)timer.Tag;
      // The highlight cycles Dot1, Dot2, Dot3, Dot2 as i mod 4 runs 0, 1, 2, 3.
      Dot1.Image = i % 4 == 0 ? Properties.Resources.SmartUI_Detecting_Dot_highlight : Properties.Resources.SmartUI_Detecting_Dot;
      Dot2.Image = i % 2 == 1 ? Properties.Resources.SmartUI_Detecting_Dot_highlight : Properties.Resources.SmartUI_Detecting_Dot;
      Dot3.Image = i % 4 == 2 ? Properties.Resources.SmartUI_Detecting_Dot_highlight : Properties.Resources.SmartUI_Detecting_Dot;

      // With the 500 ms interval this is 55 * (1000 / 500) = 110 ticks. Integer division makes any
      // interval over 1000 ms give 0, so the first tick would fail.
      if (i >= (PairingInterval * (1000 / timer.Interval))) {
        // Failed to pair in the allocated time.
        SetPairingMode(false);
        OverviewPanel.Instance.StopTrackingAll();
        _deviceContexts.Clear();
        // The timer is already stopped by SetPairingMode(false), so this branch runs once per
        // attempt.
        this.ShowDialog<PairingFailedPanel>();
      }
      else {
        timer.Tag = i + 1;
      }
    }

    public void StartTimer() {
      // Restarting from 0 gives every pairing attempt the full timeout.
      timer.Tag = 0;
      timer.Start();
    }

    public void StopTimer() {
      timer.Stop();
    }

    private void ContinueTimer_Tick(object sender, System.EventArgs e) {
      // This stop is redundant with AutoReset false but keeps a single click per success.
      _continueTimer.Stop();
      ContinueBtn.PerformClick();
    }
    
    public void OnPairingDone(DevicePathEx devicePath) {
      // Connect reports can arrive off the UI thread. Invoke runs the handler on the UI thread and
      // blocks until it finishes.
      if (InvokeRequired) {
        Invoke(new Action(() => OnPairingDone(devicePath)));
      }
      else {
        // A disabled Continue button marks pairing as still pending, so only the first connect
        // report from any tracked context is taken.
        if (!ContinueBtn.Enabled) {
          BackBtn.Enabled = false;
          ContinueBtn.Enabled = true;
          if (TabMode) {
            // Moves keyboard focus forward from the now-disabled Back button when the form is in
            // tab mode.
            SelectNextControl(BackBtn, true, true, true, true);
          }
          Dot1.Visible = Dot2.Visible = Dot3.Visible = false;
          _devicePath = devicePath;
          // This also stops the dot timer, so the timeout branch in timer_Tick can no longer show
          // the failure panel.
          SetPairingMode(false);
          // The click fires from a separate one-shot 10 ms tick rather than inside this handler.
          _continueTimer.Start(); // Smooth transition
        }
      }
    }

    private void SetPairingMode(bool pairingMode) {
      // The receiver is sent a command and the timer is restarted only when the mode actually
      // changes, so repeated calls do nothing.
      if (_pairingMode != pairingMode) {
        _pairingMode = pairingMode;
        // Enabling pairing for a device type missing from _pairingModes throws here.
        OverviewPanel.Instance.Receiver.SetPairingMode(_pairingMode ? _pairingModes[_deviceType] : PairingMode.Disabled);
        if (_pairingMode)
          StartTimer();
        else
          StopTimer();
      }
    }

    protected override void WndProc(ref Message m) {
      // Raw input arrives through this window's Handle, which was passed to StartTrackingAll, so
      // each tracked context gets the message.
      if (DeviceContext.GetWmInputMessage(ref m))
        foreach (var deviceContext in _deviceContexts) {
          deviceContext.DispatchWmInputMessage();
        }

      // Every message, including raw input, still reaches the base handler.
      base.WndProc(ref m);
    }
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Designer layout. The constructor later overrides the button widths and positions and the
    /// localized texts set here.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PairingPanel));
      this.timer = new System.Windows.Forms.Timer(this.components);
      this.Dot2 = new System.Windows.Forms.PictureBox();
      this.Dot3 = new System.Windows.Forms.PictureBox();
      this.Dot1 = new System.Windows.Forms.PictureBox();
      this.BackBtn = new _dorbeTo.NoSelectButton();
      this.DetectingLbl = new _dorbeTo.TransparentLabel();
      this.InstructionImg2 = new System.Windows.Forms.PictureBox();
      this.InstructionImg1 = new System.Windows.Forms.PictureBox();
      this.InstructionLbl = new _dorbeTo.TransparentLabel();
      this.ContinueBtn = new _dorbeTo.NoSelectButton();
      this.TitleLbl = new System.Windows.Forms.Label();
      this.AppName = new System.Windows.Forms.Label();
      this.MinimizeBtn = new _dorbeTo.NoSelectButton();
      this.CloseBtn = new _dorbeTo.NoSelectButton();
      this.InstructionImgCmw3 = new System.Windows.Forms.PictureBox();
      this.InstructionImgCmw2 = new System.Windows.Forms.PictureBox();
      this.InstructionImgCmw1 = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.Dot2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.Dot3)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.Dot1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.InstructionImg2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.InstructionImg1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.InstructionImgCmw3)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.InstructionImgCmw2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.InstructionImgCmw1)).BeginInit();
      this.SuspendLayout();
      // 
      // timer
      // 
      this.timer.Interval = 500;
      this.timer.Tick += new System.EventHandler(this.timer_Tick);
      // 
      // Dot2
      // 
      this.Dot2.Image = global::_dorbeTo.Properties.Resources.SmartUI_Detecting_Dot;
      this.Dot2.Location = new System.Drawing.Point(365, 387);
      this.Dot2.Name = "Dot2";
      this.Dot2.Size = new System.Drawing.Size(7, 7);
      this.Dot2.TabIndex = 31;
      this.Dot2.TabStop = false;
      this.Dot2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
      // 
      // Dot3
      // 
      this.Dot3.Image = global::_dorbeTo.Properties.Resources.SmartUI_Detecting_Dot;
      this.Dot3.Location = new System.Drawing.Point(376, 387);
      this.Dot3.Name = "Dot3";
      this.Dot3.Size = new System.Drawing.Size(7, 7);
      this.Dot3.TabIndex = 30;
      this.Dot3.TabStop = false;
      this.Dot3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
      // 
      // Dot1
      // 
      this.Dot1.Image = global::_dorbeTo.Properties.Resources.SmartUI_Detecting_Dot;
      this.Dot1.Location = new System.Drawing.Point(354, 387);
      this.Dot1.Name = "Dot1";
      this.Dot1.Size = new System.Drawing.Size(7, 7);
      this.Dot1.TabIndex = 29;
      this.Dot1.TabStop = false;
      this.Dot1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
      // 
      // BackBtn
      // 
      this.BackBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.BackBtn.BackColor = System.Drawing.Color.White;
      this.BackBtn.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(217)))), ((int)(((byte)(217)))));
      this.BackBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.BackBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.BackBtn.HoverImage = null;
      this.BackBtn.Location = new System.Drawing.Point(490, 446);
      this.BackBtn.Name = "BackBtn";
      this.BackBtn.Size = new System.Drawing.Size(105, 28);
      this.BackBtn.TabIndex = 1;
      this.BackBtn.TabStop = false;
      this.BackBtn.Text = "Back";
      this.BackBtn.UseVisualStyleBackColor = false;
      this.BackBtn.Click += new System.EventHandler(this.BackBtn_Click);
      // 
      // DetectingLbl
      // 
      this.DetectingLbl.BackColor = System.Drawing.SystemColors.Control;
      this.DetectingLbl.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.DetectingLbl.Cursor = System.Windows.Forms.Cursors.Default;
      this.DetectingLbl.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.DetectingLbl.Location = new System.Drawing.Point(31, 361);
      this.DetectingLbl.Multiline = false;
      this.DetectingLbl.Name = "DetectingLbl";
      this.DetectingLbl.ReadOnly = true;
      this.DetectingLbl.Size = new System.Drawing.Size(674, 20);
      this.DetectingLbl.TabIndex = 27;
      this.DetectingLbl.TabStop = false;
      this.DetectingLbl.Text = "Detecting your wireless device...";
      this.DetectingLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
      // 
      // InstructionImg2
      // 
      this.InstructionImg2.Image = global::_dorbeTo.Properties.Resources.SmartUI_pairingstep_thumb_02;
      this.InstructionImg2.Location = new System.Drawing.Point(383, 191);
      this.InstructionImg2.Name = "InstructionImg2";
      this.InstructionImg2.Size = new System.Drawing.Size(200, 140);
      this.InstructionImg2.TabIndex = 26;
      this.InstructionImg2.TabStop = false;
      this.InstructionImg2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
      // 
      // InstructionImg1
      // 
      this.InstructionImg1.Image = global::_dorbeTo.Properties.Resources.SmartUI_pairingstep_thumb_01;
      this.InstructionImg1.Location = new System.Drawing.Point(153, 191);
      this.InstructionImg1.Name = "InstructionImg1";
      this.InstructionImg1.Size = new System.Drawing.Size(200, 140);
      this.InstructionImg1.TabIndex = 25;
      this.InstructionImg1.TabStop = false;
      this.InstructionImg1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
      // 
      // InstructionLbl
      // 
      this.InstructionLbl.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.InstructionLbl.Cursor = System.Windows.Forms.Cursors.Default;
      this.InstructionLbl.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.InstructionLbl.Location = new System.Drawing.Point(31, 129);
      this.InstructionLbl.Name = "InstructionLbl";
      this.InstructionLbl.ReadOnly = true;
      this.InstructionLbl.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
      this.InstructionLbl.ShortcutsEnabled = false;
      this.InstructionLbl.Size = new System.Drawing.Size(674, 75);
      this.InstructionLbl.TabIndex = 24;
      this.InstructionLbl.TabStop = false;
      this.InstructionLbl.Text = "";
      this.InstructionLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
      // 
      // ContinueBtn
      // 
      this.ContinueBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.ContinueBtn.BackColor = System.Drawing.Color.White;
      this.ContinueBtn.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(217)))), ((int)(((byte)(217)))));
      this.ContinueBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.ContinueBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.ContinueBtn.HoverImage = null;
      this.ContinueBtn.Location = new System.Drawing.Point(601, 446);
      this.ContinueBtn.Name = "ContinueBtn";
      this.ContinueBtn.Size = new System.Drawing.Size(105, 28);
      this.ContinueBtn.TabIndex = 2;
      this.ContinueBtn.TabStop = false;
      this.ContinueBtn.Text = "Continue";
      this.ContinueBtn.UseVisualStyleBackColor = false;
      this.ContinueBtn.Click += new System.EventHandler(this.ContinueBtn_Click);
      // 
      // TitleLbl
      // 
      this.TitleLbl.BackColor = System.Drawing.Color.Transparent;
      this.TitleLbl.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.TitleLbl.ForeColor = System.Drawing.Color.Black;
      this.TitleLbl.Location = new System.Drawing.Point(31, 58);
      this.TitleLbl.Name = "TitleLbl";
      this.TitleLbl.Size = new System.Drawing.Size(460, 25);
      this.TitleLbl.TabIndex = 19;
      this.TitleLbl.Text = "Pairing Start";
      this.TitleLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.TitleLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
      // 
      // AppName
      // 
      this.AppName.BackColor = System.Drawing.Color.Transparent;
      this.AppName.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
      this.AppName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(113)))), ((int)(((byte)(113)))), ((int)(((byte)(113)))));
      this.AppName.Location = new System.Drawing.Point(31, 36);
      this.AppName.Name = "AppName";
      this.AppName.Size = new System.Drawing.Size(460, 20);
      this.AppName.TabIndex = 32;
      this.AppName.Text = "dravaNo Pairing";
      this.AppName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.AppName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
      // 
      // MinimizeBtn
      // 
      this.MinimizeBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.MinimizeBtn.BackColor = System.Drawing.Color.Transparent;
      this.MinimizeBtn.FlatAppearance.BorderSize = 0;
      this.MinimizeBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
      this.MinimizeBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
      this.MinimizeBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.MinimizeBtn.HoverImage = global::_dorbeTo.Properties.Resources.SmartUI_BTN_Min_hover;
      this.MinimizeBtn.Image = global::_dorbeTo.Properties.Resources.SmartUI_BTN_Min;
      this.MinimizeBtn.Location = new System.Drawing.Point(677, 5);
      this.MinimizeBtn.Margin = new System.Windows.Forms.Padding(0);
      this.MinimizeBtn.Name = "MinimizeBtn";
      this.MinimizeBtn.Size = new System.Drawing.Size(29, 22);
      this.MinimizeBtn.TabIndex = 3;
      this.MinimizeBtn.TabStop = false;
      this.MinimizeBtn.UseVisualStyleBackColor = false;
      this.MinimizeBtn.Click += new System.EventHandler(this.MinimizeBtn_Click);
      // 
      // CloseBtn
      // 
      this.CloseBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.CloseBtn.BackColor = System.Drawing.Color.Transparent;
      this.CloseBtn.FlatAppearance.BorderSize = 0;
      this.CloseBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
      this.CloseBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
      this.CloseBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.CloseBtn.HoverImage = global::_dorbeTo.Properties.Resources.SmartUI_BTN_Close_hover;
      this.CloseBtn.Image = global::_dorbeTo.Properties.Resources.SmartUI_BTN_Close;
      this.CloseBtn.Location = new System.Drawing.Point(706, 5);
      this.CloseBtn.Margin = new System.Windows.Forms.Padding(0);
      this.CloseBtn.Name = "CloseBtn";
      this.CloseBtn.Size = new System.Drawing.Size(29, 22);
      this.CloseBtn.TabIndex = 4;
      this.CloseBtn.TabStop = false;
      this.CloseBtn.UseVisualStyleBackColor = false;
      this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
      // 
      // InstructionImgCmw3
      // 
      this.InstructionImgCmw3.Image = global::_dorbeTo.Properties.Resources.SmartUI_pairingstep_cmw_03;
      this.InstructionImgCmw3.Location = new System.Drawing.Point(468, 211);
      this.InstructionImgCmw3.Name = "InstructionImgCmw3";
      this.InstructionImgCmw3.Size = new System.Drawing.Size(160, 140);
      this.InstructionImgCmw3.TabIndex = 33;
      this.InstructionImgCmw3.TabStop = false;
      // 
      // InstructionImgCmw2
      // 
      this.InstructionImgCmw2.Image = global::_dorbeTo.Properties.Resources.SmartUI_pairingstep_cmw_02;
      this.InstructionImgCmw2.Location = new System.Drawing.Point(288, 211);
      this.InstructionImgCmw2.Name = "InstructionImgCmw2";
      this.InstructionImgCmw2.Size = new System.Drawing.Size(160, 140);
      this.InstructionImgCmw2.TabIndex = 34;
      this.InstructionImgCmw2.TabStop = false;
      // 
      // InstructionImgCmw1
      // 
      this.InstructionImgCmw1.Image = global::_dorbeTo.Properties.Resources.SmartUI_pairingstep_cmw_01;
      this.InstructionImgCmw1.Location = new System.Drawing.Point(108, 211);
      this.InstructionImgCmw1.Name = "InstructionImgCmw1";
      this.InstructionImgCmw1.Size = new System.Drawing.Size(160, 140);
      this.InstructionImgCmw1.TabIndex = 35;
      this.InstructionImgCmw1.TabStop = false;
      // 
      // PairingPanel
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(243)))), ((int)(((byte)(245)))));
      this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
      this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.ClientSize = new System.Drawing.Size(736, 492);
      this.Controls.Add(this.Dot2);
      this.Controls.Add(this.Dot3);
      this.Controls.Add(this.Dot1);
      this.Controls.Add(this.BackBtn);
      this.Controls.Add(this.DetectingLbl);
      this.Controls.Add(this.InstructionImg2);
      this.Controls.Add(this.InstructionImg1);
      this.Controls.Add(this.ContinueBtn);
      this.Controls.Add(this.TitleLbl);
      this.Controls.Add(this.AppName);
      this.Controls.Add(this.MinimizeBtn);
      this.Controls.Add(this.CloseBtn);
      this.Controls.Add(this.InstructionImgCmw3);
      this.Controls.Add(this.InstructionImgCmw2);
      this.Controls.Add(this.InstructionImgCmw1);
      this.Controls.Add(this.InstructionLbl);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Icon = global::_dorbeTo.Properties.Resources._3dxicon;
      this.MaximizeBox = false;
      this.Name = "PairingPanel";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "dravaNo Pairing";
      this.VisibleChanged += new System.EventHandler(this.PairingPanel_VisibleChanged);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
      ((System.ComponentModel.ISupportInitialize)(this.Dot2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.Dot3)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.Dot1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.InstructionImg2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.InstructionImg1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.InstructionImgCmw3)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.InstructionImgCmw2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.InstructionImgCmw1)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Timer timer;
    private NoSelectButton CloseBtn;
    private NoSelectButton MinimizeBtn;
    private System.Windows.Forms.Label AppName;
    private System.Windows.Forms.Label TitleLbl;
    private NoSelectButton ContinueBtn;
    private TransparentLabel InstructionLbl;
    private System.Windows.Forms.PictureBox InstructionImg1;
    private System.Windows.Forms.PictureBox InstructionImg2;
    private TransparentLabel DetectingLbl;
    private NoSelectButton BackBtn;
    private System.Windows.Forms.PictureBox Dot1;
    private System.Windows.Forms.PictureBox Dot3;
    private System.Windows.Forms.PictureBox Dot2;
    private System.Windows.Forms.PictureBox InstructionImgCmw3;
    private System.Windows.Forms.PictureBox InstructionImgCmw2;
    private System.Windows.Forms.PictureBox InstructionImgCmw1;
  }
}
