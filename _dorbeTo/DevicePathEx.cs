/*
 * Wraps a Windows device-interface path and parses the hex vendor and product IDs and the decimal
 * interface and collection numbers out of it, then classifies the device against the DeviceType
 * and ReceiverType enums. EnumerateDevices walks the present HID interfaces through SetupAPI and
 * keeps the trackable ones, then walks the USB interfaces to pick up receivers in DFU mode.
 * GetDeviceInstanceHandleAndInstallState runs the same two-pass search for a single path and reads
 * that device's install state. The constructor also derives an instance id from the path, which
 * the configuration-manager calls later resolve to tell whether the device is still present.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace _dorbeTo
{
    public class DevicePathEx
    {
        /// <summary>
        /// SetupAPI registry property code for the install state, which is read into a 4-byte
        /// buffer in GetDeviceInstanceHandleAndInstallState.
        /// </summary>
        private const UInt32 SPDRP_INSTALL_STATE = 0x22;

        private readonly string _devicePath;
        /// <summary>
        /// Built from the path by GetDeviceInstanceId(string) and passed to CM_Locate_DevNode to
        /// find the device node again later.
        /// </summary>
        private readonly string _deviceInstanceId;
        private readonly UInt32 _devInst;

        /// <summary>
        /// Each of these four holds -1 when its tag is absent from the path or its digits fail to
        /// parse.
        /// </summary>
        public int Vid { get; private set; }
        public int Pid { get; private set; }
        public int Mi { get; private set; }
        public int Col { get; private set; }

        public string Id { get; private set; }
        public string Path { get { return _devicePath; } }
        public UInt32 DevInst { get { return _devInst; } }

        public bool IsCableConnected { get; private set; }
        public bool IsConnectedToDR { get; private set; }
        public bool IsConnectedToUR { get; private set; }
        public bool IsDR { get; private set; }
        public bool IsUR { get; private set; }
        public bool IsReceiver { get; private set; }
        public bool IsReceiverInDfuMode { get; private set; }

        /// <summary>
        /// Locates the node again on every read, so the value tells whether the device is present
        /// now, not whether it was present at construction.
        /// </summary>
        public bool IsDeviceConnected
        {
            get
            {
                UInt32 devInst;
                return GetDeviceInstanceHandle(out devInst, _deviceInstanceId);
            }
        }

        public DevicePathEx(string devicePath, uint devInst)
        {
            // Upper-casing lets the upper-case tag searches and the DFU literal below match
            // whatever case the OS used; Path returns this upper-cased form.
            _devicePath = devicePath.ToUpperInvariant();
            _devInst = devInst;
            int temp; // temp int needed for TryParse operations below

            int indx = _devicePath.IndexOf("VID_");
            // Reads the four hex digits after "VID_"; for example "VID_1A2B" gives 0x1A2B, which
            // is 6699.
            Vid = ((indx >= 0) && Int32.TryParse(_devicePath.Substring(indx + 4, 4), System.Globalization.NumberStyles.AllowHexSpecifier, null, out temp)) ? temp : -1;

            indx = _devicePath.IndexOf("&PID_");
            Pid = ((indx >= 0) && Int32.TryParse(_devicePath.Substring(indx + 5, 4), System.Globalization.NumberStyles.AllowHexSpecifier, null, out temp)) ? temp : -1;

            indx = _devicePath.IndexOf("&MI_");
            // MI and COL are read as two decimal digits rather than hex; for example "&MI_04"
            // gives 4 and "&COL03" gives 3.
            Mi = ((indx >= 0) && Int32.TryParse(_devicePath.Substring(indx + 4, 2), out temp)) ? temp : -1;

            indx = _devicePath.IndexOf("&COL");
            Col = ((indx >= 0) && Int32.TryParse(_devicePath.Substring(indx + 4, 2), out temp)) ? temp : -1;

            // A device counts as cable-connected when its Pid is one of the values defined in
            // DeviceType.
            IsCableConnected = Enum.IsDefined(typeof(DeviceType), Pid);

            // The universal receiver's Pid is kept out of IsDR although ReceiverType defines it,
            // because that PID is classified through MI and COL below. The UROnly switch turns DR detection off
            // entirely.
            IsConnectedToDR = IsDR = (!CmdLineArgs.UROnly && Pid != (int)ReceiverType.UR && Enum.IsDefined(typeof(ReceiverType), Pid));

            // The UR product on collection 2 only sets IsConnectedToUR. The receiver itself needs
            // interface 4 together with collection 3 or no collection at all.
            IsConnectedToUR = ((Pid == (int)ReceiverType.UR) && (Col == 2));

            IsUR = ((Pid == (int)ReceiverType.UR) && (Mi == 4) && ((Col == 3) || (Col == -1))); 

            // Non-short-circuit OR; for bool operands it yields the same result as ||.
            IsReceiver = (IsDR | IsUR);

            IsReceiverInDfuMode = _devicePath.Contains(@"\USB#VID_256F&PID_C653#");

            Id = GetId(_devicePath);

            _deviceInstanceId = GetDeviceInstanceId(_devicePath);
        }

        /// <summary>
        /// Checks only the all-upper and all-lower spellings of the vendor tag. It is applied to
        /// the raw SetupAPI path before any upper-casing.
        /// </summary>
        public static bool IsdravaNo(string path)
        {
            return path.Contains("VID_256F&") || path.Contains("vid_256f&");
        }

        public bool IsDeviceTrackable()
        {
            return IsReceiver || IsCableConnected;
        }

 
        /// <summary>
        /// Clears the caller's list, then fills it in two passes. Returns true only if at least one
        /// device was added, and false if an exception is caught, in which case the list may
        /// already hold entries from an earlier pass.
        /// </summary>
        public static bool EnumerateDevices(List<DevicePathEx> devices)
        {
            devices.Clear();

            int cbSize = Marshal.SizeOf(new NativeMethods.DEVICE_INTERFACE_DATA());
            NativeMethods.DEVICE_INTERFACE_DATA data = new NativeMethods.DEVICE_INTERFACE_DATA();
            // SetupAPI expects Size to hold the struct size before any enumeration call.
            data.Size = (uint)(cbSize);

            IntPtr h = NativeMethods.SetupDiGetClassDevs(ref NativeMethods.HidGuid, IntPtr.Zero, IntPtr.Zero, (uint)(NativeMethods.DIGCF_PRESENT | NativeMethods.DIGCF_DEVICEINTERFACE));

            try
            {
                // The index is post-incremented inside the call, and the loop ends when
                // SetupDiEnumDeviceInterfaces reports no item at that index.
                for (uint i = 0; NativeMethods.SetupDiEnumDeviceInterfaces(h, IntPtr.Zero, ref NativeMethods.HidGuid, i++, out data); )
                {
                    NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA detailData = new NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA();
                    // The detail struct's Size must be the fixed header size rather than its
                    // marshaled size: 8 in a 64-bit process, and 4 plus one character in a 32-bit
                    // process (6 for Unicode, 5 for ANSI).
                    detailData.Size = (uint)(IntPtr.Size == 8 ? 8 : 4 + Marshal.SystemDefaultCharSize);

                    NativeMethods.SP_DEVINFO_DATA devInfoData = new NativeMethods.SP_DEVINFO_DATA();
                    devInfoData.cbSize = (uint)Marshal.SizeOf(devInfoData);

                    // 256 is passed as the detail buffer size, and the call overwrites
                    // requiredLength with the size it needed.
                    UInt32 requiredLength = 256;
                    if ((NativeMethods.SetupDiGetDeviceInterfaceDetail(h, ref data, ref detailData, requiredLength, out requiredLength, ref devInfoData)) && IsdravaNo(detailData.DevicePath) && !devices.Exists(d => d.Path == detailData.DevicePath))
                    {
                        DevicePathEx device = new DevicePathEx(detailData.DevicePath, devInfoData.DevInst);
                        // The HID pass keeps only receivers and cable-connected devices; other
                        // interfaces with the vendor tag are dropped.
                        if (device.IsDeviceTrackable())
                        {
                            devices.Add(device);
                        }
                    }
                }
            
                NativeMethods.SetupDiDestroyDeviceInfoList(h);
                h = IntPtr.Zero;
            }
            catch(Exception ex)
            {
                Log.WriteLine(ex.Message);
                return false;
            }

            // Find only DFU devices (they, by definition, have no HID interface)
            h = NativeMethods.SetupDiGetClassDevs(ref NativeMethods.UsbGuid, IntPtr.Zero, IntPtr.Zero, (uint)(NativeMethods.DIGCF_PRESENT | NativeMethods.DIGCF_DEVICEINTERFACE));
            try
            {
                // The USB pass skips paths already collected in the HID pass and adds a device
                // only when its path marks a receiver in DFU mode.
                for (uint i = 0; NativeMethods.SetupDiEnumDeviceInterfaces(h, IntPtr.Zero, ref NativeMethods.UsbGuid, i++, out data); )
                {
                    NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA detailData = new NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA();
                    detailData.Size = (uint)(IntPtr.Size == 8 ? 8 : 4 + Marshal.SystemDefaultCharSize);

                    NativeMethods.SP_DEVINFO_DATA devInfoData = new NativeMethods.SP_DEVINFO_DATA();
                    devInfoData.cbSize = (uint)Marshal.SizeOf(devInfoData);

                    UInt32 requiredLength = 256;
                    if ((NativeMethods.SetupDiGetDeviceInterfaceDetail(h, ref data, ref detailData, requiredLength, out requiredLength, ref devInfoData)) && IsdravaNo(detailData.DevicePath) && !devices.Exists(d => d.Path == detailData.DevicePath))
                    {
                        DevicePathEx device = new DevicePathEx(detailData.DevicePath, devInfoData.DevInst);
                        if (device.IsReceiverInDfuMode)
                        {
                            devices.Add(device);
                        }                    
                    }
                }
                
                NativeMethods.SetupDiDestroyDeviceInfoList(h);
                h = IntPtr.Zero;                
            }
            catch (Exception ex)
            {
                Log.WriteLine(ex.Message);
                return false;
            }

            return (devices.Count > 0);
        }

        /// <summary>
        /// Looks for devPath, compared case-insensitively, first among the HID interfaces and then
        /// among the USB interfaces only if the HID pass found nothing. Returns false when no
        /// interface matches, the property read fails, or an exception is caught; in those cases
        /// devInst is 0 and installState is false.
        /// </summary>
        public static bool GetDeviceInstanceHandleAndInstallState(string devPath, out UInt32 devInst, out bool installState)
        {
            installState = false;
            devInst = 0;
            bool fRval = false;

            try
            {
                int cbSize = Marshal.SizeOf(new NativeMethods.DEVICE_INTERFACE_DATA());

                NativeMethods.DEVICE_INTERFACE_DATA data = new NativeMethods.DEVICE_INTERFACE_DATA();
                data.Size = (uint)(cbSize);

                IntPtr h = NativeMethods.SetupDiGetClassDevs(ref NativeMethods.HidGuid, IntPtr.Zero, IntPtr.Zero, (uint)(NativeMethods.DIGCF_PRESENT | NativeMethods.DIGCF_DEVICEINTERFACE));
                uint i = 0;
                // The loop does not stop at a match, so a later interface with the same path would
                // overwrite the outputs.
                while (NativeMethods.SetupDiEnumDeviceInterfaces(h, IntPtr.Zero, ref NativeMethods.HidGuid, i++, out data))
                {
                    NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA detailData = new NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA();
                    detailData.Size = (uint)(IntPtr.Size == 8 ? 8 : 4 + Marshal.SystemDefaultCharSize);

                    NativeMethods.SP_DEVINFO_DATA devInfoData = new NativeMethods.SP_DEVINFO_DATA();
                    devInfoData.cbSize = (uint)Marshal.SizeOf(devInfoData);

                    UInt32 requiredLength = 256;
                    if ((NativeMethods.SetupDiGetDeviceInterfaceDetail(h, ref data, ref detailData, requiredLength, out requiredLength, ref devInfoData)) && devPath.Equals(detailData.DevicePath, StringComparison.InvariantCultureIgnoreCase))
                    {
                        UInt32 propertyRegDataType;
                        UInt32 RequiredSize;
                        int propSize = 4;
                        Byte[] getState = new Byte[propSize];

                        if (NativeMethods.SetupDiGetDeviceRegistryProperty(h, ref devInfoData, SPDRP_INSTALL_STATE, out propertyRegDataType, getState, (uint)propSize, out RequiredSize))
                        { 
                            devInst = devInfoData.DevInst;
                            // Only the first byte of the 4-byte property is examined, and a value
                            // of 0 is reported as installed.
                            installState = (getState[0] == 0);
                            fRval = true;
                        }                        
                    }                    
                }

                NativeMethods.SetupDiDestroyDeviceInfoList(h);
                h = IntPtr.Zero;

                // The USB set is searched only when the HID pass found no match.
                if (!fRval)
                {
                    h = NativeMethods.SetupDiGetClassDevs(ref NativeMethods.UsbGuid, IntPtr.Zero, IntPtr.Zero, (uint)(NativeMethods.DIGCF_PRESENT | NativeMethods.DIGCF_DEVICEINTERFACE));
                    i = 0;
                    while (NativeMethods.SetupDiEnumDeviceInterfaces(h, IntPtr.Zero, ref NativeMethods.UsbGuid, i++, out data))
                    {
                        NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA detailData = new NativeMethods.SP_DEVICE_INTERFACE_DETAIL_DATA();
                        detailData.Size = (uint)(IntPtr.Size == 8 ? 8 : 4 + Marshal.SystemDefaultCharSize);

                        NativeMethods.SP_DEVINFO_DATA devInfoData = new NativeMethods.SP_DEVINFO_DATA();
                        devInfoData.cbSize = (uint)Marshal.SizeOf(devInfoData);

                        UInt32 requiredLength = 256;
                        if ((NativeMethods.SetupDiGetDeviceInterfaceDetail(h, ref data, ref detailData, requiredLength, out requiredLength, ref devInfoData)) && devPath.Equals(detailData.DevicePath, StringComparison.InvariantCultureIgnoreCase))
                        {
                            UInt32 propertyRegDataType;
                            UInt32 RequiredSize;
                            int propSize = 4;
                            Byte[] getState = new Byte[propSize];

                            if (NativeMethods.SetupDiGetDeviceRegistryProperty(h, ref devInfoData, SPDRP_INSTALL_STATE, out propertyRegDataType, getState, (uint)propSize, out RequiredSize))
                            {
                                devInst = devInfoData.DevInst;
                                installState = (getState[0] == 0);
                                fRval = true;
                            }
                        }
                    }

                    NativeMethods.SetupDiDestroyDeviceInfoList(h);
                    h = IntPtr.Zero;                    
                }
            }
            catch (Exception ex)
            {
                Log.WriteLine(ex.Message);
                return false;
            }

            return fRval;
        }

        /// <summary>
        /// Returns the text between the last '#' and the last '&amp;' before it; for example
        /// "...#7&amp;1A2B3C&amp;0&amp;0000#{guid}" gives "7&amp;1A2B3C&amp;0".
        /// </summary>
        private static string GetId(string devPath)
        {
            int last = devPath.LastIndexOf('&') - 1;
            int first = devPath.LastIndexOf('#', last) + 1;
            return devPath.Substring(first, last - first + 1);
        }

        /// <summary>
        /// Takes the text after the last backslash up to the final '#' and turns each '#' into a
        /// backslash. For example "\\?\HID#VID_1234&amp;PID_5678#7&amp;1A&amp;0&amp;0000#{guid}"
        /// becomes "HID\VID_1234&amp;PID_5678\7&amp;1A&amp;0&amp;0000".
        /// </summary>
        private static string GetDeviceInstanceId(string devPath)
        {
            int last = devPath.LastIndexOf('\\') + 1;
            int length = devPath.LastIndexOf('#', devPath.Length - 1, devPath.Length - last) - last;
            return devPath.Substring(last, length).Replace('#','\\');
        }

        /// <summary>
        /// Asks the configuration manager for the node's id string and returns it upper-cased, or
        /// an empty string when the call does not return CR_SUCCESS.
        /// </summary>
        internal static string GetDeviceInstanceId(UInt32 devInst)
        {
            StringBuilder devInstanceId = new StringBuilder(200);
            if (NativeMethods.CM_Get_Device_ID(devInst, devInstanceId, (uint)(devInstanceId.Capacity + 1), 0) == NativeMethods.CONFIGRET.CR_SUCCESS)
            {
                return devInstanceId.ToString().ToUpperInvariant();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true only when CM_Locate_DevNode finds the node, which is how IsDeviceConnected
        /// decides that a device is still present.
        /// </summary>
        internal static bool GetDeviceInstanceHandle(out UInt32 devInst, string devInstanceId)
        {
            devInst = 0;
            return NativeMethods.CM_Locate_DevNode(out devInst, devInstanceId, 0) == NativeMethods.CONFIGRET.CR_SUCCESS;
        }

        /// <summary>
        /// Instance form that looks up the node using the id derived from this object's path.
        /// </summary>
        internal bool GetDeviceInstanceHandle(out UInt32 devInst)
        {
            return GetDeviceInstanceHandle(out devInst, _deviceInstanceId);
        }

        /// <summary>
        /// Pid is printed in hex and Mi and Col as two zero-padded digits. A missing value of -1
        /// prints as "-01" for Mi and Col, and as "FFFFFFFF" for Pid.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Id:{0}, PID:{1:X}, MI:{2:D2}, Col:{3:D2}", Id, Pid, Mi, Col);
        }


    }
}
