/*
 * Runs the numpad as a single instance per window title. Main stores the command line and runs the
 * application, and the Startup handler parses it. It then either takes ownership of a named mutex
 * and creates the numpad window, or finds the window of the instance that already owns the mutex.
 * In both cases the show or hide request is posted to that window as a registered message, with
 * the parsed pid as wParam. A second instance shuts down after posting, while the owner keeps
 * running and releases the mutex on exit.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.Windows.Interop;
using System.Globalization;

namespace _eldaLin
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// RegisterWindowMessage returns the same message number in every process for the same
        /// string, so a later instance and the running one agree on these values without sharing
        /// memory.
        /// </summary>
        internal static uint       wm_ShowWindow = NativeMethods.RegisterWindowMessage("obviro_ShowWindow");
        internal static uint       wm_HideWindow = NativeMethods.RegisterWindowMessage("obviro_HideWindow");

        [STAThread]
        [LoaderOptimization(LoaderOptimization.MultiDomainHost)]
        private static void Main( string[] args )
        {
            // Stored before Run so that the Startup handler, which runs inside Run, can read the
            // arguments from CommandlineArgs instead of from its event argument.
            m_args = args;
            var application = new App();
            application.InitializeComponent();
            application.Run();
        }

        internal static string[] CommandlineArgs 
        { 
            get { 
                return m_args; 
            }
        }

        internal Numpad NumpadWindow
        {
            get { return m_mainWindow; }
        }

        private void Application_Startup( object sender, StartupEventArgs do_not_use )
        {
            string           portParamName       = "/port=";
            string           pidParamName        = "/pid=";
            string           langName            = "/lang=";
            string           actionParam         = "/action=";
            string           pidAsString         = "0";
            int              id                  = 0;
            ActionType       action              = ActionType.Show;
            string           windowName          = "eldaLin_";
            IntPtr           windowHandle        = IntPtr.Zero;
            bool             bNewMutexCreated    = false;

            // Arguments are matched by prefix, ignoring case, and unknown ones are ignored. A
            // later /pid= or /action= overrides an earlier one.
            for ( int i = 0; i != CommandlineArgs.Length; ++i )
            {
                if ( CommandlineArgs[i].StartsWith( portParamName, StringComparison.OrdinalIgnoreCase ) )
                {
                    // do nothing since we don't have x and y anymore
                }
                else if ( CommandlineArgs[i].StartsWith( langName, StringComparison.OrdinalIgnoreCase ) )
                {
                    // do nothing since we don't to deal with language anymore.
                }
                else if ( CommandlineArgs[i].StartsWith( pidParamName, StringComparison.OrdinalIgnoreCase ) )
                {
                    pidAsString = CommandlineArgs[i].Substring( pidParamName.Length );
                }
                else if ( CommandlineArgs[i].StartsWith( actionParam, StringComparison.OrdinalIgnoreCase ) )
                {
                    string      strParam    = CommandlineArgs[i].Substring( pidParamName.Length ).ToLowerInvariant();
                    strParam.Trim();
                    // The checks are not exclusive, so when the value contains several keywords
                    // the last match wins: toggle beats hide and hide beats show. With none of
                    // them, the action stays Show.
                    if ( strParam.Contains( "show" ) )
                    {
                        action = ActionType.Show;
                    }
                    if ( strParam.Contains( "hide" ) )
                    {
                        action = ActionType.Hide;
                    }
                    if ( strParam.Contains( "toggle" ) )
                    {
                        action = ActionType.Toggle;
                    }
                }
            }

            // wait until either the mutex is acquired or the window of a running instance is found
            windowHandle = IntPtr.Zero;

            // The mutex is created unowned under the same name as the window title, so every
            // instance shares it. WaitOne(0) then tries to take it without blocking.
            m_mutex = new Mutex( bNewMutexCreated, windowName );
            try
            {
                bNewMutexCreated = m_mutex.WaitOne( 0 );
            }
            catch
            {
            }

            // Polls in rounds of up to 10 ms. The loop ends when the running instance's window can
            // be found by its title, or when the mutex becomes free because that instance has
            // gone, in which case this process becomes the owner.
            while ( !bNewMutexCreated && ( windowHandle == IntPtr.Zero ) )
            {
                windowHandle = NativeMethods.FindWindow(null, windowName);
                if ( windowHandle == IntPtr.Zero )
                {
                    try
                    {
                        bNewMutexCreated = m_mutex.WaitOne( 10 );
                    }
                    catch
                    {
                    }
                }
            }

            if ( bNewMutexCreated )
            {
                // Runs before the Numpad is created, so a per-user configuration file that fails
                // to load has already been removed.
                DeleteCorruptedUserSettings();
                m_mainWindow = new Numpad();
                // The title must equal the mutex name, because other instances locate this window
                // with FindWindow by that title.
                m_mainWindow.Title = windowName;
                m_mainWindow.Show();
                // The handle is read after Show, when the native window exists. It is kept so that
                // the Show request below is posted to this process's own window.
                WindowInteropHelper helper = new WindowInteropHelper( m_mainWindow );
                var extendedStyle = (NativeMethods.WindowExStyles)NativeMethods.GetWindowLong(helper.Handle, NativeMethods.GWL_EXSTYLE);
                // keep the window from being activated when clicked
                NativeMethods.SetWindowLong(helper.Handle, NativeMethods.GWL_EXSTYLE, (int)(extendedStyle | NativeMethods.WindowExStyles.WS_EX_NOACTIVATE));
                windowHandle = helper.Handle;

                // A new owner given Hide or Toggle posts nothing and keeps running with the window
                // it has just shown.
                if ( ( action == App.ActionType.Hide ) || ( action == App.ActionType.Toggle ) )
                {
                    return;
                }
            }

            // decide what to do in case there was another process already running:
            //
            // Toggle means send a hide or show message depending on the current
            // visibility state of the window
            if (action == ActionType.Toggle)
            {
                // For a second instance this reads the visibility of the other process's window.
                // For example, a visible window turns Toggle into Hide.
                if ( NativeMethods.IsWindowVisible( windowHandle ) )
                    action = ActionType.Hide;
                else 
                    action = ActionType.Show;
            }

            // Parsed as hexadecimal without a 0x prefix, so /pid=1A gives 26. If parsing fails, id
            // is 0. The value travels to the window as wParam.
            int.TryParse(pidAsString, System.Globalization.NumberStyles.AllowHexSpecifier, null, out id);

            // inform running instance what to do
            if ( action == ActionType.Show )
            {
                // PostMessage queues the message and returns without waiting for the window to
                // handle it.
                NativeMethods.PostMessage( windowHandle, (NativeMethods.WindowMessages)wm_ShowWindow, (IntPtr)id, IntPtr.Zero);
            }
            else if ( action == ActionType.Hide )
            {
                NativeMethods.PostMessage( windowHandle, (NativeMethods.WindowMessages)wm_HideWindow, (IntPtr)id, IntPtr.Zero );
            }

			// only exit when the UI instance is already running. Otherwise
			// we need to keep running and wait for show/hide requests.
			if ( !bNewMutexCreated )
			{
				Shutdown();
			}
		}

        private void Application_Exit( object sender, ExitEventArgs e )
        {
            // Releasing and closing are wrapped so that failures here do not interrupt exit, and
            // the field is cleared in every case.
            try 
            {
                if ( m_mutex != null )
                {
                    m_mutex.ReleaseMutex();
                }
                m_mutex.Close();
            } 
            catch {}
            finally 
            {
                m_mutex = null;
                GC.Collect();
            }
        }

        private void Application_DispatcherUnhandledException( object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e )
        {
            string     strErrMessage = "";

            // Walks the InnerException chain from the outermost exception inward, appending
            // message, source, stack trace and target site for each level.
            for ( Exception exception = e.Exception; exception != null; exception = exception.InnerException )
            {
                strErrMessage += exception.Message;
                strErrMessage += "\nSource ---\n";
                strErrMessage += exception.Source;
                strErrMessage += "\nStack Trace---\n";
                strErrMessage += exception.StackTrace;
                strErrMessage += "\nTargetsite Trace---\n";
                strErrMessage += exception.TargetSite;
                strErrMessage += "\n";
            }
            // The event is not marked handled, so after the box is closed WPF carries on with its
            // default handling of the exception.
            MessageBox.Show( strErrMessage, "eldaLin Unhandled Exception", MessageBoxButton.OK, MessageBoxImage.Error );
        }


        /// <summary>
        /// Show is the first member and stays the action unless an /action= argument changes it.
        /// </summary>
        private enum ActionType
        {
            Show,
            Hide,
            Toggle
        };

        private static string[]         m_args;
        private Numpad                  m_mainWindow;
		private Mutex					m_mutex;

        /// <summary>
        /// Returns true only when a configuration error named an existing file and that file was
        /// deleted. If the configuration opens without error, nothing changes and false is
        /// returned.
        /// </summary>
        public static bool DeleteCorruptedUserSettings() 
        {
            bool bDeletedCorruptFile = false;
            try 
            {
                // Opening the per-user configuration serves only as a probe: a
                // ConfigurationErrorsException here signals a file that cannot be loaded.
                ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.PerUserRoamingAndLocal );
            } 
            catch ( ConfigurationErrorsException e ) 
            {
                string filename = String.Empty;
                // The file name comes from the exception itself, or else from an inner
                // ConfigurationErrorsException. If neither names one, nothing is deleted.
                if (!string.IsNullOrEmpty( e.Filename ))
                {
                    filename = e.Filename;
                }
                else
                {
                    var ce = e.InnerException as ConfigurationErrorsException;
                    if (ce != null && !string.IsNullOrEmpty( ce.Filename ))
                    {
                        filename = ce.Filename;
                    }
                }

                if (!string.IsNullOrEmpty( filename ) && File.Exists( filename ))
                {
                    FileInfo fi = new FileInfo( filename );
                    // The watcher is created before the delete so that its Deleted notification
                    // can be seen by the wait loop below.
                    using (FileSystemWatcher watcher = new FileSystemWatcher( fi.Directory.FullName, fi.Name ))
                    {
                        File.Delete( filename );
                        bDeletedCorruptFile = true;

                        // Waits in short rounds until the Deleted event arrives, checking again
                        // after each one, so a deletion that ends before a wait begins is not missed.
                        while (File.Exists( filename ))
                        {
                            watcher.WaitForChanged( WatcherChangeTypes.Deleted, 250 );
                        }
                    }
                }
            }
            return bDeletedCorruptFile;
        }
    }
}
