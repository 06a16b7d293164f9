/*
 * Shows a four-key on-screen panel whose product id is given by the caller. Profile changes fill
 * the info line and texts v3dk_1 to v3dk_4. Configuration changes swap the window background to
 * show which key is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace BriteZa.VirtualLCD
{
    /// <summary>
    /// Interaction logic for VikingOSD.xaml
    /// </summary>
    public partial class VikingOSD : HeadUpDisplay
    {

        public VikingOSD(int pid)
            : base(pid)
        {
            InitializeComponent();

        }

        protected override void OnProfileChanged(ProfileChangedEventArgs e)
        {
            if (e.Data != null)
            {
                text_infoline.Text = e.Data.Infoline;
                text_v3dk_1.Text = e.Data.Text("v3dk_1");
                text_v3dk_2.Text = e.Data.Text("v3dk_2");
                text_v3dk_3.Text = e.Data.Text("v3dk_3");
                text_v3dk_4.Text = e.Data.Text("v3dk_4");
            }
        }

        /// <summary>
        /// Looks up this panel's device by Pid in the new configuration; if no device matches, the
        /// background stays as it was.
        /// </summary>
        protected override void OnLcdCfgChanged(briteza.LcdCfgChangedEventArgs e)
        {
            briteza.LcdCfg.DeviceData device = e.LcdCfg.Device(Pid);

            if (device != null)
            {
                // Only the first pressed key in the order 1 to 4 picks the background.
                if (device.IsKeyPress("v3dk_1")) { this.Background = (ImageBrush)TryFindResource("WindowBackground_p1_active"); }
                else if (device.IsKeyPress("v3dk_2")) { this.Background = (ImageBrush)TryFindResource("WindowBackground_p2_active"); }
                else if (device.IsKeyPress("v3dk_3")) { this.Background = (ImageBrush)TryFindResource("WindowBackground_p3_active"); }
                else if (device.IsKeyPress("v3dk_4")) { this.Background = (ImageBrush)TryFindResource("WindowBackground_p4_active"); }
                else
                {
                    // With no key pressed, the plain background is restored. TryFindResource
                    // returns null when the key is missing, which leaves the window without a
                    // background brush.
                    this.Background = (ImageBrush)TryFindResource("WindowBackground");
                }
            }
        }
  

       
    }
};
