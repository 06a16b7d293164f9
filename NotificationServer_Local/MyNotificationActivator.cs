using System;
using System.Runtime.InteropServices;
using System.Windows;
using DesktopNotifications;
using Microsoft.QueryStringDotNET;

namespace NotificationServer_Local
{
    /// <summary>
    /// Activated (in a process started with -ToastActivated) when a toast or one of its buttons
    /// is clicked. Its Guid is stored in the start menu shortcut.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("2A1B7C5E-8F3D-4E6A-9B0C-5D7E1F2A3B4C")]
    public class MyNotificationActivator : NotificationActivator
    {
        /// <summary>
        /// The buttons carry action=dismiss or action=&lt;activation name&gt;, with the toast's tag
        /// and group. The toast is already gone, so the choice is logged; then this process ends.
        /// </summary>
        public override void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId)
        {
            QueryString args = QueryString.Parse(arguments ?? "");
            string action, tag, group;
            args.TryGetValue("action", out action);
            args.TryGetValue("tag", out tag);
            args.TryGetValue("group", out group);

            if (action == "dismiss")
            {
                Log.Message(String.Format("Toast {0} ({1}) dismissed\n", tag, group));
            }
            else
            {
                Log.Message(String.Format("Toast {0} ({1}) activated: {2}\n", tag, group, action));
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(() => Application.Current.Shutdown()));
        }
    }
}
