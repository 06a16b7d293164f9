/*
 * Starts the panel form only when no top-level window titled "dravaNo Home" exists, which is the
 * caption the form itself sets, so a second launch exits without showing anything. Any exception
 * that escapes startup or the message loop is written as an error to the Windows Application event
 * log under the source "galdaZo", which is created first if absent.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace _galdaZo
{
    static class Program
    {       
        /// <summary>
        /// Passing IntPtr.Zero as the class name lets FindWindow match on the window caption alone.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern IntPtr FindWindowByCaption(IntPtr zeroOnly, string lpWindowName);
      
        // The main entry point for the application.
        [STAThread]
        static void Main() {
            try
            {
                if (FindWindowByCaption(IntPtr.Zero, "dravaNo Home") == IntPtr.Zero)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new _galdaZoForm());
                }
            }
            catch (Exception ex)
            {
                string sSource = "galdaZo";
                if (!EventLog.SourceExists(sSource))
                    EventLog.CreateEventSource(sSource, "Application");

                EventLog log = new EventLog();
                log.Source = sSource;
                string sMessage = string.Format("Exception: {0} \n\nStack: {1}", ex.Message, ex.StackTrace);
                log.WriteEntry(sMessage, EventLogEntryType.Error);
            }
        }
    }
}
