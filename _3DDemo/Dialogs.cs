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

    public class PanUDDetailsForm : TrainerDialog
    {
        public PanUDDetailsForm()
            : base("Up and down", "On this page the model moves only up and down. Pull the cap up to lift the model and push it down to lower it; the model stops when you let go of the cap.") { }
    }

    public class PanLRDetailsForm : TrainerDialog
    {
        public PanLRDetailsForm()
            : base("Left and right", "On this page the model moves only left and right. Push the cap to the left or to the right and the model slides the same way; it stops when you let go.") { }
    }

    public class ZoomDetailsForm : TrainerDialog
    {
        public ZoomDetailsForm()
            : base("Zoom", "On this page the model comes nearer or goes further away. Push the cap forward or pull it back towards you to zoom in and out; the model stops when you let go.") { }
    }

    public class RotYDetailsForm : TrainerDialog
    {
        public RotYDetailsForm()
            : base("Spin", "On this page the model spins about its upright axis. Twist the cap clockwise or anticlockwise, as you would turn a knob, and the model spins the same way.") { }
    }

    public class RotXDetailsForm : TrainerDialog
    {
        public RotXDetailsForm()
            : base("Tilt", "On this page the model tilts forward and back. Tilt the cap forward or back and the model tilts the same way; it stops when you let go.") { }
    }

    public class RotZDetailsForm : TrainerDialog
    {
        public RotZDetailsForm()
            : base("Roll", "On this page the model rolls to the left and right. Roll the cap to the left or right and the model rolls the same way; it stops when you let go.") { }
    }

    public class AllDetailsForm : TrainerDialog
    {
        public AllDetailsForm()
            : base("All axes", "On this page every movement works at once: move, zoom, spin, tilt and roll the model with one movement of the cap. Click Play for the game: bring the model to each target to reach the next stage.") { }
    }

    public class FinishDetailsForm : TrainerDialog
    {
        public FinishDetailsForm()
            : base("Finish", "You have learned the six movements of the device: up and down, left and right, zoom, spin, tilt and roll. Use them together to move the models in your applications; any page can be visited again.") { }
    }

    public class SpeedControlForm : TrainerDialog
    {
        public SpeedControlForm()
            : base("Speed control", "The model's speed follows the device: the further you push, pull, twist or tilt the cap, the faster the model moves. A light touch moves it slowly, and letting go of the cap stops it.") { }
    }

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
