/*
 * Shows the on-screen panel for product id 0xC629. Each profile change copies the info line and
 * ten key texts, v3dk_1 to v3dk_10, into their TextBlocks; unlike SP3OSD, no images are set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace BriteZa.VirtualLCD
{
    /// <summary>
    /// Interaction logic for SPProOSD.xaml
    /// </summary>
    public partial class SPProOSD : HeadUpDisplay
    {

        /// <summary>
        /// 0xC629 is 50729, a product id of its own (SP3OSD has 0xC633).
        /// </summary>
        public SPProOSD() : base(0xC629)
        {
            InitializeComponent();

       

        }




        /// <summary>
        /// A null Data leaves the previous texts in place. Keys are written one by one, so a key
        /// added to the layout needs its own line here.
        /// </summary>
        protected override void OnProfileChanged(ProfileChangedEventArgs e)
        {
            if (e.Data != null)
            {
                text_infoline.Text = e.Data.Infoline;
                text_v3dk_1.Text = e.Data.Text("v3dk_1");
                text_v3dk_2.Text = e.Data.Text("v3dk_2");
                text_v3dk_3.Text = e.Data.Text("v3dk_3");
                text_v3dk_4.Text = e.Data.Text("v3dk_4");
                text_v3dk_5.Text = e.Data.Text("v3dk_5");
                text_v3dk_6.Text = e.Data.Text("v3dk_6");
                text_v3dk_7.Text = e.Data.Text("v3dk_7");
                text_v3dk_8.Text = e.Data.Text("v3dk_8");
                text_v3dk_9.Text = e.Data.Text("v3dk_9");
                text_v3dk_10.Text = e.Data.Text("v3dk_10");
            }
        }
        /// <summary>
        /// Device configuration changes do not affect this panel.
        /// </summary>
        protected override void OnLcdCfgChanged(briteza.LcdCfgChangedEventArgs e)
        {
        }
    }
};
