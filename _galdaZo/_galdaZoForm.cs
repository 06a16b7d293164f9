/*
 * Hosts a borderless 320x480 panel with a three-column grid of applet buttons read from a
 * ControlXml, a "show at startup" toggle that is saved back to that file, and an "Add Applet"
 * context menu. The window position is restored from user settings in the constructor and kept
 * within a monitor's working area by VerifyLocation, which runs again on display changes. The
 * position is saved on closing. Dragging the background moves the form through MouseDown,
 * MouseMove and MouseUp, which share mouseDown and MouseDownPosition. Activated and Deactivate set
 * isActivated, and OnPaint uses it to pick the border colour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using _galdaZo.Properties;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Configuration;

namespace _galdaZo
{
    public partial class _galdaZoForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Dark grey border drawn by OnPaint while the form is active; inactiveBorderPen below is
        /// the light grey used otherwise.
        /// </summary>
        private Pen activeBorderPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(102, 102, 102));

        private Pen inactiveBorderPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(217, 217, 217));

        private bool isActivated = false;

        /// <summary>
        /// Replaced on Load and in ReLoadForm; each layout hands it to the new applet buttons, and
        /// the context menu hands it to AddAppletForm.
        /// </summary>
        public ControlXml ControlFile;

        // Mouse dragging variables
        public bool mouseDown;
        /// <summary>
        /// Cursor offset inside the client area at the left-button press; MouseMove subtracts it
        /// from the screen cursor so the grabbed point stays under the cursor.
        /// </summary>
        private Point mouseDownPosition;

        public _galdaZoForm()
        {
            InitializeComponent();

            // Load the last saved location
            this.StartPosition = FormStartPosition.WindowsDefaultLocation;
            try
            {
                Point loc = global::_galdaZo.Properties.Settings.Default.Location;
                // The test uses OR, so a saved (-5, 100) is still restored and later pulled on
                // screen by VerifyLocation; only when both coordinates are negative does the
                // Windows default position remain.
                if (loc.X >= 0 || loc.Y >= 0)
                {
                    this.StartPosition = FormStartPosition.Manual;
                    this.Location = loc;
                }
            }
            catch (Exception ex)
            {
                // An unreadable user settings file arrives wrapped as an inner
                // ConfigurationErrorsException; deleting the named file and restarting lets the
                // new process start from default settings.
                ConfigurationErrorsException configurationException = ex.InnerException as ConfigurationErrorsException;
                if (configurationException != null)
                {
         
                    File.Delete(configurationException.Filename);

                    Application.Restart();
                    // Killing this process at once keeps the constructor from continuing with
                    // settings that cannot be read.
                    Process.GetCurrentProcess().Kill();
                }

                // Other exceptions leave the constructor and reach Main, which logs them.
                throw ex;
            }

            // Verify the location is valid
            // Will also be called for DisplaySettingChanged events
            VerifyLocation();

            // Handle Window manager changes
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

            // GWL_EXSTYLE = -20, WS_EX_NOACTIVATE = 0x08000000
            int nExStyle = NativeMethods.GetWindowLong(this.Handle, -20);
            NativeMethods.SetWindowLong(this.Handle, -20, nExStyle | 0x08000000);

            // Each handler changes isActivated and calls Invalidate so OnPaint redraws the border
            // in the matching colour.
            this.Activated += _galdaZoForm_Activated;
            this.Deactivate += _galdaZoForm_Deactivate;
        }

        private void _galdaZoForm_Deactivate(object sender, EventArgs e)
        {
            isActivated = false;
            this.Invalidate();
        }

        private void _galdaZoForm_Activated(object sender, EventArgs e)
        {
            isActivated = true;
            this.Invalidate();
        }

        /// <summary>
        /// Builds the model and the grid, then sets the checkbox image and label text from the
        /// file's values.
        /// </summary>
        private void _galdaZoForm_Load(object sender, EventArgs e)
        {
            this.ControlFile = new ControlXml();
            this.LayoutPanel(ControlFile);
            if (ControlFile.ShowAtStartup)
            {
                ShowAtStartupCheckBoxPictureBox.Image = Properties.Resources._galdaZo_Checkbox_checked;
            }
            else
            {
                ShowAtStartupCheckBoxPictureBox.Image = Properties.Resources._galdaZo_Checkbox_unchecked;
            }
            ShowAtStartupLabel.Text = ControlFile.ShowAtStartupText;
        }

          /// <summary>
          /// Rereads the control file and rebuilds the grid; the checkbox image and label text are
          /// not refreshed here.
          /// </summary>
          public void ReLoadForm()
        {
            ControlFile = new ControlXml();
            LayoutPanel(ControlFile);
        }

        private void LayoutPanel(ControlXml controlFile)
        {
            // Clear also removes the three fixed controls, so they are added back before the
            // applet buttons and labels.
            this.Controls.Clear();
            this.Controls.Add(this.CloseBoxButton);
            this.Controls.Add(this.ShowAtStartupCheckBoxPictureBox);
            this.Controls.Add(this.ShowAtStartupLabel);

            // appletIndex starts at -1 and is passed by ref, so each GetNextApplet call continues
            // from where the previous one left off.
            int appletIndex = -1;
            for (int i = 0, n = controlFile.NumberOfEnabledApplets(); i < n; i++)
            {
                Applet applet = controlFile.GetNextApplet(ref appletIndex);

                int row, col;
                // For i = 4: row 1, col 1, giving x = 24 + 1*96 = 120 and y = 102 + 1*112 = 214.
                row = i / 3;
                col = i % 3;
                int buttonHeight = 80;
                int buttonWidth  = 80;
                int buttonColumnOffset      = 24;
                int buttonRowOffset         = 102;
                int buttonColumnSpacing     = 16;
                int buttonRowSpacing        = 32;
                int buttonXPosition		    = buttonColumnOffset + col * (buttonWidth + buttonColumnSpacing);
                int buttonYPosition		    = buttonRowOffset    + row * (buttonHeight + buttonRowSpacing);

                _galdaZoButton appletButton = new _galdaZoButton(this, ControlFile, applet, buttonXPosition, buttonYPosition, buttonWidth, buttonHeight);
                this.Controls.Add(appletButton);


                this.toolTip1.SetToolTip(appletButton, applet.ToolTip);
                
                // The 16-pixel label sits directly under its button, inside the 32-pixel row
                // spacing.
                int labelHeight = 16;
                Label appletLabel = new Label();
                appletLabel.Text = applet.Label;
                appletLabel.BackColor = System.Drawing.Color.Transparent;
                appletLabel.ForeColor = System.Drawing.Color.Black;
                appletLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                appletLabel.Size = new System.Drawing.Size(buttonWidth, labelHeight);
                appletLabel.Location = new System.Drawing.Point(buttonXPosition, buttonYPosition+buttonHeight);
                appletLabel.AutoEllipsis = true;
                this.Controls.Add(appletLabel);
            }
        }

        private void _galdaZoForm_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts a drag, which leaves the right button for the context
            // menu.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.mouseDown = true;
                this.MouseDownPosition = new System.Drawing.Point(e.X, e.Y);
            }
        }

        private void _galdaZoForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.mouseDown)
            {
                Point screenPosition = this.PointToScreen(new Point(e.X, e.Y));
                // With a grab at client (10, 5) and the cursor at screen (500, 300), the form
                // moves to (490, 295).
                Location = new Point(screenPosition.X - this.MouseDownPosition.X, screenPosition.Y - this.MouseDownPosition.Y);
            }
        }

        private void _galdaZoForm_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing any mouse button ends the drag.
            this.mouseDown = false;
        }

        private void CloseBoxButton_Click(object sender, EventArgs e)
        {
            // Exit closes the open forms, so FormClosing still runs and the location is saved.
            System.Windows.Forms.Application.Exit(new CancelEventArgs());
        }

        private void CloseBoxButton_MouseEnter(object sender, EventArgs e)
        {
            CloseBoxButton.Image = global::_galdaZo.Properties.Resources._galdaZo_CloseButton_hover;
        }

        private void CloseBoxButton_MouseLeave(object sender, EventArgs e)
        {
            CloseBoxButton.Image = global::_galdaZo.Properties.Resources._galdaZo_CloseButton_std;
        }

        public Point MouseDownPosition { get => mouseDownPosition; set => mouseDownPosition = value; }

        private void ShowAtStartupCheckBoxPictureBox_Click(object sender, EventArgs e)
        {
            // Each click flips the flag, swaps the image to match, and saves the file at once.
            if (ControlFile.ShowAtStartup == true)
            {
                ShowAtStartupCheckBoxPictureBox.Image = Properties.Resources._galdaZo_Checkbox_unchecked;
                ControlFile.ShowAtStartup = false;
                ControlFile.Save();
            }
            else
            {
                ShowAtStartupCheckBoxPictureBox.Image = Properties.Resources._galdaZo_Checkbox_checked;
                ControlFile.ShowAtStartup = true;
                ControlFile.Save();
            }
        }

        private void _galdaZoContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Nine enabled applets fill three rows of three, so the add dialog is not opened at
            // that count.
            if ( this.ControlFile.NumberOfEnabledApplets() == 9 )
            {
                System.Windows.Forms.MessageBox.Show("The maximum number of icons has been reached");
            }
            else
            {
                var addAppletForm = new AddAppletForm(this,this.ControlFile);
                addAppletForm.ShowDialog();
            }
        }

        private void _galdaZoForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Save the current main form location
            Properties.Settings.Default.Location = this.Location;
            // The constructor reads this value back on the next start.
            Properties.Settings.Default.Save();

            // Detach from the Window manager event
            SystemEvents.DisplaySettingsChanged -= new EventHandler(this.SystemEvents_DisplaySettingsChanged);
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            this.VerifyLocation();
        }

        /// <summary>
        /// Example: working area X 0 to 1920, form width 320, saved X -300; the loop adds 1920 to
        /// give 1620, then 1620 + 320 exceeds 1920, so X becomes 1600.
        /// </summary>
        private void VerifyLocation()
        {
            // Get the location
            Point location =
                new Point(
                    this.Location.X,
                    this.Location.Y);

            // Get the working area of the monitor containing the location
            Rectangle monitorRect = Screen.FromPoint(location).WorkingArea;
            // If the working area is empty, the primary screen's working area is used instead.
            if (monitorRect.IsEmpty)
            {
                // In the case where the monitor is empty, use the primary monitor instead
                monitorRect = Screen.PrimaryScreen.WorkingArea;
            }

            // If that monitor doesn't contain the location, adjust it into view
            if (!monitorRect.Contains(location))
            {
                // These loops shift by whole monitor widths or heights until the top-left corner
                // lies within range.
                while (monitorRect.Left > location.X) { location.X += monitorRect.Width; }
                while (monitorRect.Right < location.X) { location.X -= monitorRect.Width; }
                while (monitorRect.Top > location.Y) { location.Y += monitorRect.Height; }
                while (monitorRect.Bottom < location.Y) { location.Y -= monitorRect.Height; }
            }

            // Verify the bottom right is also visible
            if (location.X + this.Width > monitorRect.Right)
            {
                location.X = monitorRect.Right - this.Width;
            }
            if (location.Y + this.Height > monitorRect.Bottom)
            {
                location.Y = monitorRect.Bottom - this.Height;
            }

            // If the location has changed, set it again
            if (this.Location != location)
            {
                // The location is assigned only when it changed, so an unchanged position causes
                // no move.
                this.Location = location;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            System.Drawing.Rectangle r = this.ClientRectangle;
            // DrawRectangle covers width + 1 by height + 1 pixels, so shrinking by one keeps the
            // right and bottom edges of the border visible.
            r.Height=r.Height-1;
            r.Width = r.Width-1;
            if (isActivated)
                e.Graphics.DrawRectangle(activeBorderPen, r);
            else
                e.Graphics.DrawRectangle(inactiveBorderPen, r);
        }

        /// <summary>
        /// Shared by the label and the checkbox image, so hovering over either darkens the label
        /// text.
        /// </summary>
        private void ShowAtStartupLabel_MouseEnter(object sender, EventArgs e)
        {
            ShowAtStartupLabel.ForeColor = Color.Black;
        }

        private void ShowAtStartupLabel_MouseLeave(object sender, EventArgs e)
        {
            ShowAtStartupLabel.ForeColor = Color.FromArgb(128, 128, 128);
        }

        private void _galdaZoForm_MouseClick(object sender, MouseEventArgs e)
        {
            // Cause the form to be raised above all other windows
            TopMost = true;
            // Setting TopMost on and then off raises the window above the others without pinning
            // it there.
            TopMost = false;
        }
    }
}
