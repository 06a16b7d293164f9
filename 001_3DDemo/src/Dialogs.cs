using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace _3DDemo
{
    /// <summary>The trainer's plain dialog: a title, a text and its buttons, each closing it with its result.</summary>
    public class TrainerDialog : Form
    {
        protected readonly Label message = new Label { Dock = DockStyle.Fill, Padding = new Padding(12) };
        protected readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };

        public TrainerDialog(string title, string text, params DialogResult[] results)
        {
            Text = title;
            message.Text = text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(420, 200);
            Controls.Add(message);
            Controls.Add(buttons);
            foreach (DialogResult result in results.Length > 0 ? results : new[] { DialogResult.OK })
            {
                var button = new Button { Text = result == DialogResult.OK ? "Close" : result.ToString(), DialogResult = result };
                buttons.Controls.Add(button);
                if (AcceptButton == null)
                    AcceptButton = button;
            }
        }
    }

    /// <summary>Shows the move the page teaches beside the move made too often.</summary>
    public class BadMotionForm : TrainerDialog
    {
        public BadMotionForm(string goodImage, string badImage)
            : base("Motion hint", "Move only along the axis this page teaches: like the left picture, not like the right one.")
        {
            ClientSize = new Size(420, 260);
            message.Dock = DockStyle.Top;
            message.Height = 60;
            string[] names = { goodImage, badImage };
            for (int i = 0; i < 2; i++)
                using (var picture = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(names[i])))
                    // A 32-bit copy: some GDI+ implementations draw no 24-bit picture in a window.
                    Controls.Add(new PictureBox { Location = new Point(40 + 190 * i, 70), Size = new Size(160, 120), Name = names[i], Image = new Bitmap(picture) });
        }
    }

    public class AboutDialogForm : TrainerDialog
    {
        public AboutDialogForm() : base("About", Application.ProductName + " " + Application.ProductVersion) { }
    }

    public class EvalStart : TrainerDialog
    {
        public EvalStart(bool completed)
            : base("Evaluation", "This is an evaluation version of the trainer. Visit every lesson page to complete it.") { }
    }

    public class EvalEnd : TrainerDialog
    {
        public EvalEnd(string missingPages)
            : base("Evaluation", "These pages have not been visited yet: " + missingPages + ".\nKeep the trainer open?", DialogResult.Yes, DialogResult.No) { }
    }

    public class EvalComplete : TrainerDialog
    {
        public EvalComplete()
            : base("Evaluation", "You have visited every lesson page.\nKeep the trainer open?", DialogResult.Yes, DialogResult.No) { }
    }

    public class Form3Dx4 : TrainerDialog
    {
        public Form3Dx4() : base("Welcome", "Welcome to the trainer. Use Next to walk through the lessons.") { }
    }

    public class Form3Dx5 : TrainerDialog
    {
        public Form3Dx5(TabControl.TabPageCollection pages, bool[] visited)
            : base("Trainer", "", DialogResult.Yes, DialogResult.No)
        {
            string missing = "";
            for (int i = 0; i < pages.Count; i++)
                if (!visited[i])
                    missing += (missing.Length > 0 ? ", " : "") + pages[i].Text;
            message.Text = "These pages have not been visited yet: " + missing + ".\nClose the trainer?";
        }
    }

    public class Form3Dx5a : TrainerDialog
    {
        public Form3Dx5a() : base("Trainer", "You can start the trainer again at any time.\nClose it now?", DialogResult.Yes, DialogResult.No) { }
    }

    public class Form3Dx6 : TrainerDialog
    {
        public Form3Dx6() : base("Trainer", "Congratulations: you have completed every lesson.\nClose the trainer?", DialogResult.Yes, DialogResult.No) { }
    }

    public class PanUDDetailsForm : TrainerDialog { public PanUDDetailsForm() : base("Up and down", "") { } }

    public class PanLRDetailsForm : TrainerDialog { public PanLRDetailsForm() : base("Left and right", "") { } }

    public class ZoomDetailsForm : TrainerDialog { public ZoomDetailsForm() : base("Zoom", "") { } }

    public class RotYDetailsForm : TrainerDialog { public RotYDetailsForm() : base("Spin", "") { } }

    public class RotXDetailsForm : TrainerDialog { public RotXDetailsForm() : base("Tilt", "") { } }

    public class RotZDetailsForm : TrainerDialog { public RotZDetailsForm() : base("Roll", "") { } }

    public class AllDetailsForm : TrainerDialog { public AllDetailsForm() : base("All axes", "") { } }

    public class FinishDetailsForm : TrainerDialog { public FinishDetailsForm() : base("Finish", "") { } }

    public class SpeedControlForm : TrainerDialog { public SpeedControlForm() : base("Speed control", "") { } }

    public class GameStartForm : TrainerDialog
    {
        public GameStartForm() : base("Game", "Move the model onto its grey ghost, as fast as you can.") { }
    }

    public class gameStageDoneForm : TrainerDialog
    {
        public gameStageDoneForm() : base("Game", "") { }

        public void SetGameState(int stage, TimeSpan total)
        {
            message.Text = string.Format("Stage {0} done. Time so far: {1:0.0} s.", stage + 1, total.TotalSeconds);
        }
    }

    public class gameOverForm : TrainerDialog
    {
        public gameOverForm() : base("Game over", "") { }

        public void SetGameState(TimeSpan total, ref AxWMPLib.AxWindowsMediaPlayer player)
        {
            message.Text = string.Format("All stages done in {0:0.0} s.", total.TotalSeconds);
            player.URL = "MediaFiles/Xylophone.wav";
        }
    }
}
