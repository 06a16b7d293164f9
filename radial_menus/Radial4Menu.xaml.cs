/*
 * Lays out a four-slice radial menu whose North, East, South and West buttons each carry a text
 * block and an image, plus a middle area. The constructor pairs the named elements of each slice
 * into a control record and clears them. SetControlContent later fills every record from menu data
 * keyed by the virtual button attached to its button. GetSlice maps a pointer position to one of
 * those virtual buttons or to the middle, using the centre radius passed to the base constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TextBlockExtensions;

namespace radial_menus
{
    /// <summary>
    /// Groups the three elements of one slice so they can be filled together.
    /// </summary>
    struct control
    {
        public Button button;
        public TextBlock text;
        public Image image;
    };

    public partial class Radial4Menu : RadialMenuBase
    {
        private control[] m_controls;

        public Radial4Menu()
            : base(new MenuDimensions { centerRadius = 21, innerRadius = 22, outerRadius = 90, clickRadius = 105 })
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the named elements referenced here;
            // the order North, East, South, West is the order SetControlContent fills them.
            m_controls = new control[] 
            {
                new control() {button = this.North, text = this.textblock_North, image = this.image_North},
                new control() {button = this.East, text = this.textblock_East, image = this.image_East},
                new control() {button = this.South, text = this.textblock_South, image = this.image_South},
                new control() {button = this.West, text = this.textblock_West, image = this.image_West}
            };

            // initialize the controls
            foreach (control c in m_controls)
            {
                c.text.Text = "";
                c.image.Source = null;
            }
        }

        protected override void SetControlContent(MenuCfg.MenuData rmdata)
        {
            foreach (control c in m_controls)
            {
                // Menu data is looked up by the virtual button attached to the XAML button, not by
                // its position in m_controls.
                VBUTTON vbutton = Slice.GetVirtualButton(c.button);

                // The scaled bitmap is disposed once converted; a null image from rmdata gives a
                // null Source, which collapses the image element below.
                using (var source = rmdata.Image(vbutton).ScaleImage(c.image.Width, c.image.Height))
                {
                    c.image.Source = source.ToBitmapSource();
                }
                if (c.image.Source == null)
                {
                    c.image.Visibility = Visibility.Collapsed;
                }
                else
                {
                    c.image.Visibility = Visibility.Visible;
                }
                // Text is set before the trim check that follows, since IsTextTrimmed measures the
                // current Text.
                c.text.Text = rmdata.Text(vbutton);

                // show the tooltip if the text of the button is hidden but not empty, or the text is clipped
                bool tooltip_visibility = (c.text.Visibility != Visibility.Visible && c.text.Text.Length > 0) || c.text.IsTextTrimmed();
                (c.button.ToolTip as ToolTip).Visibility = tooltip_visibility ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        protected override VBUTTON GetSlice(Point pt)
        {
            // Points within this distance of either diagonal fall in no slice, and the method
            // returns INVALID for them.
            const double fuzz = 2.0;
            Point center = new Point(Width / 2, Height / 2);
            Vector v = pt - center;
            Vector vCenterRadius = new Vector(m_dimensions.centerRadius, 0);
            // Scaling the radius by the layout transform keeps the middle hit area matched to the
            // rendered size; with a uniform scale of 1.5, a centre radius of 21 becomes 31.5.
            vCenterRadius = this.LayoutTransform.Value.Transform(vCenterRadius);
            VBUTTON vbutton = VBUTTON.INVALID;
            // Screen Y grows downward, so -v.Y is the height above the centre. A point 50 above
            // gives v = (0, -50); since 50 exceeds both 0 + 2 and 0 + 2, North is chosen. At v =
            // (30, -31) the point lies within fuzz of the diagonal, no branch matches, and INVALID
            // is returned.
            if (v.Length < vCenterRadius.Length)
                vbutton = VBUTTON.RMB_MIDDLE;
            else if ((-v.Y > -v.X + fuzz) && (-v.Y > v.X + fuzz))
                vbutton = Slice.GetVirtualButton(North);
            else if ((-v.Y > -v.X + fuzz) && (-v.Y < v.X - fuzz))
                vbutton = Slice.GetVirtualButton(East);
            else if ((-v.Y < -v.X - fuzz) && (-v.Y < v.X - fuzz))
                vbutton = Slice.GetVirtualButton(South);
            else if ((-v.Y < -v.X - fuzz) && (-v.Y > v.X + fuzz))
                vbutton = Slice.GetVirtualButton(West);

            return vbutton;
        }

        protected override void RMB_Click(object sender, RoutedEventArgs e)
        {
            base.RMB_Click(sender, e);
        }
    }
}
