// Stand-in for the desktop toast helper (DesktopNotificationManagerCompat and its activator base
// class). There is no COM here: the registration is written to the registry as on Windows, toasts
// go to the Windows.UI.Notifications stand-in, and a click is played from the command line.
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace DesktopNotifications
{
    public static class DesktopNotificationManagerCompat
    {
        private static string aumid;
        private static Type activator;

        /// <summary>Records the AUMID and registers the activator's class as a local server started with -ToastActivated.</summary>
        public static void RegisterAumidAndComServer<T>(string aumid) where T : NotificationActivator
        {
            DesktopNotificationManagerCompat.aumid = aumid;
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID\{" + typeof(T).GUID + @"}\LocalServer32", null,
                "\"" + Process.GetCurrentProcess().MainModule.FileName + "\" -ToastActivated");
        }

        /// <summary>Registers the activator. In the toast host's place, a start with -ToastActivated followed by a
        /// clicked toast's arguments (as the host would pass them) activates a new T with them.</summary>
        public static void RegisterActivator<T>() where T : NotificationActivator, new()
        {
            activator = typeof(T);
            string[] args = Environment.GetCommandLineArgs();
            int i = Array.IndexOf(args, "-ToastActivated");
            if (i > 0 && i + 1 < args.Length)
                new T().OnActivated(args[i + 1], new NotificationUserInput(), aumid);
        }

        /// <summary>True when the installer has registered the activator machine-wide (and made the shortcut).</summary>
        public static bool InstallerRegistersCOM
        {
            get
            {
                return activator != null && Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\CLSID\{" + activator.GUID + @"}\LocalServer32", null, null) != null;
            }
        }

        public static Windows.UI.Notifications.ToastNotifier CreateToastNotifier()
        {
            if (aumid == null)
                throw new InvalidOperationException("RegisterAumidAndComServer must be called first.");
            return Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier(aumid);
        }

        /// <summary>No toast host here fetches web images, so the program downloads them itself.</summary>
        public static bool CanUseHttpImages
        {
            get { return false; }
        }
    }

    /// <summary>Base of the class the toast host activates when a toast or one of its buttons is clicked.</summary>
    public abstract class NotificationActivator
    {
        public abstract void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId);
    }

    /// <summary>The values of a toast's input fields; the program's toasts have none.</summary>
    public class NotificationUserInput
    {
    }
}
