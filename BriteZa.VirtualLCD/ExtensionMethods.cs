/*
 * Helpers shared by the windows: one runs an action on a window's own dispatcher thread, and one
 * closes every panel in a map keyed by product id and then empties the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BriteZa.VirtualLCD
{
    public static class ExtensionMethods
    {
        public static void InvokeIfRequired<T>(this T d, Action<T> action) where T : Window
        {
            if (!d.CheckAccess())
            {
                // From another thread the action is only queued and runs later, so this call
                // returns before the action finishes, and its exceptions are not thrown back here.
                d.Dispatcher.BeginInvoke(new Action(() => action(d)));
            }
            else
            {
                action(d);
            }
        }

        public static void CloseAll<T>(this T d) where T : Dictionary<int, HeadUpDisplay>
        {
            if (d == null) return;
            // The keys are copied first because the loop writes null into the dictionary, and that
            // write would break a live enumeration of its keys.
            foreach (var key in d.Keys.ToList())
            {
                try
                {
                    HeadUpDisplay hud = d[key];
                    d[key] = null;
                    if (hud != null) hud.Close();
                    hud = null;
                }
                catch { }
            }
            d.Clear();
        }
    }
}
