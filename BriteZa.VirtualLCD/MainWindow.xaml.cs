/*
 * Hidden, non-activating host window that owns every panel. It keeps the panels in two maps keyed
 * by product id: huds holds the on-screen panels, and vlcds holds the extra LCD panel that one id
 * also gets. It creates the panels for the supported ids at load. It then shows, hides or toggles
 * them when the application's window messages arrive, with wParam carrying the id. A display
 * settings change closes and rebuilds the panels, and closing the window closes them and disposes
 * the profile observer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using briteza;
using System.Windows.Interop;
using System.Threading;
using System.ComponentModel;

namespace BriteZa.VirtualLCD
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// CreateVirtualLCD also handles 50729, which is created only when a message asks for it.
        /// </summary>
        internal readonly static int[] SupportedPids = { 50731, 50738, 50737, 50739 };
        /// <summary>
        /// The flag is boxed so that Interlocked.Exchange can flip it atomically. Only the first
        /// caller gets false back.
        /// </summary>
        private object disposed = false;

        private Dictionary<int, HeadUpDisplay> huds = new Dictionary<int, HeadUpDisplay>();
        private Dictionary<int, HeadUpDisplay> vlcds = new Dictionary<int, HeadUpDisplay>();

        public MainWindow()
        {
            InitializeComponent();

            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            this.AddHandler(Window.LoadedEvent, new RoutedEventHandler(Window_Loaded), true);
        }

        ~MainWindow()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The body runs once, whether it is reached from Dispose or from the finalizer.
            if (!(bool)Interlocked.Exchange(ref disposed, true))
            {
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
                App.ProfileObserver.Dispose();
                App.ProfileObserver = null;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The message hook is removed only when the close goes ahead and the window still has
            // a handle.
            if (!e.Cancel)
            {
                var helper = new WindowInteropHelper(this);
                if (helper.Handle != IntPtr.Zero)
                    HwndSource.FromHwnd(helper.Handle).RemoveHook(WndProc);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            CloseVirtualLCDs();
            // Emptied only after its windows are closed.
            huds.Clear();

            base.OnClosed(e);
            Dispose();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var helper = new WindowInteropHelper(this);
            var extstyle = (NativeMethods.WindowExStyles)NativeMethods.GetWindowLong(helper.Handle, NativeMethods.GWL_EXSTYLE);
            // Like the panels, the host window never takes activation. It is hidden, and the
            // message hook is added only after the panels exist.
            NativeMethods.SetWindowLong(helper.Handle, NativeMethods.GWL_EXSTYLE, (int)(extstyle | NativeMethods.WindowExStyles.WS_EX_NOACTIVATE));

            Hide();

            foreach (var pid in SupportedPids)
            {
                CreateVirtualLCD(pid);
            }

            HwndSource source = HwndSource.FromHwnd(helper.Handle);
            source.AddHook(new HwndSourceHook(WndProc));
        }

        private HeadUpDisplay CreateVirtualLCD(int pid)
        {
            HeadUpDisplay hud = null;
            // Any existing panel for this id, in either map, is closed before a new one is made.
            // For an id with no case, the slots are left holding null.
            if (huds.TryGetValue(pid, out hud))
            {
                huds[pid] = null;
                if (hud != null)
                {
                    hud.Close();
                    hud = null;
                }
            }
            HeadUpDisplay lcd = null;
            if (vlcds.TryGetValue(pid, out lcd))
            {
                vlcds[pid] = null;
                if (lcd != null)
                {
                    lcd.Close();
                }
            }

            switch (pid)
            {
                case 50731:
                case 50737:
                case 50738:
                    {
                        hud = new VikingOSD(pid);
                        huds[pid] = hud;
                        // The first Show creates the window, and its Loaded handler hides it
                        // again.
                        hud.Show();
                    }
                    break;
                case 50739:
                    {
                        lcd = new SP3LCD();
                        vlcds[pid] = lcd;
                        lcd.Show();
                        hud = new SP3OSD();
                        huds[pid] = hud;
                        hud.Show();
                    }
                    break;
                case 50729:
                    {
                        hud = new SPProOSD();
                        huds[pid] = hud;
                        hud.Show();
                    }
                    break;
            }

            // Returns the on-screen panel, or null when the id has no case.
            return hud;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != App.wm_ShowWindow && msg != App.wm_HideWindow && msg != App.wm_ToggleWindow) return IntPtr.Zero;

            int pid = wParam.ToInt32();
            HeadUpDisplay hud;
            // TryGetValue gives null both for a missing id and for a slot holding null.
            huds.TryGetValue(pid, out hud);
            // A panel created here hides itself when loaded, so the message is posted again once idle.
            if (hud == null)
            {
                // If the id has no case, nothing is created and the message is dropped.
                if (CreateVirtualLCD(pid) != null)
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                        NativeMethods.PostMessage(hwnd, (NativeMethods.WindowMessages)msg, wParam, lParam)));
                return IntPtr.Zero;
            }

            if (msg == App.wm_ShowWindow)
                hud.Show();
            else if (msg == App.wm_HideWindow)
                hud.Hide();
            else if (msg == App.wm_ToggleWindow)
            {
                // A panel that is visible but fading out counts as hidden, so toggling during a
                // fade-out shows it again.
                if (hud.IsVisible && !hud.Hiding)
                    hud.Hide();
                else
                    hud.Show();
            }

            return IntPtr.Zero;
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            this.InvokeIfRequired(window =>
            {
                // The ids are copied before CloseAll empties the map. Each panel is rebuilt
                // separately, so one failure is logged and the rest still go ahead.
                var pids = window.huds.Keys.ToList();
                window.CloseVirtualLCDs();
                foreach (var pid in pids)
                {
                    try { window.CreateVirtualLCD(pid); }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(string.Format("Failed to create virtual LCD window - {0}\n Object Type : {1}\n Method : {2}", ex.Message, this.GetType().ToString(), new System.Diagnostics.StackFrame().GetMethod().Name));
                    }
                }
            });
        }

        private void CloseVirtualLCDs()
        {
            huds.CloseAll();
            vlcds.CloseAll();
        }
    }
}
