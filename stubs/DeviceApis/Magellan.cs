// Stand-in for the 6-axis input device driver API (namespace _3Dx). No device is attached:
// InitDevice remembers the window, and when the environment variable MAGELLAN_EVENTS names a
// text file, its events are replayed to that window as device messages, one line an event:
//   motion X Y Z A B C   (six axis values)
//   button N
//   zero
//   wait MS              (pause before the next line)
// MAGELLAN_DEVICE (0-4, default 0) picks the device type reported.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace _3Dx
{
    public static class Magellan
    {
        public enum MagellanEventTypes { MotionEvent, ButtonPressEvent, ZeroEvent }

        /// <summary>What the page teaches: the tab index plus one.</summary>
        public enum MotionData { Start = 1, PanUD, PanLR, Zoom, RotY, RotX, RotZ, AllActive, Finish }

        public enum DeviceType { SpaceBall, SpaceMouse, CadMan, Traveler, SpacePilot, none = -1 }

        public struct MagellanEvent
        {
            public MagellanEventTypes EventType;
            public int XData, YData, ZData, AData, BData, CData;
        }

        /// <summary>The device message: WM_APP + 0x3D.</summary>
        public const int WM_MAGELLAN = 0x8000 + 0x3D;

        /// <summary>The model's 4x4 transform, column-major, as the renderer takes it.</summary>
        public static double[] mathFrame = Identity();

        private static readonly Queue<MagellanEvent> pending = new Queue<MagellanEvent>();
        private static MotionData allowed = MotionData.AllActive;
        private static IntPtr window;

        public static uint InitDevice(string title, uint hwnd)
        {
            window = (IntPtr)hwnd;
            string file = Environment.GetEnvironmentVariable("MAGELLAN_EVENTS");
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
            {
                string[] lines = File.ReadAllLines(file);
                IntPtr target = window;
                new Thread(() => Replay(lines, target)) { IsBackground = true }.Start();
            }
            return 1;
        }

        public static void CloseDevice()
        {
            window = IntPtr.Zero;
        }

        public static DeviceType GetDeviceType()
        {
            int type;
            return int.TryParse(Environment.GetEnvironmentVariable("MAGELLAN_DEVICE"), out type) && type >= 0 && type <= 4
                ? (DeviceType)type : DeviceType.SpaceBall;
        }

        public static void SetWindowSize(int width, int height)
        {
        }

        public static void SetAllowedMotion(MotionData motion)
        {
            allowed = motion;
        }

        public static void ResetView()
        {
            mathFrame = Identity();
        }

        /// <summary>True for a device message, whose event is copied into e.</summary>
        public static bool GetDeviceMessage(ref Message m, ref MagellanEvent e)
        {
            if (m.Msg != WM_MAGELLAN)
                return false;
            lock (pending)
            {
                if (pending.Count == 0)
                    return false;
                e = pending.Dequeue();
            }
            return true;
        }

        /// <summary>Moves the model by the event's axes that the current page allows.</summary>
        public static void UpdateTransformMatrix(MagellanEvent e)
        {
            if (e.EventType != MagellanEventTypes.MotionEvent)
                return;
            const double move = 0.0005, turn = 0.00005;
            double[] frame = (double[])mathFrame.Clone();
            frame[12] += Allowed(MotionData.PanLR) ? e.XData * move : 0;
            frame[13] += Allowed(MotionData.PanUD) ? e.YData * move : 0;
            frame[14] += Allowed(MotionData.Zoom) ? e.ZData * move : 0;
            if (Allowed(MotionData.RotX)) frame = Rotate(frame, 1, 2, e.AData * turn);
            if (Allowed(MotionData.RotY)) frame = Rotate(frame, 2, 0, e.BData * turn);
            if (Allowed(MotionData.RotZ)) frame = Rotate(frame, 0, 1, e.CData * turn);
            mathFrame = frame;
        }

        private static bool Allowed(MotionData axis)
        {
            return allowed == axis || allowed == MotionData.AllActive;
        }

        private static double[] Identity()
        {
            return new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        }

        /// <summary>Rotates the frame's axes in the plane of axes a and b by angle radians.</summary>
        private static double[] Rotate(double[] frame, int a, int b, double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            for (int column = 0; column < 3; column++)
            {
                double x = frame[column * 4 + a], y = frame[column * 4 + b];
                frame[column * 4 + a] = c * x - s * y;
                frame[column * 4 + b] = s * x + c * y;
            }
            return frame;
        }

        /// <summary>Replays the lines to the window until the device is closed or opened on another window.</summary>
        private static void Replay(string[] lines, IntPtr target)
        {
            foreach (string line in lines)
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (window != target)
                    return;
                if (words.Length == 0)
                    continue;
                var e = new MagellanEvent();
                switch (words[0])
                {
                    case "wait":
                        Thread.Sleep(int.Parse(words[1]));
                        continue;
                    case "motion":
                        e.EventType = MagellanEventTypes.MotionEvent;
                        e.XData = int.Parse(words[1]); e.YData = int.Parse(words[2]); e.ZData = int.Parse(words[3]);
                        e.AData = int.Parse(words[4]); e.BData = int.Parse(words[5]); e.CData = int.Parse(words[6]);
                        break;
                    case "button":
                        e.EventType = MagellanEventTypes.ButtonPressEvent;
                        break;
                    case "zero":
                        e.EventType = MagellanEventTypes.ZeroEvent;
                        break;
                    default:
                        continue;
                }
                lock (pending)
                    pending.Enqueue(e);
                try
                {
                    Post(target);
                }
                catch (Exception)
                {
                    return; // the window is gone
                }
                Thread.Sleep(10);
            }
        }

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessageWin32(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Posts the device message as a driver does: through user32, or Mono's own window system.</summary>
        private static void Post(IntPtr hwnd)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                PostMessageWin32(hwnd, WM_MAGELLAN, IntPtr.Zero, IntPtr.Zero);
                return;
            }
            Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null,
                new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
                .Invoke(null, new object[] { hwnd, Enum.ToObject(msg, WM_MAGELLAN), IntPtr.Zero, IntPtr.Zero });
        }
    }

    /// <summary>The device library's session.</summary>
    public static class BriteZa
    {
        /// <summary>Ends the device session: no more events reach the window.</summary>
        public static void SiTerminate()
        {
            Magellan.CloseDevice();
        }
    }
}
