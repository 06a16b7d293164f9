/*
 * Abstract base for the borderless panel windows, which fade in and out instead of appearing at
 * once. The first Show before load does a real window show, and the Loaded handler then makes the
 * window non-activating, hides it, restores the saved position, enables the profile subscription
 * and subscribes to LcdCfg changes. Later Show calls place the window and run a 0.25 second
 * opacity storyboard. The real show happens when the fade-in clock becomes active, and the real
 * hide happens when the fade-out completes, but only if Hiding is still set. Dragging moves the
 * window and records its position in the settings, which are saved on closing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Svg;
using System.Windows.Interop;
using briteza;

namespace BriteZa.VirtualLCD
{
    public abstract class HeadUpDisplay : ProfileClient
    {
        private bool hiding;
        /// <summary>
        /// Setting either flag to true clears the other, so Showing and Hiding are never both true.
        /// Both start out false.
        /// </summary>
        public bool Showing
        {
            get { return showing; }
            private set { showing = value; if (value) hiding = false; }
        }
        private bool showing;
        public bool Hiding
        {
            get { return hiding; }
            private set { hiding = value; if (value) showing = false; }
        }

        /// <summary>
        /// Called on the window's thread, through InvokeIfRequired, whenever the LcdCfg observer
        /// raises its change event.
        /// </summary>
        protected abstract void OnLcdCfgChanged(LcdCfgChangedEventArgs e);

        private Storyboard fadeIn = null;
        private Storyboard fadeOut = null;

        public HeadUpDisplay()
        {
            RenderOptions.SetClearTypeHint(this, ClearTypeHint.Enabled);
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.ClearType);

            // Maps the current size through the layout transform matrix, so the window size
            // matches the transformed content.
            Point p = new Point(this.Width, this.Height);
            p = this.LayoutTransform.Value.Transform(p);
            this.Width = p.X;
            this.Height = p.Y;

            // Passing true means the handler still runs if the Loaded event has already been
            // marked handled.
            this.AddHandler(Window.LoadedEvent, new RoutedEventHandler(HeadUpDisplay_Loaded), true);
            this.MouseLeftButtonDown += HeadUpDisplay_MouseLeftButtonDown;
            this.MouseMove += HeadUpDisplay_MouseMove;
            this.MouseLeftButtonUp += HeadUpDisplay_MouseLeftButtonUp;
            this.MouseRightButtonUp += HeadUpDisplay_MouseRightButtonUp;
            this.Closing += HeadUpDisplay_Closing;
        }

        /// <summary>
        /// Only this constructor builds the fade storyboards. The parameterless one leaves them
        /// null.
        /// </summary>
        protected HeadUpDisplay(int pid)
            : this()
        {
            this.Pid = pid;

            // For pid 50739 this gives "xc633_" followed by 8 random characters. The leading
            // letter keeps the name valid even when the hex form starts with a digit.
            string name = "x" + Pid.ToString("x") + "_" + General.RandomString(8);
            // The window gets its own name scope and registers itself in it, so the storyboards
            // can find their target by name.
            NameScope.SetNameScope(this, new NameScope());
            this.Name = name;
            this.RegisterName(this.Name, this);

            var fadeInAnim = new DoubleAnimation(0.0d, 1.0d, new Duration(TimeSpan.FromSeconds(0.25)));
            Storyboard.SetTargetName(fadeInAnim, name);
            Storyboard.SetTargetProperty(fadeInAnim, new PropertyPath(UIElement.OpacityProperty));
            fadeIn = new Storyboard();
            fadeIn.Children.Add(fadeInAnim);
            fadeIn.Completed += FadeIn_Completed;
            // The clock's state change is used to do the real Show once the fade-in becomes
            // active.
            fadeIn.CurrentStateInvalidated += FadeIn_Started;

            var fadeOutAnim = new DoubleAnimation(1.0d, 0.0d, new Duration(TimeSpan.FromSeconds(0.25)));
            Storyboard.SetTargetName(fadeOutAnim, name);
            Storyboard.SetTargetProperty(fadeOutAnim, new PropertyPath(UIElement.OpacityProperty));
            fadeOut = new Storyboard();
            fadeOut.Children.Add(fadeOutAnim);
            fadeOut.Completed += FadeOut_Completed;
        }

        public void Show()
        {
            // Before load, the window is shown for real so that Loaded fires, and the Loaded
            // handler hides it again at once.
            if (!this.IsLoaded)
            {
                base.Show();
                return;
            }

            SetInitialPosition();
            FadeIn_Begin();
        }

        public void Hide()
        {
            FadeOut_Begin();
        }

        protected void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            FadeOut_Begin();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                // The window stays hidden from the moment its handle exists until a fade-in makes
                // it visible.
                this.Visibility = Visibility.Hidden;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Turning Enable off releases and disposes the profile subscription. The observer
            // handler removed here was added in the Loaded handler.
            this.Enable = false;
            App.LcdcfgObserver.LcdCfgChanged -= LcdcfgObserver_LcdCfgChanged;
            fadeIn = null;
            fadeOut = null;
            base.OnClosed(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        private void HeadUpDisplay_Loaded(object sender, RoutedEventArgs e)
        {
            var helper = new WindowInteropHelper(this);
            var extstyle = (NativeMethods.WindowExStyles)NativeMethods.GetWindowLong(helper.Handle, NativeMethods.GWL_EXSTYLE);
            // WS_EX_NOACTIVATE stops a click on the panel from taking activation away from the
            // foreground window.
            NativeMethods.SetWindowLong(helper.Handle, NativeMethods.GWL_EXSTYLE, (int)(extstyle | NativeMethods.WindowExStyles.WS_EX_NOACTIVATE));

            base.Hide();

            // The saved position is truncated to whole units by the integer point.
            var p = new System.Drawing.Point((int)Properties.Settings.Default.Position.X, (int)Properties.Settings.Default.Position.Y);
            this.Left = p.X;
            this.Top = p.Y;

            // Enabling creates the profile from Pid, so Pid must already be set at this point.
            this.Enable = true;

            App.LcdcfgObserver.LcdCfgChanged += LcdcfgObserver_LcdCfgChanged;
        }

        private void FadeIn_Begin()
        {
            Showing = true;
            // Any exception from GetCurrentState is swallowed, and Begin runs in the finally block
            // regardless. Compose lets this storyboard combine with one already running on the
            // window instead of replacing it.
            try { fadeIn?.GetCurrentState(this); }
            catch { }
            finally { fadeIn.Begin(this, HandoffBehavior.Compose); }
        }

        private void FadeOut_Begin()
        {
            Hiding = true;
            try { fadeOut?.GetCurrentState(this); }
            catch { }
            finally { fadeOut.Begin(this, HandoffBehavior.Compose); }
        }

        private void FadeIn_Started(object sender, EventArgs e)
        {
            Clock clock = (Clock)sender;
            if (clock != null)
            {
                // The window is shown only when the clock goes active, not when it stops or fills.
                if (clock.CurrentState == ClockState.Active)
                    base.Show();
            }
        }

        private void FadeIn_Completed(object sender, EventArgs e)
        {
            var p = new NativeMethods.POINT();
            NativeMethods.GetCursorPos(out p);
            // Moves the cursor one pixel down and to the right and straight back, which produces
            // mouse movement without leaving the cursor displaced.
            NativeMethods.SetCursorPos(p.x + 1, p.y + 1);
            NativeMethods.SetCursorPos(p.x, p.y);
        }

        private void FadeOut_Completed(object sender, EventArgs e)
        {
            // If Show was called during the fade-out, it set Showing, which cleared Hiding, so the
            // window is not hidden.
            if (this.Hiding)
                base.Hide();
        }

        private void SetInitialPosition()
        {
            // A top-left of (0,0) counts as having no position, so the window is centred on the
            // cursor. The cursor's device pixels are converted to device-independent units. For
            // example, at 150% scaling a cursor at (300,150) becomes (200,100), and a window 200
            // wide gets Left 100.
            if (this.Left == 0 && this.Top == 0)
            {
                var p = new NativeMethods.POINT();
                NativeMethods.GetCursorPos(out p);
                using (var source = new HwndSource(new HwndSourceParameters()))
                {
                    Matrix m = source.CompositionTarget.TransformFromDevice;
                    Point target = m.Transform(new Point(p.x, p.y));
                    this.Left = target.X - this.Width / 2;
                    this.Top = target.Y - this.Height / 2;
                }
            }

            // The window origin is taken in screen pixels. If the screen holding it reports an
            // empty work area, the primary screen is used instead.
            var position = new Point(this.Left, this.Top);
            var origin = this.PointToScreen(new Point(0, 0));
            var point = new System.Drawing.Point((int)origin.X, (int)origin.Y);
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(point);
            var area = screen.WorkingArea;
            if (area.IsEmpty)
            {
                screen = System.Windows.Forms.Screen.PrimaryScreen;
                area = screen.WorkingArea;
            }

            // An out-of-area origin is wrapped by whole work-area sizes. For example, with Left 0
            // and Width 1920, an X of -100 becomes 1820.
            if (!area.Contains(point))
            {
                while (area.Left > point.X) point.X += area.Width;
                while (area.Right < point.X) point.X -= area.Width;
                while (area.Top > point.Y) point.Y += area.Height;
                while (area.Bottom < point.Y) point.Y -= area.Height;
            }
            origin.X = point.X;
            origin.Y = point.Y;
            // PointFromScreen of the wrapped origin is its offset from the window's current
            // top-left, so adding it moves the window there.
            position += (Vector)this.PointFromScreen(origin);
            this.Left = position.X;
            this.Top = position.Y;

            var r = screen.Bounds;
            // In window coordinates this corner is the room left before the screen's right and
            // bottom edges. If the window is 300 wide and only 250 remain, it moves 50 to the
            // left.
            var bottomRight = this.PointFromScreen(new Point(r.Right, r.Bottom));
            if (this.ActualWidth > bottomRight.X)
                position.X -= (this.ActualWidth - bottomRight.X);
            if (this.ActualHeight > bottomRight.Y)
                position.Y -= (this.ActualHeight - bottomRight.Y);

            this.Left = position.X;
            this.Top = position.Y;
        }

        private void LcdcfgObserver_LcdCfgChanged(object sender, LcdCfgChangedEventArgs e)
        {
            // Only exceptions raised while the call is made here are logged. An action that is
            // queued fails later, on the window's thread.
            try { this.InvokeIfRequired((w) => w.OnLcdCfgChanged(e)); }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("Failed to notify LcdCfg change event - {0}\n Object Type : {1}\n Method : {2}", ex.Message, this.GetType().ToString(), new System.Diagnostics.StackFrame().GetMethod().Name), "ER:");
            }
        }

        private void HeadUpDisplay_Closing(object sender, CancelEventArgs e)
        {
            // This save persists the Position recorded by the last drag.
            Properties.Settings.Default.Save();
        }

        private void HeadUpDisplay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.OnMouseLeftButtonDown(e);
            // The window counts as dragging only if capture succeeds. Capture keeps move events
            // coming even when the cursor leaves the window.
            isDragging = this.CaptureMouse();
            mousePosition = e.GetPosition(this);
        }

        private void HeadUpDisplay_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging && e.LeftButton == MouseButtonState.Pressed)
            {
                var pos = e.GetPosition(this);
                // The window moves with the cursor, so the grab point stays under it. A grab at
                // (10,10) followed by a move to (15,12) shifts the window by (5,2).
                var dist = pos - mousePosition;
                this.Left += dist.X;
                this.Top += dist.Y;
            }
        }

        private void HeadUpDisplay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                this.ReleaseMouseCapture();
                isDragging = false;
                // The place a panel is dragged to is the one saved on closing.
                Properties.Settings.Default.Position = new System.Windows.Point(this.Left, this.Top);
            }
        }

        private bool isDragging = false;
        private Point mousePosition;

        private void HeadUpDisplay_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A right-click fades the panel out, just as the close button does.
            FadeOut_Begin();
        }
    }
}
