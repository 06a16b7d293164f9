/*
 * Turns a borderless window into an on-screen numeric keypad whose buttons send synthetic
 * keystrokes to whichever window has keyboard focus. A global low-level mouse hook and a
 * window-message hook drive when the keypad appears and disappears. App messages make it appear:
 * SetInitialPosition places it, then it fades in. A left-button release anywhere outside it fades
 * it out when auto-hide is on. Its position and size live in Properties.Settings and are written
 * back as it is dragged, resized or closed. A display-settings change closes the window, which
 * leads through OnClosed to Dispose, which removes the hook and the event subscription.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace _eldaLin
{
    public partial class Numpad : FadingWindow, IDisposable
    {
        /// <summary>
        /// Mirrors Preferences.AutoHide and is read on each outside click and each Enter press, so
        /// a change made in the options panel takes effect at once.
        /// </summary>
        public bool IsAutoHide
        {
            get
            {
                if (!Preferences.AutoHide)
                    return false;

                return true;
            }
        }

        //--------------------------------------------------------------
        #region WindowsHook

        private NativeMethods.HookProc m_mouseProc;

        #region Methods

        /// <summary>
        /// Called by Windows for every mouse event in the session while the hook is installed. It
        /// only watches for a button release and always passes the event on, so other hooks and
        /// applications still see it.
        /// </summary>
        private IntPtr MouseLLHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative code means the hook must not process the event and has to hand it
            // straight to the next hook.
            if (nCode < 0)
            {
                return NativeMethods.CallNextHookEx(m_hHook, nCode, wParam, lParam);
            }

            // Reads the handle once so the same value is passed on below, even though Dispose can
            // swap the field to zero with Interlocked.Exchange.
            IntPtr hHook = m_hHook;

            // WM_LBUTTONUP
            if (wParam.ToInt32() == 0x0202)
            {
                // IsMouseOver is the WPF view of the pointer, so a release inside the keypad, such
                // as after a button press, keeps it visible.
                if (!this.IsMouseOver)
                {
                    // The left mouse button was released outside the window
                    if (this.Opacity > 0.0 && IsAutoHide)
                        FadeOut();
                }
            }

            return NativeMethods.CallNextHookEx(hHook, nCode, wParam, lParam);
        }

        #endregion

        #region Member Vars
        /// <summary>
        /// Nonzero only between a successful SetWindowsHookEx in the constructor and Dispose.
        /// Dispose reads and clears it atomically, so UnhookWindowsHookEx runs at most once.
        /// </summary>
        private IntPtr m_hHook = IntPtr.Zero;
        #endregion // Member Vars
        #endregion // WindowsHook
        //--------------------------------------------------------------

        private Point m_originalSize;
        /// <summary>
        /// Unit vector along the design-time diagonal. Resizing with the grip projects mouse
        /// movement onto it, so the keypad keeps its design proportions.
        /// </summary>
        private Vector m_windowDiagonal;

        /// <summary>
        /// A boxed bool rather than a bool so Interlocked.Exchange(ref object, object) can test and
        /// set it in one step.
        /// </summary>
        private object m_disposed = false;

        /// <summary>
        /// Records the design size before the saved size overwrites Width and Height. Both the
        /// scaling in SizeChanged and the grip resize divide by that recorded size.
        /// </summary>
        public Numpad()
        {
            InitializeComponent();
            Point OriginalSize = new Point(Width, Height);
            // The design size is passed through the window's layout transform, so scale factors
            // are taken relative to the size as laid out.
            m_originalSize = LayoutTransform.Value.Transform(OriginalSize);
            m_windowDiagonal = (Vector)m_originalSize;
            // For example, a 300 by 400 design gives the diagonal (0.6, 0.8).
            m_windowDiagonal.Normalize();

            Width = Preferences.Size.X;
            Height = Preferences.Size.Y;

            // Always true for a new instance, so the hook is installed once per window.
            if (m_hHook == IntPtr.Zero)
            {
                IntPtr hInstance = NativeMethods.LoadLibrary("user32.dll");

                // The delegate is kept in a field because native code holds only a function
                // pointer to it. Without the field, the garbage collector could reclaim it while
                // the hook is still active.
                m_mouseProc = new NativeMethods.HookProc(this.MouseLLHookProc);
                m_hHook = NativeMethods.SetWindowsHookEx(NativeMethods.WindowsHooks.WH_MOUSE_LL, m_mouseProc, hInstance, 0);
                if (m_hHook == IntPtr.Zero)
                {
                    // A failed hook makes construction fail with the Win32 error code, so a keypad
                    // without outside-click detection is never created.
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }

            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            // handledEventsToo is true, so Numpad_Loaded runs even if another handler marks Loaded
            // as handled.
            AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(Numpad_Loaded), true);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs both from Dispose and from the finalizer, and the exchange lets only the first call
        /// do any work.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Make sure Dispose does nothing if already run.
            if ((bool)Interlocked.Exchange(ref m_disposed, true) == false)
            {
                SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;

                IntPtr hHook = Interlocked.Exchange(ref m_hHook, IntPtr.Zero);
                // Get rid of unmanaged resources.
                if (hHook != IntPtr.Zero)
                {
                    NativeMethods.UnhookWindowsHookEx(hHook);
                }

                // Cleared only after the hook is removed, so Windows never calls a delegate that
                // is no longer held.
                m_mouseProc = null;
            }
        }

        ~Numpad()
        {
            Dispose(false);
        }

        #region Window Events

        /// <summary>
        /// The first Show makes the window load. The keypad then fades out at once and waits for
        /// App.wm_ShowWindow, which reaches WndProc through the hook added here.
        /// </summary>
        private void Numpad_Loaded(object sender, RoutedEventArgs e)
        {
            Hide();

            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WndProc);
        }

        #region Window Events protected

        /// <summary>
        /// Removes the message hook only when no handler cancelled the close, since a cancelled
        /// close keeps the window alive.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (!e.Cancel)
            {
                WindowInteropHelper helper = new WindowInteropHelper(this);
                if (helper.Handle != IntPtr.Zero)
                {
                    HwndSource.FromHwnd(helper.Handle).RemoveHook(WndProc);
                }
            }
        }

        /// <summary>
        /// Closing always releases the mouse hook, including closes caused by display setting
        /// changes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Dispose();
        }

        #endregion // Window Events protected
        #endregion // Window Events

        #region Show Hide NumPad

        /// <summary>
        /// Hides Window.Show only for calls made through a Numpad reference. Before loading, it
        /// only loads the window, and Numpad_Loaded then fades it out again. Afterwards it
        /// positions the keypad and fades it in.
        /// </summary>
        new public void Show()
        {
            if (!IsLoaded)
            {
                base.Show();
            }
            else
            {
                SetInitialPosition();

                FadeIn();
            }
        }

        /// <summary>
        /// Fades out instead of hiding, so the window stays loaded and its message hook keeps
        /// receiving the app's show and hide messages.
        /// </summary>
        new public void Hide()
        {
            FadeOut();
        }

        #endregion // Show Hide NumPad

        #region WndProc

        /// <summary>
        /// Returns zero without setting handled, so every message, including the two app messages,
        /// still reaches default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == (int)App.wm_ShowWindow)
            {
                SetInitialPosition();

                // Showing always returns from the options panel to the keypad buttons.
                gridOptions.Visibility = Visibility.Collapsed;
                gridNumpad.Visibility = Visibility.Visible;

                FadeIn();
            }
            else if (msg == (int)App.wm_HideWindow)
            {
                FadeOut();
            }
            return IntPtr.Zero;
        }

        #endregion // WndProc

        /// <summary>
        /// Works out where the keypad appears, then pulls it back onto the screen it lands on and
        /// saves the result as the new Preferences.Position. Without MoveMouseOntoWindow,
        /// NearToMouseCursor keeps the saved position, because only the caret lookup or the
        /// grab-point offset changes it.
        /// </summary>
        private void SetInitialPosition()
        {
            Point position = new Point(Preferences.Position.X, Preferences.Position.Y);

            if (Preferences.InitialPosition == Preferences.eInitialPosition.NextToInputCursor || Preferences.InitialPosition == Preferences.eInitialPosition.NearToMouseCursor)
            {
                // Set the window at mouse cursor position
                Point pt = new Point();
                NativeMethods.GetCursorPos(out pt);
                // Gives the cursor relative to the window's current top-left, so adding Left and
                // Top turns it back into a window position.
                Point CursorPos = PointFromScreen(pt);

                // Set the position near the mouse cursor
                if (Preferences.MoveMouseOntoWindow)
                {
                    // The grab point lies a third of the way across and two thirds down. For
                    // example, with Left = 100, Width = 90 and the cursor 50 right of the window
                    // origin, X becomes 100 - 30 + 50 = 120, which puts the grab point under the
                    // cursor.
                    Point MouseGrabPos = new Point(Width * 1 / 3, Height * 2 / 3);
                    position.X = Left - MouseGrabPos.X + CursorPos.X;
                    position.Y = Top - MouseGrabPos.Y + CursorPos.Y;
                }

                if (Preferences.InitialPosition == Preferences.eInitialPosition.NextToInputCursor)
                {
                    NativeMethods.GUITHREADINFO guiInfo = new NativeMethods.GUITHREADINFO();
                    guiInfo.cbSize = Marshal.SizeOf(guiInfo);

                    // Thread id 0 asks for the foreground thread, so the caret found belongs to
                    // the application receiving the keystrokes.
                    NativeMethods.GetGUIThreadInfo(0, out guiInfo);

                    // With no caret, the position chosen from the mouse cursor or the saved
                    // position stands.
                    if (guiInfo.hwndCaret != IntPtr.Zero)
                    {
                        // Anchors the keypad at the caret's bottom-left corner, so it opens just
                        // below the text being typed.
                        NativeMethods.POINT point = new NativeMethods.POINT(guiInfo.rcCaret.Left, guiInfo.rcCaret.Bottom);
                        NativeMethods.ClientToScreen(guiInfo.hwndCaret, ref point);
                        Point p = new Point(point.x, point.y);

                        position = PointFromScreen(p);

                        // Take in account the window offset
                        position.X += Left;
                        position.Y += Top;
                    }
                }
            }

            // The window is moved first because the screen checks below convert through
            // PointToScreen and PointFromScreen, and those use its current location.
            Left = position.X;
            Top = position.Y;

            Point ptOrigin = PointToScreen(new Point(0, 0));
            System.Drawing.Point ptOriginScreen = new System.Drawing.Point((int)ptOrigin.X, (int)ptOrigin.Y);
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(ptOriginScreen);
            System.Drawing.Rectangle rcWorkTotal = screen.WorkingArea;
            // An empty working area falls back to the primary screen, so the wrapping below always
            // has a nonzero size to step by.
            if (rcWorkTotal.IsEmpty)
            {
                screen = System.Windows.Forms.Screen.PrimaryScreen;
                rcWorkTotal = screen.WorkingArea;
            }

            // If the top-left corner is outside the working area, bring it in.
            if (!rcWorkTotal.Contains(ptOriginScreen))
            {
                // Shifts by whole working-area widths or heights until the corner is inside. For
                // example, with a working area from 0 to 1920, X = -100 becomes 1820.
                while (rcWorkTotal.Left > ptOriginScreen.X)
                    ptOriginScreen.X += rcWorkTotal.Width;
                while (rcWorkTotal.Right < ptOriginScreen.X)
                    ptOriginScreen.X -= rcWorkTotal.Width;
                while (rcWorkTotal.Top > ptOriginScreen.Y)
                    ptOriginScreen.Y += rcWorkTotal.Height;
                while (rcWorkTotal.Bottom < ptOriginScreen.Y)
                    ptOriginScreen.Y -= rcWorkTotal.Height;
            }

            ptOrigin.X = ptOriginScreen.X;
            ptOrigin.Y = ptOriginScreen.Y;
            // The adjusted corner, taken relative to the window, is zero when nothing moved.
            // Otherwise it is the shift that carries the window onto the screen.
            position += (Vector)PointFromScreen(ptOrigin);

            Left = position.X;
            Top = position.Y;

            // If the right bottom corner of the window is outside the working area, bring it in.
            Point ptMax = PointFromScreen(new Point(screen.WorkingArea.Right, screen.WorkingArea.Bottom));
            // ptMax is the working area's bottom-right corner relative to the window, so any excess is
            // how far the window sticks out. With ptMax.X = 150 and ActualWidth = 200 the window
            // moves 50 left.
            if (ActualWidth > ptMax.X)
            {
                position.X -= (ActualWidth - ptMax.X);
            }
            if (ActualHeight > ptMax.Y)
            {
                position.Y -= (ActualHeight - ptMax.Y);
            }

            Left = position.X;
            Top = position.Y;

            // Save the position...
            Preferences.Position = position;

            // Puts the cursor on the same grab point used for placement, so the keypad opens under
            // the pointer.
            if (Preferences.MoveMouseOntoWindow)
            {
                Point ptDest = new Point(Width * 1 / 3, Height * 2 / 3);
                ptDest = PointToScreen(ptDest);

                NativeMethods.SetCursorPos((int)ptDest.X, (int)ptDest.Y);
            }
        }

        /// <summary>
        /// Any change in monitors or resolution closes the keypad outright, which also saves its
        /// settings and disposes it.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            Close();
        }

        #region Numpad Event Handlers

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            FadeOut();
        }

        #region SendingKeystrokes

        /// <summary>
        /// Sends only a press, by scan code with no virtual key, so the target reads the key as a
        /// physical keystroke. SimulateScanUp must follow, or the key stays held.
        /// </summary>
        private void SimulateScanDown(NativeMethods.ScanCodeShort scan)
        {
            NativeMethods.INPUT[] inputs = new NativeMethods.INPUT[]
            {
                new NativeMethods.INPUT
                {
                    type = NativeMethods.INPUT_TYPE.INPUT_KEYBOARD,
                    U = new NativeMethods.InputUnion
                    {
                        ki = new NativeMethods.KEYBDINPUT
                        {
                            wVk = 0,
                            wScan = scan,
                            dwFlags = NativeMethods.KEYEVENTF.SCANCODE,
                        }
                    }
                }
            };

            NativeMethods.SendInput((uint)inputs.Length, inputs, NativeMethods.INPUT.Size);
        }

        private void SimulateScanUp(NativeMethods.ScanCodeShort scan)
        {
            NativeMethods.INPUT[] inputs = new NativeMethods.INPUT[]
            {
                new NativeMethods.INPUT
                {
                    type = NativeMethods.INPUT_TYPE.INPUT_KEYBOARD,
                    U = new NativeMethods.InputUnion
                    {
                        ki = new NativeMethods.KEYBDINPUT
                        {
                            wVk = 0,
                            wScan = scan,
                            dwFlags = NativeMethods.KEYEVENTF.KEYUP | NativeMethods.KEYEVENTF.SCANCODE,
                        }
                    }
                }
            };

            NativeMethods.SendInput((uint)inputs.Length, inputs, NativeMethods.INPUT.Size);
        }

        /// <summary>
        /// Finds which key types the character on the current layout, and holds Shift when the
        /// layout needs it. For example, a VkKeyScanEx result of 0x0134 gives virtual key 0x34 with
        /// modifier bits 0x01, so Shift wraps the keystroke.
        /// </summary>
        private void SimulateChar(char ch)
        {
            short iKeyScanCode = NativeMethods.VkKeyScanEx(ch, NativeMethods.GetKeyboardLayout(0));
            int iKeyVirtualCode = (iKeyScanCode & 0xFF);
            int iKeyModifiers = (iKeyScanCode & 0xFF00) >> 8;

            NativeMethods.ScanCodeShort Keystroke = (NativeMethods.ScanCodeShort)NativeMethods.MapVirtualKeyEx((uint)iKeyVirtualCode, NativeMethods.MAPVK.VK_TO_VSC_EX, NativeMethods.GetKeyboardLayout(0));

            // Only the Shift bit is tested. Any other modifier bits add no keys.
            if ((iKeyModifiers & 0x01) == 0)
            {
                SimulateScanDown(Keystroke);
                SimulateScanUp(Keystroke);
            }
            else
            {
                NativeMethods.ScanCodeShort ScanKeyShift = (NativeMethods.ScanCodeShort)NativeMethods.MapVirtualKeyEx((uint)System.Windows.Forms.Keys.ShiftKey, NativeMethods.MAPVK.VK_TO_VSC_EX, NativeMethods.GetKeyboardLayout(0));

                // Shift goes down first and comes up last, so the character key is pressed
                // entirely inside it.
                SimulateScanDown(ScanKeyShift);
                SimulateScanDown(Keystroke);
                SimulateScanUp(Keystroke);
                SimulateScanUp(ScanKeyShift);
            }
        }

        /// <summary>
        /// Virtual-key input with no flags is a key press. It is paired with SimulateKeyUp in
        /// SimulateKey, so no key stays down.
        /// </summary>
        private void SimulateKeyDown(System.Windows.Forms.Keys key)
        {
            NativeMethods.INPUT[] inputs = new NativeMethods.INPUT[]
            {
                new NativeMethods.INPUT
                {
                    type = NativeMethods.INPUT_TYPE.INPUT_KEYBOARD,
                    U = new NativeMethods.InputUnion
                    {
                        ki = new NativeMethods.KEYBDINPUT
                        {
                            wVk = (short)key,
                            wScan = NativeMethods.ScanCodeShort.LBUTTON,
                            dwFlags = new NativeMethods.KEYEVENTF(),
                        }
                    }
                }
            };

            NativeMethods.SendInput((uint)inputs.Length, inputs, NativeMethods.INPUT.Size);
        }

        private void SimulateKeyUp(System.Windows.Forms.Keys key)
        {
            NativeMethods.INPUT[] inputs = new NativeMethods.INPUT[]
            {
                new NativeMethods.INPUT
                {
                    type = NativeMethods.INPUT_TYPE.INPUT_KEYBOARD,
                    U = new NativeMethods.InputUnion
                    {
                        ki = new NativeMethods.KEYBDINPUT
                        {
                            wVk = (short)key,
                            wScan = NativeMethods.ScanCodeShort.LBUTTON,
                            dwFlags = NativeMethods.KEYEVENTF.KEYUP,
                        }
                    }
                }
            };

            NativeMethods.SendInput((uint)inputs.Length, inputs, NativeMethods.INPUT.Size);
        }

        private void SimulateKey(System.Windows.Forms.Keys key)
        {
            SimulateKeyDown(key);

            SimulateKeyUp(key);
        }
        #endregion // SendingKeystrokes

        /// <summary>
        /// Digit and operator buttons send dedicated numeric-keypad keys, so the target receives
        /// the same keys a hardware numpad would produce.
        /// </summary>
        private void btnEight_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.NumPad8);
        }

        private void btnNine_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.NumPad9);
        }

        private void btnFour_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.NumPad4);
        }

        private void btnFive_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.NumPad5);
        }

        private void btnSix_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.NumPad6);
        }

        private void btnOne_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.NumPad1);
        }

        private void btnTwo_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.NumPad2);
        }

        private void btnThree_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.NumPad3);
        }

        private void btnSeven_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.NumPad7);
        }

        private void btnSlash_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.Divide);
        }

        private void btnStar_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.Multiply);
        }

        private void btnMinus_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.Subtract);
        }

        private void btnNull_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.NumPad0);
        }

        /// <summary>
        /// Comma and dot go through SimulateChar, because their key position depends on the
        /// keyboard layout.
        /// </summary>
        private void btnComma_Click(object sender, RoutedEventArgs e)
        {
            SimulateChar(',');
        }

        private void btnDot_Click(object sender, RoutedEventArgs e)
        {
            SimulateChar('.');
        }

        private void btnDecimalSeparator_Click(object sender, RoutedEventArgs e)
        {
            // Sends the current culture's decimal separator as text through SendKeys rather than
            // as a fixed key.
            System.Windows.Forms.SendKeys.SendWait(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
        }

        private void btnPlus_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.Add);
        }

        private void btnBackSpace_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.Back);
        }

        private void btnEnter_Click(object sender, RoutedEventArgs e)
        {
            SimulateKey(System.Windows.Forms.Keys.Return);
            // Enter closes the keypad when auto-hide is on, since it usually ends the input.
            if (IsAutoHide)
                FadeOut();
        }

        private void wndNumpad_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Cancels a fade-out in progress when the pointer comes back, so moving back over
                // the keypad keeps it. Any exception from StopFadeOut is discarded.
                StopFadeOut();
            }
            catch { }
        }

        /// <summary>
        /// Stores the final position and size and writes all settings to disk. This is the only
        /// place besides the OK button where the settings are saved.
        /// </summary>
        private void wndNumpad_Closing(object sender, CancelEventArgs e)
        {
            Properties.Settings.Default.Position = new Point(Left, Top);

            Properties.Settings.Default.Size = new Point(Width, Height);

            Properties.Settings.Default.Save();
        }

        #region Dragging window
        private bool m_bIsDragging = false;
        private Point m_mousePosition;
        private void wndNumpad_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Dragging starts only if capture succeeds, and capture keeps move events coming when
            // the pointer leaves the window.
            m_bIsDragging = CaptureMouse();

            m_mousePosition = e.GetPosition(this);
        }

        private void wndNumpad_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bIsDragging == true && e.LeftButton == MouseButtonState.Pressed)
            {
                // The window moves by the same offset, so the pointer returns to the original
                // point relative to the window. That is why m_mousePosition is not updated while
                // dragging.
                Vector diff = e.GetPosition(this) - m_mousePosition;

                // Beware that mouse coordinates may also be relative to grid coordinates if any transform have been applied
                Left += diff.X;
                Top += diff.Y;
            }
        }

        private void wndNumpad_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_bIsDragging == true)
            {
                // Updates the in-memory setting only. It is written to disk when the window closes
                // or OK is pressed.
                Properties.Settings.Default.Position = new Point(Left, Top);
                ReleaseMouseCapture();
                m_bIsDragging = false;
            }
        }
        #endregion // Dragging window

        private void btnOptions_Click(object sender, RoutedEventArgs e)
        {
            gridNumpad.Visibility = Visibility.Collapsed;
            gridOptions.Visibility = Visibility.Visible;
        }

        private void wndNumpad_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scales the content grid so it fills the window at any size, relative to the design
            // size.
            Transform transform = new ScaleTransform(Width / m_originalSize.X, Height / m_originalSize.Y);
            grid.LayoutTransform = transform;
        }

        #region SizeGrip

        private bool m_bIsResizing = false;
        private void grip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_bIsResizing = grip.CaptureMouse();

            m_mousePosition = e.GetPosition(this);

            // Marking the event handled keeps it from bubbling to the window's drag handler, so a
            // grip press resizes rather than moves.
            e.Handled = true;
        }

        private void grip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_bIsResizing == true)
            {
                Properties.Settings.Default.Size = new Point(Width, Height);

                grip.ReleaseMouseCapture();
                m_bIsResizing = false;

                e.Handled = true;
            }
        }

        private void grip_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bIsResizing == true)
            {
                e.Handled = true;

                Vector diff = e.GetPosition(this) - m_mousePosition;
                // Unlike dragging, the window's origin stays put while resizing, so the reference
                // point is moved to the new pointer position after each step.
                m_mousePosition = e.GetPosition(this);

                // Projects the movement onto the design diagonal. For example, with diagonal (0.6,
                // 0.8), a move of (10, 0) gives a weight of 6 and a growth of (3.6, 4.8).
                double Weight = diff * m_windowDiagonal;
                diff = m_windowDiagonal * Weight;

                // These locals shadow the Width and Height properties until they are assigned
                // below.
                double Width = this.Width + diff.X;
                if (Width < MinWidth)
                    Width = MinWidth;

                double Height = this.Height + diff.Y;
                if (Height < MinHeight)
                    Height = MinHeight;

                this.Width = Width;
                this.Height = Height;

                Transform transform = new ScaleTransform(this.Width / m_originalSize.X, this.Height / m_originalSize.Y);
                grid.LayoutTransform = transform;
            }
        }

        #endregion // SizeGrip

        /// <summary>
        /// Writes the options to disk and returns to the keypad buttons.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();

            gridOptions.Visibility = Visibility.Collapsed;
            gridNumpad.Visibility = Visibility.Visible;
        }

        #endregion // Numpad Event Handlers
    }
}
