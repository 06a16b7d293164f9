// Stand-in for the Windows device stack and the wireless receivers of _dorbeTo (compiled into
// that program off Windows, in place of its Win32 imports; see NativeMethods.Bus.cs). It simulates
// a bus of receivers read from the scenario file named by DORBETO_SCENARIO, one statement a line:
//   receiver UR|SMW|SMPW VERSION [slots N] [error]   a receiver (UR: universal, 5 slots unless said)
//   paired TYPE SERIAL                                a device paired to the last receiver
//   waiting TYPE SERIAL                               a device that pairs with the last receiver in pairing mode
//   cable TYPE                                        a device connected by cable
//   at MS plug UR|SMW|SMPW VERSION                    another receiver is plugged in MS after start
//   at MS unplug [UR|SMW|SMPW]                        the first (matching) receiver is unplugged
//   firmware VERSION                                  (read by the devupdate stand-in)
// TYPE is a DeviceType name (SMW, SMPW, Euclid, CMW, ...). The receivers answer the feature reports
// of ReceiverInfo, send pairing (0x17, 0x1B) and movement (0x01) packets, and drop off and come
// back, with device-change messages to the registered window, when a slot is freed, a device
// pairs, or they switch to DFU mode and are flashed (the devupdate stand-in leaves
// "<scenario>.flashed" with the new version).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace _dorbeTo
{
    internal static class ReceiverBus
    {
        internal class Receiver
        {
            public int Pid;
            public ushort Version;
            public bool Error;
            public string Serial;
            public DeviceInfo[] Slots;
            public List<DeviceInfo> Waiting = new List<DeviceInfo>();
            public bool Present;
            public bool InDfu;
            public bool IsUR { get { return Pid == (int)ReceiverType.UR; } }
        }

        internal class Interface
        {
            public string Path;
            public uint DevInst;
            public Receiver Owner;
            public int Slot = -1;
            public bool Usb;
            public string InstanceId
            {
                get
                {
                    string p = Path.ToUpperInvariant();
                    int last = p.LastIndexOf('\\') + 1;
                    return p.Substring(last, p.LastIndexOf('#') - last).Replace('#', '\\');
                }
            }
        }

        internal class HidFile
        {
            public Interface Interface;
            public readonly BlockingCollection<byte[]> Packets = new BlockingCollection<byte[]>();
            public int LastLength;
        }

        private static readonly object sync = new object();
        private static readonly List<Receiver> receivers = new List<Receiver>();
        private static readonly List<Interface> present = new List<Interface>();
        private static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        private static string scenario;
        private static int generation;
        /// <summary>
        /// Handles are plain counters starting at 0x100 that are never reused. They mean something
        /// only to Get and Close here and are not kernel handles.
        /// </summary>
        private static int nextHandle = 0x100, nextInst = 1;
        internal static IntPtr NotifyWindow;
        private static System.Threading.Timer movement;

        static ReceiverBus()
        {
            movement = new System.Threading.Timer(_ => Move(), null, 250, 250);
            Load(Environment.GetEnvironmentVariable("DORBETO_SCENARIO"));
        }

        /// <summary>Lays out the bus of the scenario file anew.</summary>
        internal static void Load(string file)
        {
            lock (sync)
            {
                scenario = file;
                generation++;
                receivers.Clear();
                present.Clear();
            }
            if (string.IsNullOrEmpty(scenario) || !File.Exists(scenario))
                return;
            Receiver last = null;
            foreach (string line in File.ReadAllLines(scenario))
            {
                string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length < 2)
                    continue;
                switch (w[0])
                {
                    case "receiver":
                        last = NewReceiver(w, 1);
                        Attach(last, false);
                        break;
                    case "paired":
                        last.Slots[Array.IndexOf(last.Slots, null)] = new DeviceInfo(Type(w[1]), w[2]);
                        break;
                    case "waiting":
                        last.Waiting.Add(new DeviceInfo(Type(w[1]), w[2]));
                        break;
                    case "cable":
                        Add(new Interface { Path = HidPath((int)Type(w[1]), "MI_00", "8&" + (0x3000 + nextInst).ToString("X") + "&0&0000") }, false);
                        break;
                    case "at":
                        string[] statement = w;
                        int current = generation;
                        After(int.Parse(w[1]), () => { if (current == generation) At(statement); });
                        break;
                }
            }
        }

        private static DeviceType Type(string name)
        {
            return (DeviceType)Enum.Parse(typeof(DeviceType), name);
        }

        private static Receiver NewReceiver(string[] w, int at)
        {
            var r = new Receiver { Pid = (int)Enum.Parse(typeof(ReceiverType), w[at]), Version = Bcd(w[at + 1]), Serial = (0x1A2B + receivers.Count).ToString("X") };
            int slots = w.Length > at + 3 && w[at + 2] == "slots" ? int.Parse(w[at + 3]) : (r.IsUR ? 5 : 1);
            r.Slots = new DeviceInfo[slots];
            r.Error = w.Contains("error");
            lock (sync)
                receivers.Add(r);
            return r;
        }

        internal static ushort Bcd(string version)
        {
            string[] parts = version.Split('.');
            return (ushort)((Convert.ToInt32(parts[0], 16) << 8) | Convert.ToInt32(parts[1], 16));
        }

        private static void At(string[] w)
        {
            if (w[2] == "plug")
            {
                Attach(NewReceiver(w, 3), true);
                return;
            }
            Receiver r;
            lock (sync)
                r = receivers.FirstOrDefault(x => x.Present && (w.Length < 4 || x.Pid == (int)Enum.Parse(typeof(ReceiverType), w[3])));
            if (r != null)
                Detach(r);
        }

        private static string HidPath(int pid, string mi, string instance)
        {
            return string.Format(@"\\?\hid#vid_256f&pid_{0:x4}&{1}#{2}#{{{3}}}", pid, mi.ToLowerInvariant(), instance.ToLowerInvariant(), NativeMethods.HidGuid);
        }

        /// <summary>The receiver's interfaces: its own, and for a universal receiver one (two for a mouse) per paired slot.</summary>
        private static IEnumerable<Interface> Interfaces(Receiver r)
        {
            if (r.InDfu)
            {
                yield return new Interface { Owner = r, Usb = true, Path = string.Format(@"\\?\usb#vid_256f&pid_c653#{0}#{{{1}}}", r.Serial.ToLowerInvariant(), NativeMethods.UsbGuid) };
                yield break;
            }
            if (!r.IsUR)
            {
                yield return new Interface { Owner = r, Path = HidPath(r.Pid, "MI_00", "7&" + r.Serial + "&0&0000") };
                yield break;
            }
            yield return new Interface { Owner = r, Path = HidPath(r.Pid, "MI_04&COL03", "7&" + r.Serial + "&0&0002") };
            for (int s = 0; s < r.Slots.Length; s++)
            {
                if (r.Slots[s] == null)
                    continue;
                yield return new Interface { Owner = r, Slot = s, Path = HidPath(r.Pid, "MI_0" + s + "&COL02", "7&" + r.Serial + s + "&0&0001") };
                if (r.Slots[s].IsMouse)
                    yield return new Interface { Owner = r, Slot = s, Path = HidPath(r.Pid, "MI_0" + s + "&COL01", "7&" + r.Serial + s + "&0&0000") };
            }
        }

        private static void Attach(Receiver r, bool notify)
        {
            r.Present = true;
            foreach (var i in Interfaces(r))
                Add(i, notify);
        }

        private static void Detach(Receiver r)
        {
            r.Present = false;
            List<Interface> gone;
            lock (sync)
            {
                gone = present.Where(i => i.Owner == r).ToList();
                present.RemoveAll(gone.Contains);
                // Open files of an unplugged interface stop getting packets, and a read pending on
                // them ends with zero bytes. The handles themselves stay in the table until they
                // are closed.
                foreach (HidFile f in handles.Values.OfType<HidFile>().Where(f => gone.Contains(f.Interface)))
                    f.Packets.CompleteAdding();
            }
            foreach (var i in gone)
                Notify(i, false);
        }

        private static void Add(Interface i, bool notify)
        {
            lock (sync)
            {
                i.DevInst = (uint)nextInst++;
                present.Add(i);
            }
            if (notify)
                Notify(i, true);
        }

        /// <summary>The receiver drops off the bus and comes back, as it does after a change of its pairings.</summary>
        private static void Reenumerate(Receiver r)
        {
            Detach(r);
            After(600, () => Attach(r, true));
        }

        private static void After(int ms, Action action)
        {
            new Thread(() => { Thread.Sleep(ms); action(); }) { IsBackground = true }.Start();
        }

        /// <summary>Posts WM_DEVICECHANGE for the interface to the window that registered for notifications.</summary>
        private static void Notify(Interface i, bool arrival)
        {
            if (NotifyWindow == IntPtr.Zero)
                return;
            var info = new NativeMethods.DEV_BROADCAST_DEVICEINTERFACE
            {
                dbcc_devicetype = NativeMethods.DBT_DEVTYP_DEVICEINTERFACE,
                dbcc_classguid = i.Usb ? NativeMethods.UsbGuid : NativeMethods.HidGuid,
                dbcc_name = i.Path,
            };
            info.dbcc_size = (uint)Marshal.SizeOf(info);
            IntPtr lParam = Marshal.AllocHGlobal((int)info.dbcc_size);
            Marshal.StructureToPtr(info, lParam, false);
            // There is no Win32 message queue here, so the message is posted through the internal
            // XplatUI.PostMessage of the Windows Forms assembly, found by reflection. 0x0219 is
            // WM_DEVICECHANGE, 0x8000 is DBT_DEVICEARRIVAL and 0x8004 is DBT_DEVICEREMOVECOMPLETE.
            Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
            xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null,
                new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
                .Invoke(null, new object[] { NotifyWindow, Enum.ToObject(msg, 0x0219), (IntPtr)(arrival ? 0x8000 : 0x8004), lParam });
        }

        /// <summary>Paired devices are being moved: movement packets to every reader of their interfaces.</summary>
        private static void Move()
        {
            // No real device moves. Every 250 ms the timer builds a 13-byte 0x01 packet with x
            // between 0 and 300, following the absolute sine of the tick count, and y as its
            // negative. The packet goes to every open reader of a paired slot, or of a
            // non-universal receiver with a device in slot 0.
            short value = (short)(300 * Math.Abs(Math.Sin(Environment.TickCount / 500.0)));
            byte[] packet = new byte[13];
            packet[0] = 0x01;
            BitConverter.GetBytes(value).CopyTo(packet, 1);
            BitConverter.GetBytes((short)-value).CopyTo(packet, 5);
            lock (sync)
                foreach (HidFile f in handles.Values.OfType<HidFile>())
                    if (!f.Packets.IsAddingCompleted && (f.Interface.Slot >= 0 || (!f.Interface.Owner.IsUR && f.Interface.Owner.Slots[0] != null)))
                        f.Packets.Add(packet);
        }

        internal static IntPtr NewHandle(object o)
        {
            lock (sync)
            {
                var h = (IntPtr)nextHandle++;
                handles[h] = o;
                return h;
            }
        }

        internal static T Get<T>(IntPtr h) where T : class
        {
            lock (sync)
            {
                object o;
                return handles.TryGetValue(h, out o) ? o as T : null;
            }
        }

        internal static void Close(IntPtr h)
        {
            lock (sync)
            {
                object o;
                if (handles.TryGetValue(h, out o))
                {
                    handles.Remove(h);
                    (o as HidFile)?.Packets.CompleteAdding();
                }
            }
        }

        internal static List<Interface> Snapshot(bool usb)
        {
            lock (sync)
                return present.Where(i => i.Usb == usb).ToList();
        }

        internal static Interface Find(Func<Interface, bool> match)
        {
            lock (sync)
                return present.FirstOrDefault(match);
        }

        /// <summary>Answers the receiver's feature reports (layout in ReceiverInfo).</summary>
        internal static bool GetFeature(HidFile f, byte[] report)
        {
            Receiver r = f?.Interface.Owner;
            if (r == null || f.Interface.Slot >= 0 || f.Packets.IsAddingCompleted)
                return false;
            if (report[0] == 0x20)
            {
                report[1] = (byte)r.Version;
                report[2] = (byte)(r.Version >> 8);
                report[3] = (byte)r.Slots.Length;
                report[4] = (byte)(r.Error ? 1 : 0);
                return true;
            }
            if (report[0] == 0x21 && report[1] < r.Slots.Length)
            {
                DeviceInfo d = r.Slots[report[1]];
                Array.Clear(report, 2, report.Length - 2);
                if (d != null)
                {
                    BitConverter.GetBytes((ushort)d.Type).CopyTo(report, 2);
                    System.Text.Encoding.ASCII.GetBytes(d.SerialNumber, 0, Math.Min(d.SerialNumber.Length, report.Length - 4), report, 4);
                }
                return true;
            }
            return false;
        }

        /// <summary>Carries out the receiver's commands: free a slot, set the pairing mode, switch to DFU mode.</summary>
        internal static bool SetFeature(HidFile f, byte[] report)
        {
            Receiver r = f?.Interface.Owner;
            if (r == null || f.Interface.Slot >= 0 || f.Packets.IsAddingCompleted)
                return false;
            switch (report[0])
            {
                case 0x30:
                    r.Slots[report[1]] = null;
                    After(100, () => Reenumerate(r));
                    return true;
                case 0x31:
                    DeviceInfo device = r.Waiting.FirstOrDefault(d => Pairs((global::EuclidControl.PairingMode)report[1], d.Type));
                    if (device != null)
                        After(1500, () => Pair(r, device, f));
                    return true;
                case 0x32:
                    After(100, () => Dfu(r));
                    return true;
            }
            return false;
        }

        private static bool Pairs(global::EuclidControl.PairingMode mode, DeviceType type)
        {
            switch (mode)
            {
                case global::EuclidControl.PairingMode.SMWOnly: return type == DeviceType.SMW;
                case global::EuclidControl.PairingMode.SMPWOnly: return type == DeviceType.SMPW;
                case global::EuclidControl.PairingMode.EuclidOnly: return DeviceInfo.IsMouseType(type);
            }
            return false;
        }

        private static void Pair(Receiver r, DeviceInfo device, HidFile f)
        {
            int slot = Array.IndexOf(r.Slots, null);
            if (!r.Waiting.Remove(device) || (r.IsUR && slot < 0))
                return;
            r.Slots[r.IsUR ? slot : 0] = device;
            if (r.IsUR)
            {
                Reenumerate(r);
                return;
            }
            lock (sync)
                foreach (HidFile reader in handles.Values.OfType<HidFile>().Where(h => h.Interface.Owner == r && !h.Packets.IsAddingCompleted))
                {
                    reader.Packets.Add(new byte[] { 0x17, 1 });
                    reader.Packets.Add(new byte[] { 0x1B, 1 });
                }
        }

        /// <summary>The receiver comes back as its DFU device, and returns with the new version once flashed.</summary>
        private static void Dfu(Receiver r)
        {
            Detach(r);
            r.InDfu = true;
            Attach(r, true);
            string flashed = scenario + ".flashed";
            new Thread(() =>
            {
                // Flashing is simulated by polling every 200 ms for the ".flashed" file beside the
                // scenario. Until that file appears, the receiver stays in DFU mode.
                while (!File.Exists(flashed))
                    Thread.Sleep(200);
                Thread.Sleep(200);
                r.Version = Bcd(File.ReadAllText(flashed).Trim());
                File.Delete(flashed);
                Detach(r);
                r.InDfu = false;
                After(500, () => Attach(r, true));
            }) { IsBackground = true }.Start();
        }
    }
}
