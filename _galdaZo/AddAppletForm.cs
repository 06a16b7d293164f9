/*
 * Lists the disabled applets of a ControlXml by label and, on OK, passes the chosen label to
 * ControlXml.AddApplet, which enables the first applet with that label and saves the per-user
 * settings, then asks the owning form to reload.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace _galdaZo
{
    /// <summary>
    /// Dialog listing the hidden applets by label so the user can show one again.
    /// </summary>
    public class AddAppletForm : Form
    {
        public AddAppletForm(_galdaZoForm form, ControlXml control)
        {
            theForm = form;
            theControlFile = control;

            // InitializeComponent creates AppletListBox, so it must run before the loop fills it.
            InitializeComponent();


            foreach (Applet listed in control.AppletList)
            {
                // Labels are listed because AddApplet finds the applet by label.
                if (!listed.Enabled)
                    AppletListBox.Items.Add(listed.Label);
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // With no selection, OK only closes the dialog.
            if (AppletListBox.SelectedItem != null)
            {
                theControlFile.AddApplet(AppletListBox.SelectedItem.ToString());
                // Reloading comes after the save, so the form reloads with the applet already
                // enabled.
                theForm.ReLoadForm();
            }
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Cancel leaves the settings untouched.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.AppletListBox = new System.Windows.Forms.ListBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.MyCancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // AppletListBox
            // 
            this.AppletListBox.FormattingEnabled = true;
            this.AppletListBox.Location = new System.Drawing.Point(16, 54);
            this.AppletListBox.Name = "AppletListBox";
            this.AppletListBox.Size = new System.Drawing.Size(256, 147);
            this.AppletListBox.TabIndex = 0;
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(134, 230);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(57, 25);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelButton
            // 
            this.MyCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.MyCancelButton.Location = new System.Drawing.Point(206, 231);
            this.MyCancelButton.Name = "CancelButton";
            this.MyCancelButton.Size = new System.Drawing.Size(53, 23);
            this.MyCancelButton.TabIndex = 2;
            this.MyCancelButton.Text = "Cancel";
            this.MyCancelButton.UseVisualStyleBackColor = true;
            this.MyCancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // AddAppletForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.ControlBox = false;
            this.Controls.Add(this.MyCancelButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.AppletListBox);
            this.Name = "AddAppletForm";
            this.Text = "Add Applet";
            this.ResumeLayout(false);
        }

        private _galdaZoForm theForm;
        private ControlXml theControlFile;
        private IContainer components;
        private ListBox AppletListBox;
        private Button OKButton;
        private Button MyCancelButton;
    }
}
