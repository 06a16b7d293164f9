namespace _dorbeTo
{
    partial class DevicePanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
                _borderPen.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.DeviceImg = new System.Windows.Forms.PictureBox();
            this.DeviceNameLbl = new System.Windows.Forms.Label();
            this.PID_Lbl = new System.Windows.Forms.Label();
            this.DeleteBtn = new NoSelectButton();
            ((System.ComponentModel.ISupportInitialize)(this.DeviceImg)).BeginInit();
            this.SuspendLayout();
            // 
            // DeviceImg
            // 
            this.DeviceImg.Location = new System.Drawing.Point(12, 31);
            this.DeviceImg.Name = "DeviceImg";
            this.DeviceImg.Size = new System.Drawing.Size(200, 120);
            this.DeviceImg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.DeviceImg.TabIndex = 0;
            this.DeviceImg.TabStop = false;
            this.DeviceImg.Click += new System.EventHandler(this.DevicePanel_Click);
            this.DeviceImg.MouseEnter += new System.EventHandler(this.DevicePanel_MouseEnter);
            this.DeviceImg.MouseLeave += new System.EventHandler(this.DevicePanel_MouseLeave);
            // 
            // DeviceNameLbl
            // 
            this.DeviceNameLbl.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.DeviceNameLbl.Location = new System.Drawing.Point(30, 154);
            this.DeviceNameLbl.Name = "DeviceNameLbl";
            this.DeviceNameLbl.Size = new System.Drawing.Size(160, 25);
            this.DeviceNameLbl.TabIndex = 21;
            this.DeviceNameLbl.Text = "Device name";
            this.DeviceNameLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.DeviceNameLbl.Click += new System.EventHandler(this.DevicePanel_Click);
            this.DeviceNameLbl.MouseEnter += new System.EventHandler(this.DevicePanel_MouseEnter);
            this.DeviceNameLbl.MouseLeave += new System.EventHandler(this.DevicePanel_MouseLeave);
            // 
            // PID_Lbl
            // 
            this.PID_Lbl.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.PID_Lbl.ForeColor = System.Drawing.Color.Gray;
            this.PID_Lbl.Location = new System.Drawing.Point(30, 175);
            this.PID_Lbl.Name = "PID_Lbl";
            this.PID_Lbl.Size = new System.Drawing.Size(160, 15);
            this.PID_Lbl.TabIndex = 20;
            this.PID_Lbl.Text = "PID: X1234567890";
            this.PID_Lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.PID_Lbl.Click += new System.EventHandler(this.DevicePanel_Click);
            this.PID_Lbl.MouseEnter += new System.EventHandler(this.DevicePanel_MouseEnter);
            this.PID_Lbl.MouseLeave += new System.EventHandler(this.DevicePanel_MouseLeave);
            // 
            // DeleteBtn
            // 
            this.DeleteBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.DeleteBtn.FlatAppearance.BorderSize = 0;
            this.DeleteBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.DeleteBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.DeleteBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DeleteBtn.HoverImage = global::_dorbeTo.Properties.Resources.SmartUI_remove_device_hover;
            this.DeleteBtn.Image = global::_dorbeTo.Properties.Resources.SmartUI_remove_device_initial;
            this.DeleteBtn.Location = new System.Drawing.Point(189, 10);
            this.DeleteBtn.Name = "DeleteBtn";
            this.DeleteBtn.Size = new System.Drawing.Size(24, 24);
            this.DeleteBtn.TabIndex = 3;
            this.DeleteBtn.TabStop = false;
            this.DeleteBtn.UseVisualStyleBackColor = false;
            this.DeleteBtn.Click += new System.EventHandler(this.DeleteBtn_Click);
            this.DeleteBtn.MouseEnter += new System.EventHandler(this.DevicePanel_MouseEnter);
            this.DeleteBtn.MouseLeave += new System.EventHandler(this.DevicePanel_MouseLeave);
            // 
            // DevicePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.Controls.Add(this.PID_Lbl);
            this.Controls.Add(this.DeviceNameLbl);
            this.Controls.Add(this.DeleteBtn);
            this.Controls.Add(this.DeviceImg);
            this.DoubleBuffered = true;
            this.Name = "DevicePanel";
            this.Size = new System.Drawing.Size(222, 202);
            this.Click += new System.EventHandler(this.DevicePanel_Click);
            this.Enter += new System.EventHandler(this.DevicePanel_MouseEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DevicePanel_KeyDown);
            this.Leave += new System.EventHandler(this.DevicePanel_MouseLeave);
            this.MouseEnter += new System.EventHandler(this.DevicePanel_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.DevicePanel_MouseLeave);
            ((System.ComponentModel.ISupportInitialize)(this.DeviceImg)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.PictureBox DeviceImg;
        private System.Windows.Forms.Label DeviceNameLbl;
        private System.Windows.Forms.Label PID_Lbl;
        internal NoSelectButton DeleteBtn;
    }
}
