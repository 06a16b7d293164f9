// Stand-in for the Windows toast runtime (Windows.UI.Notifications, Windows.Data.Xml.Dom), which
// only Windows has. Nothing pops up: the notifier writes each shown or hidden toast's XML to
// the program's log, <LocalApplicationData>/dravaNo/obviRoWare/<process name>.log.
using System;
using System.Diagnostics;
using System.IO;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Data.Xml.Dom
{
    public class XmlDocument
    {
        private readonly System.Xml.XmlDocument document = new System.Xml.XmlDocument();

        public void LoadXml(string xml)
        {
            document.LoadXml(xml);
        }

        public string GetXml()
        {
            return document.OuterXml;
        }
    }
}

namespace Windows.UI.Notifications
{
    public enum ToastDismissalReason
    {
        UserCanceled = 0,
        ApplicationHidden = 1,
        TimedOut = 2,
    }

    public class ToastDismissedEventArgs
    {
        public ToastDismissalReason Reason { get; internal set; }
    }

    public class ToastNotification
    {
        public ToastNotification(Windows.Data.Xml.Dom.XmlDocument content)
        {
            Content = content;
        }

        public Windows.Data.Xml.Dom.XmlDocument Content { get; private set; }
        public string Tag { get; set; }
        public string Group { get; set; }

        public event Windows.Foundation.TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;

        internal void RaiseDismissed(ToastDismissalReason reason)
        {
            var handler = Dismissed;
            if (handler != null)
                handler(this, new ToastDismissedEventArgs { Reason = reason });
        }
    }

    public class ToastNotifier
    {
        private readonly string applicationId;

        internal ToastNotifier(string applicationId)
        {
            this.applicationId = applicationId;
        }

        /// <summary>
        /// Show never raises Dismissed in this stub, so a shown toast stays until Hide; Windows
        /// displays the toast and raises Dismissed with UserCanceled or TimedOut when it leaves the
        /// screen.
        /// </summary>
        public void Show(ToastNotification notification)
        {
            Write("shown", notification);
        }

        public void Hide(ToastNotification notification)
        {
            Write("hidden", notification);
            notification.RaiseDismissed(ToastDismissalReason.ApplicationHidden);
        }

        private void Write(string what, ToastNotification notification)
        {
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "dravaNo", "obviRoWare", Process.GetCurrentProcess().ProcessName + ".log");
            Directory.CreateDirectory(Path.GetDirectoryName(log));
            File.AppendAllText(log, string.Format("{0} ({1}): toast {2} for {3}, tag {4}, group {5}: {6}{7}",
                DateTime.Now, Process.GetCurrentProcess().Id, what, applicationId, notification.Tag, notification.Group,
                notification.Content.GetXml(), Environment.NewLine));
        }
    }

    public static class ToastNotificationManager
    {
        public static ToastNotifier CreateToastNotifier()
        {
            // The parameterless overload logs the process name as the application ID; Windows
            // binds the notifier to the calling app's own identity instead.
            return new ToastNotifier(Process.GetCurrentProcess().ProcessName);
        }

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }
}
