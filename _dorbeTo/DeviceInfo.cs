/*
 * Describes one detected device: its type, slot index and serial number, plus separate path and
 * instance values for the device and for its mouse interface. Static helpers tell whether a type
 * counts as a mouse and give display names.
 */
using System;
using System.Collections.Generic;

namespace _dorbeTo
{
    public class DeviceInfo
    {
        public DeviceType Type { get; private set; }

        /// <summary>
        /// True only for the five types listed; SMW, SMPW and any other value return false.
        /// </summary>
        public static bool IsMouseType(DeviceType type)
        {
            switch(type)
            {
                case DeviceType.Euclid:
                case DeviceType.CMCW:
                case DeviceType.CMPWL:
                case DeviceType.CMPW:
                case DeviceType.CMW:
                    return true;
            }
            return false;
        }
        public bool IsMouse
        {
            get
            {
                return IsMouseType(Type);
            }
        }
        public int SlotIndex { get; private set; }
        public string SerialNumber { get; private set; }

        private DevicePathEx _devPath;
        private uint _devInst;

        /// <summary>
        /// DeviceContext uses this path to find the matching raw input device.
        /// </summary>
        private DevicePathEx _devPathMouse;
        private uint _devInstMouse;

        public DevicePathEx DevicePath
        {
            get { return _devPath; }
            set { _devPath = value; }
        }

        public string Id { get { return _devPath.Id; } }

        public uint DevInst
        {
            get { return _devInst; }
            set { _devInst = value; }
        }
        public DevicePathEx DevicePathMouse
        {
            get { return _devPathMouse; }
            set { _devPathMouse = value; }
        }
        public uint DevInstMouse
        {
            get { return _devInstMouse; }
            set { _devInstMouse = value; }
        }

        /// <summary>
        /// The defaults, an empty serial and slot -1, are stored as given. DevicePanel shows a
        /// serial only when it is longer than 10 characters.
        /// </summary>
        public DeviceInfo(DeviceType type, string serialNumber = "", int slotIndex = -1)
        {
            Type = type;
            SlotIndex = slotIndex;
            SerialNumber = serialNumber;
        }

        static IDictionary<DeviceType, string> _deviceNames = new Dictionary<DeviceType, string>()
        {
            { DeviceType.SMW, "SpaceMouse Wireless" },
            { DeviceType.SMPW, "SpaceMouse Pro Wireless" },
            { DeviceType.Euclid, "CadMouse" },
            { DeviceType.CMCW, "EU7 device" },
            { DeviceType.CMPW, "CadMouse Pro Wireless" },
            { DeviceType.CMPWL, "CadMouse Pro Wireless Left" },
            { DeviceType.CMW, "CadMouse Wireless" }
        };

        /// <summary>
        /// Types missing from the table fall back to the enum's value written in hexadecimal.
        /// </summary>
        public static string GetDeviceName(DeviceType type)
        {
            var typeName = type.ToString("X");
            if (_deviceNames.ContainsKey(type))
            {
                typeName = _deviceNames[type];
            }
            return typeName;
        }
    }
}
