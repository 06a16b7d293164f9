// Stand-in for the Win32 calls of _dorbeTo (kernel32, hid, user32, setupapi, cfgmgr32), compiled
// in place of NativeMethods.Win32.cs off Windows. They work on the simulated bus of ReceiverBus.cs.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace _dorbeTo
{
    internal static partial class NativeMethods
    {
        public static IntPtr CreateEvent(IntPtr attributes, bool manualReset, bool initialState, string name)
        {
            // Attributes and name are ignored, so every event is unnamed and local to this
            // process, unlike Win32 CreateEvent, which can create or open a named event shared
            // with other processes.
            return ReceiverBus.NewHandle(manualReset ? (EventWaitHandle)new ManualResetEvent(initialState) : new AutoResetEvent(initialState));
        }

        public static bool SetEvent(IntPtr handle)
        {
            var e = ReceiverBus.Get<EventWaitHandle>(handle);
            return e != null && e.Set();
        }

        public static bool CloseHandle(IntPtr handle)
        {
            // Returns true even for a handle this class does not know, where Win32 CloseHandle
            // fails on an invalid handle.
            ReceiverBus.Close(handle);
            return true;
        }

        public static IntPtr CreateFile(string fileName, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template)
        {
            var i = ReceiverBus.Find(x => x.Path.Equals(fileName, StringComparison.OrdinalIgnoreCase));
            return i == null ? new IntPtr(-1) : ReceiverBus.NewHandle(new ReceiverBus.HidFile { Interface = i });
        }

        /// <summary>An overlapped read: the next packet is copied and the OVERLAPPED's event set when it comes.</summary>
        public static bool ReadFile(IntPtr file, IntPtr buffer, uint toRead, out uint read, IntPtr overlapped)
        {
            read = 0;
            var f = ReceiverBus.Get<ReceiverBus.HidFile>(file);
            // The event comes from the hEvent field of OVERLAPPED. This returns true while the
            // read is still pending, where an overlapped Win32 ReadFile that has not completed
            // returns false with ERROR_IO_PENDING.
            var done = ReceiverBus.Get<EventWaitHandle>(Marshal.ReadIntPtr(overlapped, 2 * IntPtr.Size + 8));
            if (f == null || done == null)
                return false;
            done.Reset();
            Task.Run(() =>
            {
                byte[] packet;
                f.LastLength = 0;
                if (f.Packets.TryTake(out packet, Timeout.Infinite))
                {
                    int n = Math.Min(packet.Length, (int)toRead);
                    Marshal.Copy(packet, 0, buffer, n);
                    f.LastLength = n;
                }
                done.Set();
            });
            return true;
        }

        public static uint WaitForMultipleObjects(uint count, IntPtr handles, bool waitAll, uint milliseconds)
        {
            var waits = Enumerable.Range(0, (int)count).Select(i => ReceiverBus.Get<WaitHandle>(Marshal.ReadIntPtr(handles, i * IntPtr.Size))).ToArray();
            if (waits.Contains(null))
                return 0xFFFFFFFF;
            // waitAll is ignored: this always waits for any one handle to be signalled, unlike
            // Win32 when waitAll is true.
            int index = WaitHandle.WaitAny(waits, milliseconds == uint.MaxValue ? Timeout.Infinite : (int)milliseconds);
            return index == WaitHandle.WaitTimeout ? 0x102u : (uint)index;
        }

        public static bool GetOverlappedResult(IntPtr file, IntPtr overlapped, out uint transferred, bool wait)
        {
            var f = ReceiverBus.Get<ReceiverBus.HidFile>(file);
            // wait and overlapped are ignored, and a completed read of zero bytes is reported as
            // failure, where Win32 succeeds with zero bytes transferred.
            transferred = f == null ? 0 : (uint)f.LastLength;
            return transferred > 0;
        }

        public static bool HidD_GetFeature(IntPtr device, byte[] report, int length)
        {
            return ReceiverBus.GetFeature(ReceiverBus.Get<ReceiverBus.HidFile>(device), report);
        }

        public static bool HidD_SetFeature(IntPtr device, byte[] report, int length)
        {
            return ReceiverBus.SetFeature(ReceiverBus.Get<ReceiverBus.HidFile>(device), report);
        }

        // Raw input: the bus has no mice of its own; movement comes as HID packets.
        public static uint GetRawInputDeviceList(RawInputDeviceList[] list, ref uint count, int size)
        {
            count = 0;
            return 0;
        }

        public static uint GetRawInputDeviceInfo(IntPtr device, uint command, IntPtr data, ref uint size)
        {
            size = 0;
            return 0;
        }

        public static bool RegisterRawInputDevices(RawInputDevice[] devices, uint count, uint size)
        {
            // Accepts the registration without doing anything, so no WM_INPUT messages ever
            // arrive, unlike Win32.
            return true;
        }

        public static uint GetRawInputData(IntPtr rawInput, uint command, IntPtr data, ref uint size, uint headerSize)
        {
            size = 0;
            return 0;
        }

        public static IntPtr RegisterDeviceNotification(IntPtr recipient, ref DEV_BROADCAST_DEVICEINTERFACE filter, uint flags)
        {
            ReceiverBus.NotifyWindow = recipient;
            return ReceiverBus.NewHandle(recipient);
        }

        public static bool UnregisterDeviceNotification(IntPtr handle)
        {
            ReceiverBus.NotifyWindow = IntPtr.Zero;
            ReceiverBus.Close(handle);
            return true;
        }

        public static IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr parent, uint flags)
        {
            return ReceiverBus.NewHandle(ReceiverBus.Snapshot(classGuid == UsbGuid));
        }

        public static bool SetupDiEnumDeviceInterfaces(IntPtr set, IntPtr devInfo, ref Guid classGuid, uint index, out DEVICE_INTERFACE_DATA data)
        {
            data = new DEVICE_INTERFACE_DATA { Size = (uint)Marshal.SizeOf(typeof(DEVICE_INTERFACE_DATA)), InterfaceClassGuid = classGuid, Flags = index };
            var list = ReceiverBus.Get<System.Collections.Generic.List<ReceiverBus.Interface>>(set);
            return list != null && index < list.Count;
        }

        public static bool SetupDiGetDeviceInterfaceDetail(IntPtr set, ref DEVICE_INTERFACE_DATA data, ref SP_DEVICE_INTERFACE_DETAIL_DATA detail, uint size, out uint required, ref SP_DEVINFO_DATA devInfo)
        {
            required = 0;
            var list = ReceiverBus.Get<System.Collections.Generic.List<ReceiverBus.Interface>>(set);
            if (list == null || data.Flags >= list.Count)
                return false;
            detail.DevicePath = list[(int)data.Flags].Path;
            devInfo.DevInst = list[(int)data.Flags].DevInst;
            return true;
        }

        /// <summary>Every interface on the bus has its driver installed (install state 0).</summary>
        public static bool SetupDiGetDeviceRegistryProperty(IntPtr set, ref SP_DEVINFO_DATA devInfo, uint property, out uint regType, byte[] buffer, uint size, out uint required)
        {
            regType = 4;
            required = 4;
            Array.Clear(buffer, 0, buffer.Length);
            return true;
        }

        public static bool SetupDiDestroyDeviceInfoList(IntPtr set)
        {
            ReceiverBus.Close(set);
            return true;
        }

        public static CONFIGRET CM_Get_Device_ID(uint devInst, StringBuilder buffer, uint length, uint flags)
        {
            var i = ReceiverBus.Find(x => x.DevInst == devInst);
            if (i == null)
                return CONFIGRET.CR_NO_SUCH_DEVNODE;
            buffer.Append(i.InstanceId);
            return CONFIGRET.CR_SUCCESS;
        }

        public static CONFIGRET CM_Locate_DevNode(out uint devInst, string deviceId, uint flags)
        {
            var i = ReceiverBus.Find(x => x.InstanceId.Equals(deviceId, StringComparison.OrdinalIgnoreCase));
            devInst = i == null ? 0 : i.DevInst;
            return i == null ? CONFIGRET.CR_NO_SUCH_DEVNODE : CONFIGRET.CR_SUCCESS;
        }
    }
}
