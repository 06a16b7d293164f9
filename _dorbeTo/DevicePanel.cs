/*
 * Draws a clickable tile showing a device's image, name and serial, with hover highlighting,
 * optional selection and a delete button. Mouse enter and leave on the panel and on every child
 * control, plus focus enter and leave, drive _isHovered and the back color. OnPaint draws a border
 * while the tile is hovered or selected. Selectable picks between two modes: when true a click
 * marks the tile selected, and when false hovering reveals the delete button instead.
 */
using _dorbeTo.Properties;
using System;
using System.Windows.Forms;


namespace _dorbeTo
{
    public partial class DevicePanel : UserControl
    {
        bool _isHovered = false;

        public DeviceType DeviceType { get; private set; }
        public bool IsSelected { get; private set; }
        public bool Selectable { get; set; }

        public event EventHandler DeleteClicked;
        public event EventHandler DeviceClicked;

        readonly System.Drawing.Pen _borderPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(217, 217, 217));
        readonly System.Drawing.Color _backColor = System.Drawing.Color.FromArgb(250, 250, 250);
        readonly System.Drawing.Color _hoverBackColor = System.Drawing.Color.White;

        public DevicePanel(DeviceType devType)
        {
            DeviceType = devType;
            InitializeComponent();

            PID_Lbl.Text = String.Empty;
            DeleteBtn.Visible = false;

            DeviceImg.Image = GetDeviceImage(DeviceType);

            DeviceNameLbl.Text = DeviceInfo.GetDeviceName(DeviceType);
        }

        /// <summary>
        /// The slot index goes into the delete button's Tag, and DeleteClicked passes that button
        /// as sender so a handler can read it.
        /// </summary>
        public DevicePanel(DeviceInfo device) : this(device.Type)
        {
            if (device.SerialNumber.Length > 10)
            {
                PID_Lbl.Text = "PID: " + device.SerialNumber;
            }
            DeleteBtn.Tag = device.SlotIndex;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (_isHovered || IsSelected)
            {
                var r = this.ClientRectangle;
                // DrawRectangle covers one pixel more than the width and height, so shrinking by
                // one keeps the right and bottom edges inside the control.
                r.Height -= 1;
                r.Width -= 1;
                e.Graphics.DrawRectangle(_borderPen, r);
            }
            else
            {
                // The delete button is hidden on a paint that happens while the tile is neither
                // hovered nor selected, since MouseLeave itself does not touch it.
                DeleteBtn.Visible = false;
            }
        }

        private void DevicePanel_MouseEnter(object sender, System.EventArgs e)
        {
            _isHovered = true;
            BackColor = _hoverBackColor;

            if (!Selectable)
            {
                DeleteBtn.Visible = true;
            }
        }

        private void DevicePanel_MouseLeave(object sender, System.EventArgs e)
        {
            _isHovered = false;

            // A selected tile keeps the hover color after the pointer leaves.
            if (!IsSelected)
            {
                BackColor = _backColor;
            }
        }

        private void DevicePanel_Click(object sender, System.EventArgs e)
        {
            SelectDevice();
        }

        private void DevicePanel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                SelectDevice();
            }
        }

        private void DeleteBtn_Click(object sender, System.EventArgs e)
        {
            DeleteClicked?.Invoke(sender, e);
        }

        /// <summary>
        /// Clears hover as well as selection, so the border is not drawn on the next paint.
        /// </summary>
        public void DeselectDevice()
        {
            IsSelected = false;
            _isHovered = false;

            BackColor = _backColor;
        }

        /// <summary>
        /// DeviceClicked is raised whether or not Selectable is set, so it also reports clicks on
        /// tiles that cannot be selected.
        /// </summary>
        public void SelectDevice()
        {
            _isHovered = true;
            BackColor = _hoverBackColor;

            if (Selectable)
            {
                IsSelected = true;
            }
            DeviceClicked?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Sizes the box to its image, so the type must be one that GetDeviceImage knows; for any
        /// other type Image is null.
        /// </summary>
        public static PictureBox GetDevicePictureBox(DeviceType deviceType)
        {
            var picBox = new PictureBox
            {
                Image = GetDeviceImage(deviceType),
                BackColor = System.Drawing.Color.Transparent,
            };
            picBox.Size = picBox.Image.Size;
            return picBox;
        }

        /// <summary>
        /// Returns null for any type not listed.
        /// </summary>
        public static System.Drawing.Image GetDeviceImage(DeviceType deviceType)
        {
            System.Drawing.Image deviceImage = null;
            switch (deviceType)
            {
                case DeviceType.Euclid:
                    deviceImage = Resources.SmartUI_Device_Euclid;
                    break;
                case DeviceType.CMCW:
                    deviceImage = Resources.SmartUI_Device_Euclid7;
                    break;
                case DeviceType.CMPWL:
                    deviceImage = Resources.SmartUI_Device_Euclid6;
                    break;
                case DeviceType.CMPW:
                    deviceImage = Resources.SmartUI_Device_Euclid3;
                    break;
                case DeviceType.CMW:
                    deviceImage = Resources.SmartUI_Device_Euclid2;
                    break;
                case DeviceType.SMW:
                    deviceImage = Resources.SmartUI_Device_SMwireless;
                    break;
                case DeviceType.SMPW:
                    deviceImage = Resources.SmartUI_Device_SMpro;
                    break;
            }

            return deviceImage;
        }
    }
}
