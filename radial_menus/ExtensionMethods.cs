/*
 * Extension that runs an action on a dispatcher object's own thread: it queues the action
 * asynchronously from other threads and runs it immediately otherwise.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace radial_menus
{
    public static class ExtensionMethods
    {
        public static void InvokeIfRequired<T>(this T c, Action<T> action) where T : DispatcherObject
        {
            if (!c.CheckAccess())
            {
                c.Dispatcher.BeginInvoke(new Action(() => action(c)), null);
            }
            else
            {
                action(c);
            }
        }
    }
}
