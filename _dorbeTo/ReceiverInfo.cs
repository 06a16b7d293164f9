using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EuclidControl;

namespace _dorbeTo
{
    /// <summary>
    /// A receiver and the devices paired to it, read through its HID interface with feature reports
    /// (report id first):
    ///   0x20 in : [0x20, bcd low, bcd high, slot count, status]   status other than 0: the receiver reports an error
    ///   0x21 in : [0x21, slot, pid low, pid high, serial (ASCII)]  the caller writes the slot; pid 0: a free slot
    ///   0x30 out: [0x30, slot]   frees the slot
    ///   0x31 out: [0x31, mode]   sets the pairing mode
    ///   0x32 out: [0x32]         switches to DFU mode
    /// A change of its pairings makes the receiver drop off the bus and come back.
    /// </summary>
    public abstract class ReceiverInfo : IDisposable
    {
        private const int ReportLength = 24;
        private IntPtr _handle;

        protected ReceiverInfo(DevicePathEx devicePath)
        {
            DevicePath = devicePath;
            ConnectedDevices = new List<DeviceInfo>();
            _handle = EuclidControl.HidClientOpen(devicePath.Path);
            byte[] info = Feature(0x20, 0);
            IsWithError = info == null || info[4] != 0;
            if (info == null)
                return;
            VersionNumber = FormatVersionNumber((ushort)(info[1] | (info[2] << 8)));
            MaxSlotCount = info[3];
            for (int slot = 0; slot < MaxSlotCount; slot++)
            {
                byte[] device = Feature(0x21, (byte)slot);
                int pid = device == null ? 0 : device[2] | (device[3] << 8);
                if (pid != 0)
                    ConnectedDevices.Add(NewDevice((DeviceType)pid, Encoding.ASCII.GetString(device, 4, ReportLength - 4).TrimEnd('\0'), slot));
            }
        }

        public abstract ReceiverType Type { get; }
        public abstract bool IsUR { get; }
        public abstract string Name { get; }
        public DevicePathEx DevicePath { get; private set; }
        public string Id { get { return DevicePath.Id; } }
        public string VersionNumber { get; private set; } = "0.00";
        public bool IsWithError { get; private set; }
        public int MaxSlotCount { get; private set; }
        public List<DeviceInfo> ConnectedDevices { get; private set; }

        /// <summary>"1.11" for the BCD version 0x0111.</summary>
        public static string FormatVersionNumber(ushort bcd)
        {
            return string.Format("{0:X}.{1:X2}", bcd >> 8, bcd & 0xFF);
        }

        /// <summary>The paired device in the slot, with the HID interface it is read through.</summary>
        protected abstract DeviceInfo NewDevice(DeviceType type, string serial, int slot);

        public bool FreeSlot(int slot)
        {
            return Command(0x30, (byte)slot);
        }

        public void SetPairingMode(PairingMode mode)
        {
            if (!Command(0x31, (byte)mode))
                Log.WriteLine(string.Format("Setting pairing mode {0} failed", mode));
        }

        public bool SwitchToDfuMode()
        {
            return Command(0x32, 0);
        }

        private byte[] Feature(byte id, byte argument)
        {
            var report = new byte[ReportLength];
            report[0] = id;
            report[1] = argument;
            return NativeMethods.HidD_GetFeature(_handle, report, report.Length) ? report : null;
        }

        private bool Command(byte id, byte argument)
        {
            var report = new byte[ReportLength];
            report[0] = id;
            report[1] = argument;
            return NativeMethods.HidD_SetFeature(_handle, report, report.Length);
        }

        public void Dispose()
        {
            if (_handle != EuclidControl.InvalidHandleValue && _handle != IntPtr.Zero)
                EuclidControl.HidClientClose(_handle);
            _handle = IntPtr.Zero;
        }
    }

    /// <summary>The universal receiver: each paired device has interfaces of its own (MI_0slot; COL02 data, COL01 mouse).</summary>
    public class UniversalReceiver : ReceiverInfo
    {
        private List<DevicePathEx> _interfaces;

        public UniversalReceiver(DevicePathEx devicePath) : base(devicePath) { }

        public override ReceiverType Type { get { return ReceiverType.UR; } }
        public override bool IsUR { get { return true; } }
        public override string Name { get { return EmbeddedResources.GetString("UniversalReceiver"); } }

        protected override DeviceInfo NewDevice(DeviceType type, string serial, int slot)
        {
            _interfaces = _interfaces ?? HidInterfaces();
            var device = new DeviceInfo(type, serial, slot);
            device.DevicePath = _interfaces.FirstOrDefault(d => d.IsConnectedToUR && d.Mi == slot) ?? DevicePath;
            device.DevInst = device.DevicePath.DevInst;
            if (device.IsMouse)
            {
                device.DevicePathMouse = _interfaces.FirstOrDefault(d => d.Pid == (int)ReceiverType.UR && d.Mi == slot && d.Col == 1) ?? device.DevicePath;
                device.DevInstMouse = device.DevicePathMouse.DevInst;
            }
            return device;
        }

        /// <summary>Every present HID interface of the maker's devices, paired devices' interfaces included.</summary>
        private static List<DevicePathEx> HidInterfaces()
        {
            var found = new List<DevicePathEx>();
            var data = new NativeMethods.DEVICE_INTERFACE_DATA();
            data.Size = (uint)System.Runtime.InteropServices.Marshal.SizeOf(data);
            IntPtr set = NativeMethods.SetupDiGetClassDevs(ref NativeMethods.HidGuid, IntPtr.Zero, IntPtr.Zero, (uint)(NativeMethods.DIGCF_PRESENT | NativeMethods.DIGCF_DEVICEINTERFACE));
            for (uint i = 0; NativeMethods.SetupDiEnumDeviceInterfaces(set, IntPtr.Zero, ref NativeMethods.HidGuid, i, out data); i++)
            {
                var detail = new NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA { Size = (uint)(IntPtr.Size == 8 ? 8 : 4 + System.Runtime.InteropServices.Marshal.SystemDefaultCharSize) };
                var info = new NativeMethods.SP_DEVINFO_DATA();
                info.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(info);
                uint required;
                if (NativeMethods.SetupDiGetDeviceInterfaceDetail(set, ref data, ref detail, 256, out required, ref info) && DevicePathEx.IsdravaNo(detail.DevicePath))
                    found.Add(new DevicePathEx(detail.DevicePath, info.DevInst));
            }
            NativeMethods.SetupDiDestroyDeviceInfoList(set);
            return found;
        }
    }

    /// <summary>A receiver dedicated to one device type, read through the receiver's own interface.</summary>
    public class DedicatedReceiver : ReceiverInfo
    {
        public DedicatedReceiver(DevicePathEx devicePath) : base(devicePath) { }

        public override ReceiverType Type { get { return (ReceiverType)DevicePath.Pid; } }
        public override bool IsUR { get { return false; } }

        public override string Name
        {
            get { return DeviceInfo.GetDeviceName(Type == ReceiverType.SMW ? DeviceType.SMW : DeviceType.SMPW) + " Receiver"; }
        }

        protected override DeviceInfo NewDevice(DeviceType type, string serial, int slot)
        {
            return new DeviceInfo(type, serial, slot) { DevicePath = DevicePath, DevInst = DevicePath.DevInst };
        }
    }
}
