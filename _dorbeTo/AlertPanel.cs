using System;
using System.Drawing;
using System.Windows.Forms;
using _dorbeTo.Properties;

namespace _dorbeTo
{
    /// <summary>The modal message panel: a warning, a text and the buttons of an AlertPanelButtons set.</summary>
    public class AlertPanel : SingleBorderPanel
    {
        private readonly Label message = new Label { Location = new Point(72, 30), Size = new Size(330, 110), Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Pixel), BackColor = Color.Transparent };

        public AlertPanel()
        {
            BackgroundImage = Resources.SmartUI_BG_pairing_alert;
            ClientSize = BackgroundImage.Size;
            Icon = Resources._3dxicon;
            ShowInTaskbar = false;
            var warning = new PictureBox { Image = Resources.SmartUI_warning_icon, Location = new Point(24, 30), Size = Resources.SmartUI_warning_icon.Size, BackColor = Color.Transparent };
            Controls.Add(warning);
            Controls.Add(message);
            warning.MouseDown += BaseMouseDown;
            message.MouseDown += BaseMouseDown;
        }

        public AlertPanel(Form owner) : this()
        {
            Owner = owner;
        }

        public static DialogResult Show(string text, AlertPanelButtons buttons)
        {
            using (var alert = new AlertPanel())
                return alert.Show(text, buttons, false);
        }

        /// <summary>Shows the text modally until a button, or the code that opened it, closes it; Close ends the tool.</summary>
        public void ShowWithoutDialogResult(string text, AlertPanelButtons buttons)
        {
            Show(text, buttons, true);
        }

        private DialogResult Show(string text, AlertPanelButtons buttons, bool fromOwner)
        {
            message.Text = text;
            switch (buttons)
            {
                case AlertPanelButtons.YesNo:
                    AddButton("No", DialogResult.No);
                    AddButton("Yes", DialogResult.Yes);
                    break;
                case AlertPanelButtons.Close:
                    AddButton("Close", DialogResult.Abort);
                    break;
                case AlertPanelButtons.Back:
                    AddButton("Back", DialogResult.Cancel);
                    break;
                default:
                    AddButton("OK", DialogResult.OK);
                    break;
            }
            StartPosition = Owner != null && Owner.Visible ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            DialogResult result = fromOwner && Owner != null ? ShowDialog(Owner) : ShowDialog();
            if (result == DialogResult.Abort)
                CloseAllPanels();
            return result;
        }

        private Button AddButton(string key, DialogResult result)
        {
            var button = new NoSelectButton { Text = EmbeddedResources.GetString(key), DialogResult = result, BackColor = Color.White, FlatStyle = FlatStyle.Flat, Font = message.Font, Height = 28 };
            button.FlatAppearance.BorderColor = Color.FromArgb(217, 217, 217);
            button.Width = button.MeasureText().Width + 60;
            int left = ClientSize.Width - 20;
            foreach (Control c in Controls)
                if (c is Button)
                    left = Math.Min(left, c.Left - 10);
            button.Location = new Point(left - button.Width, ClientSize.Height - 48);
            Controls.Add(button);
            AcceptButton = AcceptButton ?? button;
            return button;
        }
    }
}
