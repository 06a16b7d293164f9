using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace BriteZa.VirtualLCD
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IDisposable
    {       
        /// <summary>
        /// Toggle is the default when no /action= argument is given.
        /// </summary>
        enum ActionType
        {
            Show,
            Hide,
            Toggle,
            Exit,
        }

        /// <summary>
        /// Registered messages get one id per name across the session, so the first copy and later
        /// launches agree on them.
        /// </summary>
        static internal uint wm_ToggleWindow = NativeMethods.RegisterWindowMessage("obviro_ToggleWindow");
        static internal uint wm_ShowWindow = NativeMethods.RegisterWindowMessage("obviro_ShowWindow");
        static internal uint wm_HideWindow = NativeMethods.RegisterWindowMessage("obviro_HideWindow");

        static internal briteza.LcdCfg.Observer LcdcfgObserver = null;
        static internal ProfileManager ProfileObserver = null;

        static string [] m_args;

        [STAThread]
        [LoaderOptimization(LoaderOptimization.MultiDomainHost)]
        static void Main(string[] args)
        {  
           m_args = args;

           App app = new App();

           app.InitializeComponent();
           app.Run();          
        }

        internal static string[] CommandlineArgs { get { return m_args; } }


        private void Application_Startup(object sender, StartupEventArgs do_not_use)
        {
            // Process command line args

            const string s_action = "/action=";
            const string s_port = "/port=";
            const string s_pid = "/pid=";
            const string s_windowtitle = "cyvaTor_";

            // Several words in one action argument resolve by check order, so exit wins over hide
            // and hide over show.
            ActionType actiontype = ActionType.Toggle;
            string strhexpid = "0";

            int pid = 0;
            IntPtr hwnd = IntPtr.Zero;
            bool fOk = false;

            for (int i = 0; i != CommandlineArgs.Length; i++)
            {
                if (CommandlineArgs[i].StartsWith(s_port, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (CommandlineArgs[i].StartsWith(s_pid, StringComparison.OrdinalIgnoreCase))
                {
                    // The pid is read as hex without a 0x prefix, for example /pid=C633 gives
                    // 50739.
                    strhexpid = CommandlineArgs[i].Substring(s_pid.Length);
                    continue;
                }

                if (CommandlineArgs[i].StartsWith(s_action, StringComparison.OrdinalIgnoreCase))
                {
                    string actionargs = CommandlineArgs[i].Substring(s_pid.Length).ToLowerInvariant().Trim();

                    if (actionargs.Contains("show"))
                    {
                        actiontype = ActionType.Show;
                    }
                    if (actionargs.Contains("hide"))
                    {
                        actiontype = ActionType.Hide;
                    }
                    if (actionargs.Contains("exit"))
                    {
                        actiontype = ActionType.Exit;
                    }

                }
            }


            // A bad or missing pid leaves 0, which is still posted with the message.
            int.TryParse(strhexpid, System.Globalization.NumberStyles.AllowHexSpecifier, null, out pid);

            hwnd = IntPtr.Zero;
            fOk = false;


            // The named mutex marks the single running copy; whoever gets it becomes the host.
            m_mutex = new Mutex(fOk, s_windowtitle);

            try
            {
                // An abandoned mutex from a crashed copy throws here, and is owned all the same.
                fOk = m_mutex.WaitOne(0);
            }
            catch (AbandonedMutexException)
            {
                fOk = true;
            }
            catch
            {
            }


            // Spins until the host's window can be found or this process takes the mutex, so a
            // launch during host startup waits instead of giving up.
            while (!fOk && hwnd == IntPtr.Zero)
            {
                // The host titles its main window with this same string, which is how later
                // launches find it.
                hwnd = NativeMethods.FindWindow(null, s_windowtitle);

                if (hwnd == IntPtr.Zero)
                {
                    try
                    {
                        fOk = m_mutex.WaitOne(10);
                    }
                    catch (AbandonedMutexException)
                    {
                        fOk = true;
                    }
                    catch
                    {
                    }
                }
            }


            
            if (fOk)
            {
                // Only the host sets up logging, settings and observers; other launches just post
                // a message and quit.
                briteza.Log.Init();

                DeleteCorruptedUserSettings();

                LcdcfgObserver = new briteza.LcdCfg.Observer();
                ProfileObserver = new ProfileManager();

                // Create the startup window
                this.MainWindow = new MainWindow();

                if (this.MainWindow == null)
                {
                    Application.Current.Shutdown();
                    return;
                }

                this.MainWindow.Title = s_windowtitle;
                this.MainWindow.Show();

                var helper = new System.Windows.Interop.WindowInteropHelper(this.MainWindow);
                // The host also posts the command to its own window, so the first launch applies
                // its action too.
                hwnd = helper.Handle;
                
            }

            Action post = () =>
            {
                if (actiontype == ActionType.Show)
                {
                    NativeMethods.PostMessage(hwnd, (NativeMethods.WindowMessages)wm_ShowWindow, (IntPtr)pid, IntPtr.Zero);
                }
                else if (actiontype == ActionType.Hide)
                {
                    NativeMethods.PostMessage(hwnd, (NativeMethods.WindowMessages)wm_HideWindow, (IntPtr)pid, IntPtr.Zero);

                }
                else if (actiontype == ActionType.Toggle)
                {
                    NativeMethods.PostMessage(hwnd, (NativeMethods.WindowMessages)wm_ToggleWindow, (IntPtr)pid, IntPtr.Zero);
                }
            };
            // The host posts once it is idle: by then its window has hooked the messages and the
            // panels are loaded.
            if (fOk)
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, post);
            else
                post();

            // Non-host launches always quit after posting; the host quits only on exit.
            if (!fOk || actiontype == ActionType.Exit)
            {
                App.Current.Shutdown();
            }

 
        }


        private void Application_Exit(object sender, ExitEventArgs e)
        {

             Dispose();

        }

        #region IDisposable Members
        Mutex m_mutex = null;
        bool disposedValue = false;

        /// <summary>
        /// Runs once; later calls do nothing because disposedValue is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (LcdcfgObserver != null)
                    {
                        LcdcfgObserver = null;
                    }

                    try
                    {
                        if (ProfileObserver != null)
                        {
                            // Stop events before Dispose so no handler runs on a half-torn-down
                            // observer.
                            ProfileObserver.EnableRaisingEvents = false;
                            ProfileObserver.Dispose();
                        }
                    }
                    finally
                    {
                        ProfileObserver = null;
                    }

                    // unregister this process as last process of this host
                    try
                    {
                        // The host owns the mutex once, from startup, and releases it once; another
                        // copy owns nothing, and its ReleaseMutex throws ApplicationException.
                        try
                        { m_mutex.ReleaseMutex(); }
                        catch (ApplicationException) { }

                        m_mutex.Close();
                    }
                    finally
                    {
                        m_mutex = null;
                        GC.Collect();
                    }
                    

                }

            }
            disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }




        /// <summary>
        /// Events are stopped first so more profile changes do not pile up behind the message box.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                if (ProfileObserver != null)
                {
                    ProfileObserver.EnableRaisingEvents = false;
                }
            }
            catch { }


            string msg = "";

            // Walks the whole inner-exception chain so the root cause appears in the message.
            for (Exception ex = e.Exception; ex != null; ex = ex.InnerException)
            {
                msg += ex.Message;
                msg += "\nSource ---\n";
                msg += ex.Source;
                msg += "\nStack Trace---\n";
                msg += ex.StackTrace;
                msg += "\nTargetsite Trace---\n";
                if (ex.TargetSite != null)
                    msg += ex.TargetSite.ToString();
                msg += "\n";
            }

            MessageBox.Show(msg, "cyvaTor Unhandled Exception", MessageBoxButton.OK, MessageBoxImage.Hand);

            // The exception HResult becomes the process exit code.
            Application.Current.Shutdown(e.Exception.HResult);
        }

        #endregion

        /// <summary>
        /// delete corrupted user.config file. Microsoft developers seem to be too lazy to properly cope with that...
        /// </summary>
        public static bool DeleteCorruptedUserSettings()
        {
            // Opening the per-user config forces parsing; a corrupt user.config throws here and is
            // deleted.
            bool fAnyDeleted = false;

            try
            {
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException x)
            {
                string filename = string.Empty;
                if (!string.IsNullOrEmpty(x.Filename))
                {
                    filename = x.Filename;
                }
                else
                {
                    // The file name is sometimes only on the inner exception.
                    ConfigurationErrorsException inner = x.InnerException as ConfigurationErrorsException;
                    if (inner != null && !string.IsNullOrEmpty(inner.Filename))
                    {
                        filename = inner.Filename;
                    }
                }

                if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                {
                    var info = new FileInfo(filename);
                    // The watcher is created before deleting so a late delete is not missed.
                    using (var watcher = new FileSystemWatcher(info.Directory.FullName, info.Name))
                    {
                        System.IO.File.Delete(filename);
                        fAnyDeleted = true;

                        // Delete can return while the file is still pending removal; wait until it
                        // is really gone before settings are reloaded, checking again after each
                        // short wait so a deletion that ends before a wait begins is not missed.
                        while (File.Exists(filename))
                        {
                            watcher.WaitForChanged(WatcherChangeTypes.Deleted, 250);
                        }
                    }
                }
            }

            return fAnyDeleted;
        }
    }

    internal static class ImageConvertor
    {
        /// <summary>
        /// Converts an images icon into an wpflib compatible BitmapSource
        /// Caution: wpf is picky about icons.
        /// Bit depths < 32bit will cause problems when used with ImageBrush
        /// Caution: Exceptions generated within win32 functions get hidden
        /// </summary>
        /// <returns>returns null on error</returns>
        public static System.Windows.Media.Imaging.BitmapSource ToBitmapSource(this System.Drawing.Image source)
        {
            // A null image gives a null source, which callers use to clear a picture.
            if (source == null) { return null; }

            // Copying into a new Bitmap gives GetHbitmap a plain bitmap, whatever the source image
            // type.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(source))
            {
                return bitmap.ToBitmapSource();
            }
        }

        /// <summary>
        /// Converts an images icon into an wpflib compatible BitmapSource
        /// Caution: wpf is picky about icons.
        /// Bit depths < 32bit will cause problems when used with ImageBrush
        /// Caution: Exceptions generated within win32 functions get hidden
        /// </summary>
        /// <returns>returns null on error</returns>
        public static System.Windows.Media.Imaging.BitmapSource ToBitmapSource(this System.Drawing.Bitmap source)
        {
            BitmapSource bs = null;
            // GetHbitmap makes a GDI handle that the garbage collector does not free, so it must
            // be deleted.
            IntPtr ip = source.GetHbitmap();
            try
            {
                bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip,
                  IntPtr.Zero, Int32Rect.Empty,
                  System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            catch (System.ComponentModel.Win32Exception)
            {
                bs = null;
            }
            finally
            {
                // Runs whether or not the conversion failed, so each call frees its handle.
                NativeMethods.DeleteObject(ip);
            }


            return bs;
        }


        /// <summary>
        /// Converts an images icon into an wpflib compatible BitmapSource
        /// Caution: wpf is picky about icons.
        /// Bit depths < 32bit will cause problems when used with ImageBrush
        /// Caution: Exceptions generated within win32 functions get hidden
        /// </summary>
        public static System.Windows.Controls.Image ToImage(this System.Drawing.Bitmap source)
        {
            BitmapSource bs = null;
            IntPtr ip = source.GetHbitmap();
            try
            {
                bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip,
                  IntPtr.Zero, Int32Rect.Empty,
                  System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            catch (System.ComponentModel.Win32Exception)
            {
                bs = null;
            }
            finally
            {
                NativeMethods.DeleteObject(ip);
            }

            // A failed conversion still returns an Image, but with a null source.
            return new Image { Source = bs };
        }
    }
}
