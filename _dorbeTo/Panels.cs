using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _dorbeTo.Properties;

namespace _dorbeTo
{
    /// <summary>A wizard step: the pairing background, title, minimize and close buttons and text buttons at the bottom.</summary>
    public class WizardPanel : SingleBorderPanel
    {
        protected static readonly Font TextFont = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
        protected readonly Label TitleLbl = new Label { Location = new Point(31, 58), Size = new Size(500, 25), Font = new Font("Tahoma", 18F, FontStyle.Regular, GraphicsUnit.Pixel), BackColor = Color.Transparent };
        protected readonly Label TextLbl = new Label { Location = new Point(31, 100), Size = new Size(670, 40), Font = TextFont, BackColor = Color.Transparent };
        private int _buttonsLeft = 704;

        public WizardPanel(string title)
        {
            BackgroundImage = Resources.SmartUI_BG_Pairing;
            ClientSize = BackgroundImage.Size + new Size(2, 2);
            Icon = Resources._3dxicon;
            var appName = new Label { Text = EmbeddedResources.GetString("PairingAppName"), Location = new Point(31, 36), Size = new Size(340, 20), Font = new Font("Tahoma", 14F, FontStyle.Regular, GraphicsUnit.Pixel), ForeColor = Color.FromArgb(113, 113, 113), BackColor = Color.Transparent };
            TitleLbl.Text = EmbeddedResources.GetString(title);
            Controls.AddRange(new Control[] { appName, TitleLbl, TextLbl });
            foreach (Control c in Controls)
                c.MouseDown += BaseMouseDown;
            MouseDown += BaseMouseDown;
            AddImageButton(Resources.SmartUI_BTN_Close, Resources.SmartUI_BTN_Close_hover, 704, (s, e) => CloseBtn_Click(s, e));
            AddImageButton(Resources.SmartUI_BTN_Min, Resources.SmartUI_BTN_Min_hover, 675, (s, e) => WindowState = FormWindowState.Minimized);
        }

        private void AddImageButton(Image image, Image hover, int left, EventHandler click)
        {
            var button = new NoSelectButton { Image = image, HoverImage = hover, Location = new Point(left, 5), Size = new Size(29, 22), FlatStyle = FlatStyle.Flat, BackColor = Color.Transparent, TabStop = false };
            button.FlatAppearance.BorderSize = 0;
            button.Click += click;
            Controls.Add(button);
        }

        /// <summary>Adds a button left of the ones already at the bottom right.</summary>
        protected NoSelectButton AddButton(string key, EventHandler click)
        {
            var button = new NoSelectButton { Text = EmbeddedResources.GetString(key), Font = TextFont, BackColor = Color.White, FlatStyle = FlatStyle.Flat, Height = 28 };
            button.FlatAppearance.BorderColor = Color.FromArgb(217, 217, 217);
            button.Width = button.MeasureText().Width + 60;
            _buttonsLeft -= button.Width;
            button.Location = new Point(_buttonsLeft, ClientSize.Height - 48);
            _buttonsLeft -= 10;
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        /// <summary>Asks before the whole tool closes.</summary>
        protected override void CloseBtn_Click(object sender, EventArgs e)
        {
            if (AlertPanel.Show(EmbeddedResources.GetString("AskClose"), AlertPanelButtons.YesNo) == DialogResult.Yes)
                CloseAllPanels();
        }

        /// <summary>Back to the panel this one was shown from.</summary>
        protected void Back()
        {
            Close();
            Owner.Location = MeasureLocation(Owner);
            Owner.Show();
        }
    }

    /// <summary>Lets the user choose the type of device to pair to the universal receiver.</summary>
    public class DeviceSelectionPanel : WizardPanel
    {
        /// <summary>The types a receiver has a pairing mode for; every mouse pairs as Euclid.</summary>
        private static readonly DeviceType[] Types = { DeviceType.SMW, DeviceType.SMPW, DeviceType.Euclid };
        private readonly NoSelectButton _continueBtn;
        private DevicePanel _selected;

        public DeviceSelectionPanel() : base("SelectDevice")
        {
            TextLbl.Text = EmbeddedResources.GetString("SelectDeviceText");
            for (int i = 0; i < Types.Length; i++)
            {
                var tile = new DevicePanel(Types[i]) { Selectable = true, Location = new Point(25 + 232 * i, 160) };
                tile.DeviceClicked += Tile_DeviceClicked;
                Controls.Add(tile);
            }
            _continueBtn = AddButton("Continue", (s, e) => OverviewPanel.Instance.ShowPairingPanel(this, _selected.DeviceType));
            _continueBtn.Enabled = false;
            AddButton("Back", (s, e) => Back());
        }

        private void Tile_DeviceClicked(object sender, EventArgs e)
        {
            foreach (DevicePanel tile in Controls.OfType<DevicePanel>().Where(t => t != sender))
                tile.DeselectDevice();
            _selected = (DevicePanel)sender;
            _continueBtn.Enabled = true;
        }
    }

    /// <summary>Shows the newly paired device and, while it is moved, how much it moves.</summary>
    public class PairingConfirmationPanel : WizardPanel
    {
        private readonly DevicePathEx _devicePath;
        private readonly Panel _movement = new Panel { BackColor = Color.FromArgb(0, 150, 220), Size = new Size(0, 20) };
        private DeviceContext _context;

        public PairingConfirmationPanel(DevicePathEx devicePath) : base("PairingConfirmation")
        {
            _devicePath = devicePath;
            DeviceInfo device = OverviewPanel.Instance.Receiver.ConnectedDevices.FirstOrDefault(d => d.DevicePath.Path == devicePath.Path);
            DeviceType type = device == null ? DeviceType.None : device.Type;
            TextLbl.Text = EmbeddedResources.GetString("MoveDevice").Replace("{0}", DeviceInfo.GetDeviceName(type));
            if (device != null)
            {
                PictureBox picture = DevicePanel.GetDevicePictureBox(type);
                picture.Location = new Point((ClientSize.Width - picture.Width) / 2, 170);
                Controls.Add(picture);
            }
            var track = new PictureBox { Image = Resources.SmartUI_pairingconfirmation_progress_bar_bg, Size = new Size(380, 20), Location = new Point((ClientSize.Width - 380) / 2, 330) };
            _movement.Location = track.Location;
            Controls.Add(_movement);
            Controls.Add(track);
            AddButton("Close", (s, e) => Finish());
        }

        /// <summary>The movement value, 0 to 350 on the device's axes.</summary>
        public int Movement { get; private set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _context = OverviewPanel.Instance.StartTracking(_devicePath, Handle);
            if (_context == null)
                return;
            OverviewPanel.Instance.StopTrackingAllExcept(_context);
            _context.OnDataReceived += value => BeginInvoke(new Action(() =>
            {
                Movement = value;
                _movement.Width = Math.Min(380, value * 380 / 350);
            }));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            OverviewPanel.Instance.StopTrackingAll();
            base.OnFormClosed(e);
        }

        /// <summary>Ends with OK, so each panel before it closes in turn: back to the overview of a universal receiver; a dedicated receiver is done.</summary>
        private void Finish()
        {
            DialogResult = DialogResult.OK;
        }

        protected override void WndProc(ref Message m)
        {
            if (DeviceContext.GetWmInputMessage(ref m) && _context != null)
                _context.DispatchWmInputMessage();
            base.WndProc(ref m);
        }
    }

    /// <summary>Says that no device paired in time; Back returns to the pairing step.</summary>
    public class PairingFailedPanel : WizardPanel
    {
        public PairingFailedPanel() : base("PairingFailed")
        {
            TextLbl.Text = EmbeddedResources.GetString("PairingFailedText");
            AddButton("Back", (s, e) => Close());
        }
    }
}
