namespace _galdaZo
{
    partial class _galdaZoForm
    {
        // Required designer variable
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.PictureBox CloseBoxButton;
        private System.Windows.Forms.PictureBox ShowAtStartupCheckBoxPictureBox;
        private System.Windows.Forms.ContextMenuStrip _galdaZoContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.Label ShowAtStartupLabel;
        private System.Windows.Forms.ToolTip toolTip1;




        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(_galdaZoForm));
            this.CloseBoxButton = new System.Windows.Forms.PictureBox();
            this.ShowAtStartupCheckBoxPictureBox = new System.Windows.Forms.PictureBox();
            this._galdaZoContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ShowAtStartupLabel = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.CloseBoxButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ShowAtStartupCheckBoxPictureBox)).BeginInit();
            this._galdaZoContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // CloseBoxButton
            // 
            this.CloseBoxButton.BackColor = System.Drawing.Color.Transparent;
            this.CloseBoxButton.Image = global::_galdaZo.Properties.Resources._galdaZo_CloseButton_std;
            this.CloseBoxButton.Location = new System.Drawing.Point(290, 6);
            this.CloseBoxButton.Margin = new System.Windows.Forms.Padding(0);
            this.CloseBoxButton.Name = "CloseBoxButton";
            this.CloseBoxButton.Size = new System.Drawing.Size(29, 22);
            this.CloseBoxButton.TabIndex = 0;
            this.CloseBoxButton.TabStop = false;
            this.CloseBoxButton.Click += new System.EventHandler(this.CloseBoxButton_Click);
            this.CloseBoxButton.MouseEnter += new System.EventHandler(this.CloseBoxButton_MouseEnter);
            this.CloseBoxButton.MouseLeave += new System.EventHandler(this.CloseBoxButton_MouseLeave);
            // 
            // ShowAtStartupCheckBoxPictureBox
            // 
            this.ShowAtStartupCheckBoxPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.ShowAtStartupCheckBoxPictureBox.Image = global::_galdaZo.Properties.Resources._galdaZo_Checkbox_checked;
            this.ShowAtStartupCheckBoxPictureBox.InitialImage = global::_galdaZo.Properties.Resources._galdaZo_Checkbox_checked;
            this.ShowAtStartupCheckBoxPictureBox.Location = new System.Drawing.Point(24, 450);
            this.ShowAtStartupCheckBoxPictureBox.Name = "ShowAtStartupCheckBoxPictureBox";
            this.ShowAtStartupCheckBoxPictureBox.Size = new System.Drawing.Size(16, 15);
            this.ShowAtStartupCheckBoxPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.ShowAtStartupCheckBoxPictureBox.TabIndex = 1;
            this.ShowAtStartupCheckBoxPictureBox.TabStop = false;
            this.ShowAtStartupCheckBoxPictureBox.Click += new System.EventHandler(this.ShowAtStartupCheckBoxPictureBox_Click);
            this.ShowAtStartupCheckBoxPictureBox.MouseEnter += new System.EventHandler(this.ShowAtStartupLabel_MouseEnter);
            this.ShowAtStartupCheckBoxPictureBox.MouseLeave += new System.EventHandler(this.ShowAtStartupLabel_MouseLeave);
            // 
            // _galdaZoContextMenuStrip
            // 
            this._galdaZoContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem});
            this._galdaZoContextMenuStrip.Name = "_galdaZoContextMenuStrip";
            this._galdaZoContextMenuStrip.Size = new System.Drawing.Size(135, 26);
            this._galdaZoContextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this._galdaZoContextMenuStrip_ItemClicked);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.addToolStripMenuItem.Text = "Add Applet";
            // 
            // ShowAtStartupLabel
            // 
            this.ShowAtStartupLabel.AutoEllipsis = true;
            this.ShowAtStartupLabel.AutoSize = true;
            this.ShowAtStartupLabel.BackColor = System.Drawing.Color.Transparent;
            this.ShowAtStartupLabel.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.ShowAtStartupLabel.ForeColor = System.Drawing.Color.Gray;
            this.ShowAtStartupLabel.Location = new System.Drawing.Point(42, 451);
            this.ShowAtStartupLabel.Name = "ShowAtStartupLabel";
            this.ShowAtStartupLabel.Size = new System.Drawing.Size(142, 13);
            this.ShowAtStartupLabel.TabIndex = 2;
            this.ShowAtStartupLabel.Text = "Show at system startup";
            this.ShowAtStartupLabel.Click += new System.EventHandler(ShowAtStartupCheckBoxPictureBox_Click);
            this.ShowAtStartupLabel.MouseEnter += new System.EventHandler(this.ShowAtStartupLabel_MouseEnter);
            this.ShowAtStartupLabel.MouseLeave += new System.EventHandler(this.ShowAtStartupLabel_MouseLeave);
            // 
            // _galdaZoForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::_galdaZo.Properties.Resources._galdaZo_Panel_Background;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(320, 480);
            this.ContextMenuStrip = this._galdaZoContextMenuStrip;
            this.Controls.Add(this.ShowAtStartupLabel);
            this.Controls.Add(this.CloseBoxButton);
            this.Controls.Add(this.ShowAtStartupCheckBoxPictureBox);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "_galdaZoForm";
            this.ShowInTaskbar = false;
            this.Text = "dravaNo Home";
            this.TransparencyKey = System.Drawing.Color.Magenta;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this._galdaZoForm_FormClosing);
            this.Load += new System.EventHandler(this._galdaZoForm_Load);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this._galdaZoForm_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this._galdaZoForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this._galdaZoForm_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this._galdaZoForm_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.CloseBoxButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ShowAtStartupCheckBoxPictureBox)).EndInit();
            this._galdaZoContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
