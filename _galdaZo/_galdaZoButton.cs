/*
 * A picture box that acts as the launch button for one applet. It swaps among the normal, selected
 * and pressed icons as the mouse moves and presses, and on a left click it starts the applet's
 * command. Its context menu disables the applet in the settings through ControlXml and then asks
 * the owning form to reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace _galdaZo
{
    public class _galdaZoButton : PictureBox
    {
        public _galdaZoButton(_galdaZoForm form, ControlXml controlFile, Applet applet, int posXPx, int posYPx, int buttonWidthPx, int buttonHeightPx)
        {
            theForm = form;
            theControlFile = controlFile;
            Applet = applet;
            Location = new Point(posXPx, posYPx);
            Size = new Size(buttonWidthPx, buttonHeightPx);
            BackColor = Color.Transparent;
            // Image.FromFile keeps the icon file open until the image is disposed, which is why
            // each icon swap below disposes the image it replaces.
            Image = Image.FromFile(applet.IconFileName);
            MouseDown += new MouseEventHandler(_galdaZoButton_MouseDown);
            MouseUp += new MouseEventHandler(_galdaZoButton_MouseUp);
            MouseClick += new MouseEventHandler(_galdaZoButton_MouseClick);

            //
            // Support removal of selected application from galdaZo UI
            //
            InitializeComponent();
        }

        public Applet Applet
        {
            get { return applet; }
            set { applet = value; }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // The icon shown before is released, with the file it holds open; so below too.
            Image shown = Image;
            Image = Image.FromFile(applet.IconSelectedFileName);
            shown.Dispose();
            this.Cursor = Cursors.Hand;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            Image shown = Image;
            Image = Image.FromFile(applet.IconFileName);
            shown.Dispose();
            this.Cursor = Cursors.Default;
        }

        private void _galdaZoButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Image shown = Image;
                Image = Image.FromFile(applet.IconPressedFileName);
                shown.Dispose();
            }
        }

        private void _galdaZoButton_MouseUp(object sender, MouseEventArgs e)
        {
            Image shown = Image;
            Image = Image.FromFile(applet.IconSelectedFileName);
            // MouseUp restores the selected icon for any mouse button, because the pointer is
            // still over the control.
            shown.Dispose();
        }

        private void _galdaZoButton_MouseClick(object sender, MouseEventArgs e)
        {
            // Applets without a command do nothing when clicked. The right button opens the menu.
            if (e.Button == MouseButtons.Left && applet.Command != null)
            {
                try
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = applet.Command;
                    
                    // Registry-resolved applets run from their install directory; others run from
                    // the galdaZo directory or from the locale directory.
                    startInfo.WorkingDirectory = applet.WorkingDirectory;
                    if (applet.Arguments != null)
                    {
                        startInfo.Arguments = applet.Arguments;
                        // Process.Start can return null when no new process is started. Disposing
                        // the returned object releases only its handle and leaves the started
                        // process running.
                        Process.Start(startInfo)?.Dispose();
                    }
                    else
                    {
                        Process.Start(startInfo)?.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Any start failure is shown in a message box instead of propagating out of
                    // the click handler.
                    MessageBox.Show("Error: \"" + ex.Message + "\" running: " + applet.Command, "galdaZo");
                }
            }
        }

        //
        // Support removal of selected application from galdaZo UI
        //

        private ContextMenuStrip _galdaZoButtonContextMenuStrip;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private IContainer components;

        private _galdaZoForm theForm;
        private ControlXml theControlFile;
        private Applet applet;

        /// <summary>
        /// Builds a context menu with a single Delete Applet item and attaches it to this control,
        /// so a right click opens it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._galdaZoButtonContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SuspendLayout();
            // 
            // _galdaZoButtonContextMenuStrip
            // 
            this._galdaZoButtonContextMenuStrip.Name = "_galdaZoButtonContextMenuStrip";
            this._galdaZoButtonContextMenuStrip.Size = new System.Drawing.Size(61, 4);
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._galdaZoButtonContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteToolStripMenuItem});
            this._galdaZoButtonContextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this._galdaZoButtonContextMenuStrip_ItemClicked);
            //
            // deleteToolStripMenuItem
            //
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.deleteToolStripMenuItem.Text = "Delete Applet";

            this.ContextMenuStrip = this._galdaZoButtonContextMenuStrip;
            this._galdaZoButtonContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private void _galdaZoButtonContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The menu has only one item, so any item click removes the applet: DeleteApplet
            // matches by Label, clears Enabled on the first match and saves the settings. The form
            // is reloaded afterwards.
            theControlFile.DeleteApplet(this.Applet);

            theForm.ReLoadForm();
        }
    }
}
