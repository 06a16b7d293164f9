/*
 * Turns command-line requests into Windows toast notifications, handling one request at a time.
 * OnStartup first takes a global named mutex, polling and then retrying in 500 ms waits, and calls
 * LocalOnStartup only while it holds the mutex. It then releases the mutex and ends the process,
 * unless LocalOnStartup returned false to keep it alive for a toast activation. LocalOnStartup
 * registers the toast activator and writes a start-menu shortcut carrying the AUMID and the
 * activator CLSID. It then picks a branch from the arguments; in the main branch the joined
 * arguments are parsed as a query string whose "action" value decides which placeholders are
 * filled before MainWindow.ShowToast_ProductNews is called.
 */
using Microsoft.Win32;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using Toolkit = Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.QueryStringDotNET;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using System.ComponentModel.Design;

namespace NotificationServer_Local
{
    public partial class App : Application
    {
        /// <summary>
        /// Application user model ID. It is passed to the COM registration and also written into
        /// the shortcut, so both places carry the same string.
        /// </summary>
        private string AUMID = "dravaNo.Local.Notifications.001";
        /// <summary>
        /// File name of the start-menu shortcut, before ".lnk" is appended.
        /// </summary>
        private string ToastCategoryName = "dravaNo Notifications";

        /// <summary>
        /// The mutex is held for the whole of LocalOnStartup, so several invocations that arrive
        /// together are handled one after another rather than in parallel.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Starts as true, so giving up on the mutex or an exception thrown out of
            // LocalOnStartup still ends the process.
            bool exitProcess = true;
            Log.Init();

            // The "Global\" prefix makes the mutex one object shared by all logon sessions, not
            // just the current one.
            string MutexName = @"Global\zalviNex";
            bool haveMutex = false;
            // initiallyOwned is false, so creating or opening the mutex takes no ownership;
            // ownership comes only from a successful WaitOne.
            Mutex mtx = new Mutex(false, MutexName);
            try
            {
                {
                    // A zero timeout only polls. An abandoned mutex, left by an instance that ended
                    // without releasing it, is owned all the same; any other exception leaves
                    // haveMutex false, so the retry loop below takes over.
                    haveMutex = mtx.WaitOne(0);
                    if (haveMutex) Log.Message("Got zalviNex Mutex on first request\n");
                }
            }
            catch (AbandonedMutexException)
            {
                haveMutex = true;
            }
            catch
            {
            }

            // Runs up to 30 rounds and stops as soon as the mutex is owned. A round waits 500 ms,
            // or twice that when another instance has a main window, so giving up takes roughly 15
            // to 30 seconds.
            for (int i = 0; (i < 30) && (!haveMutex); ++i)
            {
                IntPtr hWndOwner = IntPtr.Zero;
                // GetOpenProcess returns another process with this exact name, or null. A process
                // with no main window yields a zero handle and gets only the plain wait below.
                Process proc = GetOpenProcess("zalviNex");
                if (proc != null)
                    hWndOwner = proc.MainWindowHandle;

                if (hWndOwner != IntPtr.Zero)
                {
                    // proc cannot be null here, because a nonzero handle could only have come from
                    // it.
                    Log.Message(String.Format("Another instance is running as {0}.  Waiting...\n", proc.Id));
                    try
                    {
                        haveMutex = mtx.WaitOne(500);
                    }
                    catch (AbandonedMutexException) { haveMutex = true; }
                }
                try
                {
                    // A second wait after a successful one would own the mutex twice, and it is released once.
                    if (!haveMutex)
                    {
                        Log.Message(String.Format("Could not get zalviNex Mutex.  Waiting... {0}\n", i + 1));
                        haveMutex = mtx.WaitOne(500);
                    }
                }
                catch (AbandonedMutexException) { haveMutex = true; }
                catch { }
            }

            try
            {
                {
                    // Without the mutex, LocalOnStartup never runs, and exitProcess stays true so
                    // the process just exits.
                    if (haveMutex)
                    {
                        Log.Message("Have zalviNex Mutex. Handling request. Calling LocalOnStartup.\n");
                        exitProcess = LocalOnStartup(e);
                        Log.Message("Returned from LocalOnStartup\n");
                    }
                    else
                    {
                        Log.Message("Could not get zalviNex Mutex.  Giving up.\n");
                    }
                }
            }
            catch (Exception except)
            {
                // LocalOnStartup catches most exceptions itself; this handles only what escapes
                // it, writing to both the file log and the Windows Application event log.
                Log.Message("OnStartup: Exception: " + except.Message + " Details in Application event log\n");

                string exceptionLogSource = "zalviNex";
                if (!EventLog.SourceExists(exceptionLogSource))
                {
                    // This requires the process is elevated
                    EventLog.CreateEventSource(exceptionLogSource, "Application");
                }

                // Source must be set before WriteEntry, and it must name a registered source,
                // which the check above ensures.
                EventLog myExceptionLog = new EventLog();
                myExceptionLog.Source = exceptionLogSource;
                string description = string.Format("Exception: {0} \n\nStack: {1}", except.ToString(), except.StackTrace);
                myExceptionLog.WriteEntry(description, EventLogEntryType.Error);
                Log.Message(description);
            }


            // from https://stackoverflow.com/questions/1055416/proper-wayto-release-mutex
            // and https://stackoverflow.com/questions/2668729/proper-way-to-release-mutex
            try
            {
                // ReleaseMutex throws on a mutex the thread does not own, so it is called only
                // after a successful wait. It runs on the same thread that waited, which mutex
                // ownership requires.
                if (haveMutex)
                {
                    Log.Message("Releasing Mutex\n");
                    mtx.ReleaseMutex();
                }
                // Close frees the handle whether or not the mutex was owned. The empty catch keeps
                // a release failure from skipping the exit decision below.
                mtx.Close();
            }
            catch { }
            finally
            {
                mtx = null;
                GC.Collect();
            }

            // Only the -ToastActivated branch of LocalOnStartup returns false. In that case the
            // WPF application keeps running so the registered activator can receive the
            // activation; every other path ends here with exit code 0.
            if (exitProcess)
            {
                Log.Message("Exiting\n");
                System.Environment.Exit(0);
            }
            else
            {
                Log.Message("Not Exiting.  Waiting to process toast-based activation cmd\n");
            }
        }

        /// <summary>
        /// Returns whether the caller should end the process. Arguments are joined with no
        /// separator, so a query string split over several arguments joins cleanly only when each
        /// piece carries its own "&amp;", e.g. "action=X" and "&amp;GUID=Y" give
        /// "action=X&amp;GUID=Y".
        /// </summary>
        public bool LocalOnStartup(StartupEventArgs e)
        {
           string argsCat = "";
            foreach (string arg in e.Args)
            {
                argsCat += arg;
            }

            Log.Message("OnStartup: args: " + argsCat + "\n");

            try
            {
                // Base startup, and with it the Startup event, runs only here, that is, only while
                // this instance holds the mutex.
                base.OnStartup(e);

                // Register COM server and activator type
                try
                {
                    // Registration failures are only logged, so the request in the arguments is
                    // still handled even if toasts cannot be activated.
                    DesktopNotifications.DesktopNotificationManagerCompat.RegisterAumidAndComServer<MyNotificationActivator>(AUMID);
                }
                catch (Exception exc)
                {
                    Log.Message(String.Format("DesktopNotificationManagerCompat.RegisterAumidAndComServer err: {0}\n", exc.ToString()));
                }

                try
                {
                    DesktopNotifications.DesktopNotificationManagerCompat.RegisterActivator<MyNotificationActivator>();
                }
                catch (Exception exc)
                {
                    Log.Message(String.Format("DesktopNotificationManagerCompat.RegisterActivator err: {0}\n", exc.ToString()));
                }

                // Create the start menu shortcut unless the installer has already set everything up.
                if (!DesktopNotifications.DesktopNotificationManagerCompat.InstallerRegistersCOM)
                {
                    string shortcutPath;
                    if (DesktopNotifications.DesktopNotificationManagerCompat.InstallerRegistersCOM)
                    {
                        shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu),
                        @"Programs\dravaNo\dravaNo Notifications\");
                    }
                    else
                    {
                        shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu),
                        @"Programs\dravaNo\dravaNo Notifications\");
                    }

                    // CreateDirectory also creates any missing parent folders, e.g. the
                    // "Programs\dravaNo" level.
                    if (!Directory.Exists(shortcutPath))
                    {
                        Directory.CreateDirectory(shortcutPath);
                    }

                    // The result ends in "dravaNo Notifications\dravaNo Notifications.lnk" under
                    // the common start menu.
                    shortcutPath = Path.Combine(shortcutPath, ToastCategoryName+".lnk");
               
                    try
                    {
                        using (var shell = new ShellLinkPlus.ShellLink())
                        {
                            // The shortcut points at this executable and carries the same AUMID
                            // and the activator's GUID. Guid.ToString() gives no braces by
                            // default, so they are added around it.
                            shell.TargetPath = Process.GetCurrentProcess().MainModule.FileName;
                            shell.Arguments = " "; // An argument is required for the MAKESHORTCUT functionality
                            shell.AppUserModelID = this.AUMID;
                            shell.ToastActivatorCLSID = "{" + typeof(MyNotificationActivator).GUID.ToString() + "}";
                            // The shortcut is written on every run that reaches this block, not
                            // only the first. A failure is logged and startup goes on.
                            shell.Save(shortcutPath);    
                        }
                    }
                    catch(Exception xcp)
                    {
                        if (!DesktopNotifications.DesktopNotificationManagerCompat.InstallerRegistersCOM)
                        {
                            Log.Message(string.Format("Could not create shortcut ({0})."+
                                                                        " Err: {1}\n", shortcutPath, xcp.ToString()));
                            }
                    }
                    
                }

                // Checks run in order: no arguments, then "-ToastActivated", then "MAKESHORTCUT",
                // then a leading "TEST", then the action query string. Contains here is LINQ
                // element equality, so a whole argument must equal the marker. With no arguments,
                // the registry "Home Directory" value has "obviRoSmartUI.exe" appended directly,
                // so the value must end with a backslash. If the key is missing, GetValue returns
                // null and ToString throws into the outer catch.
                if (e.Args.Length == 0)
                {
                    // if no arguments, then this is a double click instead of invocation by the driver
                    Process.Start(Registry.GetValue(
                         "HKEY_LOCAL_MACHINE\\SOFTWARE\\dravaNo\\obviRoWare", "Home Directory", @"").ToString() + @"obviRoSmartUI.exe");

                    // true makes OnStartup exit once the UI has been launched.
                    return true;
                }
                else if (e.Args.Contains("-ToastActivated"))
                {
                    // Activated by a toast: keep running so the activation can be handled.
                    return false;
                }
                else if (e.Args.Contains("MAKESHORTCUT"))
                {
                    // the shortcut has been created above, nothing more to do
                    return true;
                }
                else if ((e.Args.Length>0) && (e.Args[0].IndexOf("TEST")==0))
                {
                    // The value of "TEST" in the command line selects what TestAll() runs.
                    QueryString qs = QueryString.Parse(argsCat);
                    // Reached only when the first argument begins with "TEST" (IndexOf == 0 is a
                    // prefix test, e.g. "TEST=all"). Because argsCat joins all the arguments, keys
                    // from later arguments are parsed as well.
                    MainWindow mw = new MainWindow(qs["TEST"]);
                    mw.TestAll(qs["TEST"]);

                    return true;
                }
                else
                {
                    // Parse the command line query string
                    try
                    {


                        // For example,
                        // "action=LowBattery&GUID=g&FileName=f&ProductID=c62f&BatteryLevel=20"
                        // gives action "LowBattery" with five keys in all.
                        QueryString qs = QueryString.Parse(argsCat);

                        // An action not listed here matches no case and is ignored. Any exception
                        // from parsing, a lookup or showing a toast is caught below, logged, and
                        // the process still exits.
                        switch (qs["action"])
                        {
                            case "LogMessages":
                                Log.Message("App.xaml.cs: handling LogMessages request\n");
                                // Each case first looks up its own action name in the FilterToasts
                                // setting; when it is found there, no window is created and no
                                // toast is shown.
                                if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                {
                                    MainWindow mw = new MainWindow();
                                    // Both keys must be present and non-empty before a toast is
                                    // shown; otherwise the request is silently dropped.
                                    if (qs.TryGetValue("GUID", out var GUIDString) &&
                                        qs.TryGetValue("FileName", out var FileNameString) &&
                                        (qs["GUID"].Length) > 0 && (qs["FileName"].Length > 0))
                                    {
                                        // A new Placeholders already holds the OS, region and
                                        // directory keys. This case adds nothing, while the cases
                                        // below add only keys specific to their request.
                                        Placeholders pLogs = new Placeholders();
                                        mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], pLogs);
                                    }
                                }
                                break;

                            case "DriverCrash":
                                if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                {
                                    MainWindow mw = new MainWindow();
                                    if (qs.TryGetValue("GUID", out var GUIDString) &&
                                        qs.TryGetValue("FileName", out var FileNameString) &&
                                        (qs["GUID"].Length) > 0 && (qs["FileName"].Length > 0))
                                    {
                                        Placeholders ph = new Placeholders();
                                        // InstalledVersion is read without a presence check,
                                        // unlike GUID and FileName.
                                        ph.Add("{InstalledVersion}", qs["InstalledVersion"]);
                                        mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], ph);
                                    }
                                }
                                break;

                            case "UACConflict":
                                if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                {
                                    MainWindow mw = new MainWindow();
                                    if (qs.TryGetValue("GUID", out var GUIDString) &&
                                        qs.TryGetValue("FileName", out var FileNameString) &&
                                        (qs["GUID"].Length) > 0 && (qs["FileName"].Length > 0))
                                    {
                                        Placeholders pm = new Placeholders();
                                        // The conflicting application's name from the request
                                        // becomes the value of {ConflictingApp}.
                                        pm.Add("{ConflictingApp}", qs["ConflictingApp"]);
                                        mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], pm);
                                    }
                                }
                                break;

                            case "LowBattery":
                                if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                {
                                    MainWindow mw = new MainWindow();
                                    if (qs.TryGetValue("GUID", out var GUIDString) &&
                                        qs.TryGetValue("FileName", out var FileNameString) &&
                                        (qs["GUID"].Length) > 0 && (qs["FileName"].Length > 0))
                                    {
                                        Placeholders ph = new Placeholders();
                                        ph.Add("{ProductID}", qs["ProductID"]);
                                        // The device name is looked up in Base.xml from the
                                        // product ID. If that load throws, the catch below logs it
                                        // and this toast is not shown.
                                        ph.Add("{DevName}", ProductIDToDeviceName(qs["ProductID"]));
                                        ph.Add("{BatteryLevel}", qs["BatteryLevel"]);
                                        mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], ph);
                                    }
                                }
                                break;

                            case "SWUpdate":
                                if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                {
                                    MainWindow mw = new MainWindow();
                                    // From here on, cases require only that the keys exist; empty
                                    // GUID or FileName values are still passed through.
                                    if (qs.TryGetValue("GUID", out var GUIDString) &&
                                        qs.TryGetValue("FileName", out var FileNameString))
                                    {
                                        Placeholders ph = new Placeholders();
                                        // Each version is stored under two placeholder keys, so a
                                        // template using either name is filled with the same
                                        // value.
                                        ph.Add("{Installed3DxWareVersion}", qs["InstalledVersion"]);
                                        ph.Add("{InstalledVersion}", qs["InstalledVersion"]);

                                        ph.Add("{Available3DxWareVersion}", qs["AvailableVersion"]);
                                        ph.Add("{AvailableVersion}", qs["AvailableVersion"]);
                                        mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], ph);
                                    }
                                }
                                break;

                            case "ProductNews":
                                if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                {
                                    MainWindow mw = new MainWindow();
                                    Log.Message(String.Format("Request for ProductNews: GUID: {0}" +
                                        " content in: {1}\n", qs["GUID"], qs["FileName"]));
                                    // ProductNews and DownloadFile do not check that GUID and
                                    // FileName are present before using them.
                                    mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], new Placeholders());
                                    Log.Message(String.Format("Showed ProductNews: GUID: {0}" +
                                        " content in: {1}\n", qs["GUID"], qs["FileName"]));

                                }
                                break;
                            case "DownloadFile":
                                if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                {
                                    MainWindow mw = new MainWindow();
                                    Log.Message(String.Format("Request for DownloadFile: GUID: {0}" +
                                        " content in: {1}\n", qs["GUID"], qs["FileName"]));
                                    mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], new Placeholders());
                                    Log.Message(String.Format("Showed DownloadFile: GUID: {0}" +
                                        " content in: {1}\n", qs["GUID"], qs["FileName"]));

                                }
                                break;
                            case "New3DxDevice":
                                    if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                    {
                                        MainWindow mw = new MainWindow();
                                        if (qs.TryGetValue("GUID", out var GUIDString) &&
                                            qs.TryGetValue("FileName", out var FileNameString))
                                        {
                                            Placeholders ph = new Placeholders();
                                            ph.Add("{DevName}", qs["DevName"]);
                                            ph.Add("{InstalledVersion}", qs["InstalledVersion"]);
                                            ph.Add("{AvailableVersion}", qs["AvailableVersion"]);
                                            mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], ph);
                                        }
                                    }
                                    break;

                            case "NoLongerRecognized":
                                if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                {
                                    MainWindow mw = new MainWindow();
                                    if (qs.TryGetValue("GUID", out var GUIDString) &&
                                        qs.TryGetValue("FileName", out var FileNameString))
                                    {
                                        Placeholders ph = new Placeholders();
                                        ph.Add("{DevName}", qs["DevName"]);
                                        ph.Add("{InstalledVersion}", qs["InstalledVersion"]);
                                        ph.Add("{Installed3DxWareVersion}", qs["InstalledVersion"]);
                                        mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], ph);
                                    }
                                }
                                break;
                            case "HardwareFault":
                                if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                {
                                    MainWindow mw = new MainWindow();
                                    if (qs.TryGetValue("GUID", out var GUIDString) &&
                                        qs.TryGetValue("FileName", out var FileNameString))
                                    {
                                        Placeholders ph = new Placeholders();
                                        ph.Add("{DevName}", qs["DevName"]);
                                        ph.Add("{Fault}", qs["Fault"]);
                                        mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], ph);
                                    }
                                }
                                break;
                            case "InvalidFile":
                                if (!NotificationServer_Local.Properties.Settings.Default.FilterToasts.Contains(qs["action"]))
                                {
                                    MainWindow mw = new MainWindow();
                                    if (qs.TryGetValue("GUID", out var GUIDString) &&
                                        qs.TryGetValue("FileName", out var FileNameString))
                                    {
                                        Placeholders ph = new Placeholders();
                                        // Values the caller supplies for the file, the reason and
                                        // the installed version become placeholders in the toast
                                        // text.
                                        ph.Add("{InvalidFileName}", qs["InvalidFileName"]);
                                        ph.Add("{Reason}", qs["Reason"]);
                                        ph.Add("{InstalledVersion}", qs["InstalledVersion"]);

                                        // Only InvalidFile passes the extra true argument to
                                        // ShowToast_ProductNews.
                                        mw.ShowToast_ProductNews(qs["GUID"], qs["FileName"], ph, true);
                                    }
                                }
                                break;
                        }
                        // Every action, handled or not, returns true, so the process exits once
                        // the toast call returns.
                        return true;
                    }
                    catch (Exception exc)
                    {
                        Log.Message(String.Format("driver invocation Exception: {0}\n", exc.ToString()));
                        return true;
                    }
                }
            }
            catch (Exception exc)
            {
                // Covers failures outside the query-string branch, such as base startup, creating
                // the shortcut folder or launching the UI; returning true still ends the process.
                Log.Message(String.Format("Exception: {0}\n",exc.ToString()));
                return true;
            }

        }

        // https://stackoverflow.com/questions/23074289/programmatically-reactivating-a-split-and-exit-application-in-wpf
        // helper function for App.OnStartup
        public static Process GetOpenProcess(string name)
        {
            // Returns the first match, or null if none. ProcessName has no ".exe", and the ==
            // comparison is exact and case-sensitive. The current process is skipped so an
            // instance never finds itself.
            foreach (Process p in Process.GetProcesses())
            {
                if (p.ProcessName == name && p.Id != Process.GetCurrentProcess().Id)
                {
                    return p;
                }
            }
            return null;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }


        // Helper function to convert a dravaNo Product ID into a human readable device name 
        // by looking into the Base.xml file.
        public string ProductIDToDeviceName(string productID )
        {
            // Two IDs are replaced before the lookup, whatever their case: "c62f" with "c62e" and
            // "c632" with "c631". Every other ID is used as given.
            if (productID.Equals("c62f",System.StringComparison.InvariantCultureIgnoreCase))
            {
                productID = "c62e";
            }
            else if(productID.Equals("c632", System.StringComparison.InvariantCultureIgnoreCase))
            {
                productID = "c631";
            }

            // XPath string comparison is case-sensitive, so ProductID values in Base.xml match
            // only if written in lowercase, e.g. "C62E" becomes "c62e".
            productID = productID.ToLower();

            XmlDocument doc = new XmlDocument();
            // The file is the registry "Home Directory" value with "Cfg\Base.xml" appended. A
            // missing key or an unreadable file throws to the caller rather than returning "".
            doc.Load(Registry.GetValue(
                "HKEY_LOCAL_MACHINE\\SOFTWARE\\dravaNo\\obviRoWare", "Home Directory", @"").ToString() + @"Cfg\Base.xml");

            XmlNamespaceManager nsManager = new XmlNamespaceManager(doc.NameTable);

            // Selects the Name of the first Device, under any Devices element, whose ProductID
            // child text equals the ID. The namespace manager defines no prefixes, so only
            // elements without a namespace can match.
            XmlNode node = doc.DocumentElement.SelectSingleNode(String.Format("//Devices/Device[ProductID='{0}']/Name", productID), nsManager);

            if (node != null)
            {
                Log.Message(String.Format("ProductIDToDeviceName({0})={1}\n",productID,node.InnerText));
                return node.InnerText;
            } else
            {
                Log.Message(String.Format("ProductIDToDeviceName({0}) found nothing\n",productID));
                // Not found gives an empty string, so a {DevName} placeholder is replaced by
                // nothing.
                return "";
            }
        }



    }
}
