/*
 * Base popup that fades in at a position taken from an owner window or the screen, waits 600 ms,
 * then fades out and closes. Show positions the window and calls FadeIn. FadeInCompleted starts a
 * one-shot timer, and its Elapsed handler calls FadeOut, as a left click also does.
 * FadeOutCompleted closes the window, which ends the dispatcher frame that Controls pushed. The
 * timer fires on a thread-pool thread, so FadeOut is marshalled to the window's dispatcher when
 * needed.
 */
using System.Timers;
using _eldaLin;

namespace briteza
{
    internal class MessageBoxBase : FadingWindow, System.IDisposable
    {
        private bool disposedValue = false;
        /// <summary>
        /// The interval is in milliseconds, and AutoReset set to false makes the timer fire once
        /// per Start.
        /// </summary>
        private Timer m_timer = new Timer(600);

        internal MessageBoxBase()
        {
            m_timer.AutoReset = false;
            m_timer.Elapsed += timer_Elapsed;
            // Click to dismiss. The handler's name hides the event's, so the event is reached through base.
            base.MouseLeftButtonUp += MouseLeftButtonUp;
        }

        private void SetInitialPosition(System.IntPtr hwnd)
        {
            var screenPos = new System.Windows.Point(0, 0);

            if (hwnd != System.IntPtr.Zero)
            {
                NativeMethods.RECT r;
                if (!NativeMethods.GetClientRect(hwnd, out r))
                {
                    // When GetClientRect fails, clearing hwnd sends placement to the screen-based
                    // branch below.
                    hwnd = System.IntPtr.Zero;
                }
                else
                {
                    // The client rectangle starts at 0,0, so the anchor is centred horizontally
                    // and sits 200 pixels below the top. For example, a client area 800 wide gives
                    // (400, 200) before conversion to screen coordinates.
                    var anchor = new NativeMethods.POINT((r.right - r.left) / 2, r.top + 200);
                    NativeMethods.ClientToScreen(hwnd, ref anchor);
                    var target = new System.Windows.Point(anchor.x - Width / 2, anchor.y);
                    // PointFromScreen returns the target relative to the window's current
                    // position, which is why Left and Top are incremented rather than assigned.
                    screenPos = PointFromScreen(target);
                }
            }

            if (hwnd == System.IntPtr.Zero)
            {
                var origin = PointToScreen(new System.Windows.Point(0, 0));
                var originOnScreen = new System.Drawing.Point((int)origin.X, (int)origin.Y);
                // The working area excludes the taskbar, and the screen chosen is the one
                // containing the window's current top-left corner.
                var workingArea = System.Windows.Forms.Screen.FromPoint(originOnScreen).WorkingArea;
                if (workingArea.IsEmpty)
                {
                    workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                }
                // Working area 1920x1080 at (0, 0) with a 400x100 window gives x = (1920-400)/2 =
                // 760 and y = (540-100)/2 = 220; a working area elsewhere adds its left and top.
                var screenCenterAboveMid = new System.Windows.Point(workingArea.Left + (workingArea.Width - Width)/2,
                                                                   workingArea.Top + (workingArea.Height/2 - Height)/2);
                screenPos = PointFromScreen(screenCenterAboveMid);
            }

            Left += screenPos.X;
            Top += screenPos.Y;
        }

        public new void Show()
        {
            Show(System.IntPtr.Zero);
        }

        public void Show(System.IntPtr hwnd)
        {
            // PointToScreen and PointFromScreen need a shown window, so Show must run before
            // positioning. An already loaded window is only repositioned and faded in again.
            if (!this.IsLoaded)
            {
                base.Show();
            }

            SetInitialPosition(hwnd);

            FadeIn();
        }

        protected override void FadeInCompleted(System.EventArgs e)
        {
            m_timer.Start();
        }

        protected override void FadeOutCompleted(System.EventArgs e)
        {
            Close();
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // When the timer fires on a pool thread, CheckAccess is false, and BeginInvoke queues
            // FadeOut on the window's thread without blocking.
            if (CheckAccess())
            {
                FadeOut();
            }
            else
            {
                System.Action a = FadeOut;
                Dispatcher.BeginInvoke(a);
            }
        }

        void MouseLeftButtonUp(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (CheckAccess())
            {
                FadeOut();
            }
            else
            {
                System.Action a = FadeOut;
                Dispatcher.BeginInvoke(a);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated calls do nothing, and the timer is disposed only when
            // disposing is true.
            if (!disposedValue)
            {
                if (disposing)
                {
                    m_timer.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            m_timer.Dispose();
        }
    }
}
