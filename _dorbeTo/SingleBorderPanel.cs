using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace _dorbeTo
{
    /// <summary>
    /// The borderless panel the tool's windows are made of: a one-pixel border, dragging by any
    /// control that forwards its MouseDown, panels shown modally over one another, and a tab mode
    /// in which the keyboard moves the focus.
    /// </summary>
    public class SingleBorderPanel : Form
    {
        private static readonly Pen border = new Pen(Color.FromArgb(160, 160, 160));

        public SingleBorderPanel()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            KeyPreview = true;
        }

        /// <summary>True once the keyboard has been used to move the focus.</summary>
        public bool TabMode { get; private set; }

        public void ActivateTabMode()
        {
            TabMode = true;
            if (ActiveControl == null)
                SelectNextControl(null, true, true, true, true);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if ((keyData & Keys.KeyCode) == Keys.Tab)
                ActivateTabMode();
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(border, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        protected virtual void CloseBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>Drags the panel while the left button stays down on the control.</summary>
        public void BaseMouseDown(object sender, MouseEventArgs e)
        {
            var control = sender as Control;
            if (e.Button != MouseButtons.Left || control == null)
                return;
            Point grab = Cursor.Position, start = Location;
            MouseEventHandler move = (s, a) => Location = new Point(start.X + Cursor.Position.X - grab.X, start.Y + Cursor.Position.Y - grab.Y);
            MouseEventHandler up = null;
            up = (s, a) => { control.MouseMove -= move; control.MouseUp -= up; };
            control.MouseMove += move;
            control.MouseUp += up;
        }

        /// <summary>
        /// Ends the tool: the innermost open panel ends with Abort, and each panel that showed it
        /// ends the same way in turn, so the panels close one loop at a time and the last one in its own.
        /// </summary>
        public void CloseAllPanels()
        {
            Form step = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
            if (step != null)
            {
                step.DialogResult = DialogResult.Abort;
                return;
            }
            foreach (Form panel in Application.OpenForms.Cast<Form>().Reverse().ToList())
                panel.Close();
        }

        /// <summary>Where the form goes to stand centred on this panel.</summary>
        public Point MeasureLocation(Form form)
        {
            return new Point(Left + (Width - form.Width) / 2, Top + (Height - form.Height) / 2);
        }

        public DialogResult ShowDialog<T>() where T : Form, new()
        {
            return ShowPanel(new T());
        }

        public DialogResult ShowDialog<T, TArg>(TArg arg) where T : Form
        {
            return ShowPanel((T)Activator.CreateInstance(typeof(T), arg));
        }

        /// <summary>Shows the panel modally in this panel's place; when it ends with Abort, the tool goes on closing.</summary>
        private DialogResult ShowPanel(Form panel)
        {
            panel.StartPosition = FormStartPosition.Manual;
            panel.Location = MeasureLocation(panel);
            DialogResult result = panel.ShowDialog(this);
            if (result == DialogResult.Abort)
                CloseAllPanels();
            return result;
        }
    }
}
