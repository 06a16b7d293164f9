namespace _dorbeTo
{
    partial class DeviceUpdatePanel
    {
        private System.ComponentModel.IContainer components = null;

        private NoSelectButton CloseBtn;
        private NoSelectButton MinimizeBtn;
        private System.Windows.Forms.Label AppName;
        private System.Windows.Forms.Label TitleLbl;
        private NoSelectButton ContinueBtn;
        private System.Windows.Forms.PictureBox DeviceUpdateImg;
        private TransparentLabel PressLbl;
        private NoSelectButton BackBtn;
        private System.Windows.Forms.PictureBox ProgressBarImg;
        private System.Windows.Forms.Panel ProgressBar;
        private TransparentLabel InstructionsLbl;
        private TransparentLabel FirmwareVersionLbl;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.DeviceUpdateImg = new System.Windows.Forms.PictureBox();
            this.ContinueBtn = new _dorbeTo.NoSelectButton();
            this.TitleLbl = new System.Windows.Forms.Label();
            this.AppName = new System.Windows.Forms.Label();
            this.MinimizeBtn = new _dorbeTo.NoSelectButton();
            this.CloseBtn = new _dorbeTo.NoSelectButton();
            this.PressLbl = new _dorbeTo.TransparentLabel();
            this.BackBtn = new _dorbeTo.NoSelectButton();
            this.ProgressBarImg = new System.Windows.Forms.PictureBox();
            this.ProgressBar = new System.Windows.Forms.Panel();
            this.InstructionsLbl = new _dorbeTo.TransparentLabel();
            this.FirmwareVersionLbl = new _dorbeTo.TransparentLabel();
            ((System.ComponentModel.ISupportInitialize)(this.DeviceUpdateImg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ProgressBarImg)).BeginInit();
            this.SuspendLayout();
            // 
            // DeviceUpdateImg
            // 
            this.DeviceUpdateImg.BackColor = System.Drawing.Color.Transparent;
            this.DeviceUpdateImg.Image = global::_dorbeTo.Properties.Resources.SmartUI_Universal_Receiver;
            this.DeviceUpdateImg.Location = new System.Drawing.Point(219, 179);
            this.DeviceUpdateImg.Name = "DeviceUpdateImg";
            this.DeviceUpdateImg.Size = new System.Drawing.Size(300, 140);
            this.DeviceUpdateImg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.DeviceUpdateImg.TabIndex = 25;
            this.DeviceUpdateImg.TabStop = false;
            this.DeviceUpdateImg.VisibleChanged += new System.EventHandler(this.DeviceUpdateImg_VisibleChanged);
            this.DeviceUpdateImg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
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
            this.TitleLbl.Text = "Receiver Update";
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
            this.AppName.TabIndex = 3;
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
            this.MinimizeBtn.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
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
            this.CloseBtn.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(29, 22);
            this.CloseBtn.TabIndex = 4;
            this.CloseBtn.TabStop = false;
            this.CloseBtn.UseVisualStyleBackColor = false;
            this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // PressLbl
            // 
            this.PressLbl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.PressLbl.Cursor = System.Windows.Forms.Cursors.Default;
            this.PressLbl.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.PressLbl.Location = new System.Drawing.Point(31, 375);
            this.PressLbl.Name = "PressLbl";
            this.PressLbl.ReadOnly = true;
            this.PressLbl.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.PressLbl.Size = new System.Drawing.Size(674, 34);
            this.PressLbl.TabIndex = 27;
            this.PressLbl.TabStop = false;
            this.PressLbl.Text = "Updated succeeded. Please press the \'Continue\' button to proceed.";
            this.PressLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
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
            // ProgressBarImg
            // 
            this.ProgressBarImg.BackColor = System.Drawing.Color.Transparent;
            this.ProgressBarImg.Image = global::_dorbeTo.Properties.Resources.SmartUI_pairingconfirmation_progress_bar_bg;
            this.ProgressBarImg.Location = new System.Drawing.Point(178, 324);
            this.ProgressBarImg.Name = "ProgressBarImg";
            this.ProgressBarImg.Size = new System.Drawing.Size(380, 20);
            this.ProgressBarImg.TabIndex = 33;
            this.ProgressBarImg.TabStop = false;
            this.ProgressBarImg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // ProgressBar
            // 
            this.ProgressBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(230)))));
            this.ProgressBar.Location = new System.Drawing.Point(178, 324);
            this.ProgressBar.MaximumSize = new System.Drawing.Size(380, 20);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(0, 20);
            this.ProgressBar.TabIndex = 34;
            this.ProgressBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // InstructionsLbl
            // 
            this.InstructionsLbl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.InstructionsLbl.Cursor = System.Windows.Forms.Cursors.Default;
            this.InstructionsLbl.Font = new System.Drawing.Font("Tahoma", 9F);
            this.InstructionsLbl.Location = new System.Drawing.Point(31, 129);
            this.InstructionsLbl.Name = "InstructionsLbl";
            this.InstructionsLbl.ReadOnly = true;
            this.InstructionsLbl.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.InstructionsLbl.Size = new System.Drawing.Size(600, 15);
            this.InstructionsLbl.TabIndex = 35;
            this.InstructionsLbl.TabStop = false;
            this.InstructionsLbl.Text = "Your Universal Receiver must be updated before proceeding.";
            this.InstructionsLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // FirmwareVersionLbl
            // 
            this.FirmwareVersionLbl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.FirmwareVersionLbl.Cursor = System.Windows.Forms.Cursors.Default;
            this.FirmwareVersionLbl.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FirmwareVersionLbl.Location = new System.Drawing.Point(35, 157);
            this.FirmwareVersionLbl.Name = "FirmwareVersionLbl";
            this.FirmwareVersionLbl.ReadOnly = true;
            this.FirmwareVersionLbl.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.FirmwareVersionLbl.Size = new System.Drawing.Size(185, 35);
            this.FirmwareVersionLbl.TabIndex = 36;
            this.FirmwareVersionLbl.TabStop = false;
            this.FirmwareVersionLbl.Text = "Old Firmware:\t0.00\nNew Firmware:\t1.11";
            this.FirmwareVersionLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // DeviceUpdatePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(243)))), ((int)(((byte)(245)))));
            this.BackgroundImage = global::_dorbeTo.Properties.Resources.SmartUI_BG_Pairing;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(736, 492);
            this.Controls.Add(this.FirmwareVersionLbl);
            this.Controls.Add(this.InstructionsLbl);
            this.Controls.Add(this.PressLbl);
            this.Controls.Add(this.ProgressBar);
            this.Controls.Add(this.ProgressBarImg);
            this.Controls.Add(this.BackBtn);
            this.Controls.Add(this.DeviceUpdateImg);
            this.Controls.Add(this.ContinueBtn);
            this.Controls.Add(this.TitleLbl);
            this.Controls.Add(this.AppName);
            this.Controls.Add(this.MinimizeBtn);
            this.Controls.Add(this.CloseBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = global::_dorbeTo.Properties.Resources._3dxicon;
            this.MaximizeBox = false;
            this.Name = "DeviceUpdatePanel";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "dravaNo Pairing";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.DeviceUpdateImg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ProgressBarImg)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Timers.Timer pollPercentTimer;

        private enum EnumUpdateState
        {
            Waiting,
            Updating,
            Done
        }

        private EnumUpdateState DeviceUpdateState { get; set; }
        private float Percent { get; set; }
    }
}
