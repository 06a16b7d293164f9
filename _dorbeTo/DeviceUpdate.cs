/*
 * Declares two entry points from the native "devupdate" library, for reading a firmware version
 * and flashing a device, and enums of type codes that callers pass to them. Each code except None
 * and Euclid shares the high byte 0xC6 and differs in the low byte.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace _dorbeTo
{
    internal static class DeviceUpdate
    {
        [DllImport("devupdate", EntryPoint = "GetFirmwareVersion")]
        internal static extern uint GetFirmwareVersion(Int32 devType, ref UInt16 pBCD);

        /// <summary>
        /// CharSet.Unicode with LPWStr marshals devPath as a UTF-16 string, and pPercent is passed
        /// by reference so the native code can write into it.
        /// </summary>
        [DllImport("devupdate", EntryPoint = "FlashDevice", CharSet = CharSet.Unicode)]
        internal static extern UInt32 FlashDevice(
            [MarshalAs(UnmanagedType.LPWStr)]
            string devPath,
            Int32 devType,
            ref UInt32 pPercent
        );
    }

    public enum ReceiverType
    {
        /// <summary>
        /// For example, 0xC6 &lt;&lt; 8 gives 0xC600, and OR with 0x52 gives 0xC652.
        /// </summary>
        UR  = ((0xC6 << 8) | 0x52),     // 0xC652 - 50770
        SMW = ((0xC6 << 8) | 0x2F),     // 0xC62F - 50735
        SMPW = ((0xC6 << 8) | 0x32),    // 0xC632 - 50738

    };

    public enum DeviceType
    {
        /// <summary>
        /// Zero is the default value of an unset DeviceType field.
        /// </summary>
        None = 0,
        Euclid = 1,
        SMW  = ((0xC6 << 8) | 0x2E),    // 0xC62E - 50734
        SMPW = ((0xC6 << 8) | 0x31),    // 0xC631 - 50737
        CMW  = ((0xC6 << 8) | 0x51),    // 0xC651 - 50769
        CMPW = ((0xC6 << 8) | 0x54),    // 0xC654 - 50772
        CMPWL= ((0xC6 << 8) | 0x57),    // 0xC657 - 50775
        CMCW = ((0xC6 << 8) | 0x58),    // 0xC658 - 50776
    };

    public enum AlertPanelButtons
    {
        OK,
        YesNo,
        Close,
        Back,
    }

}
