/*
 * Watches one device from a background thread and turns its reports into events, with a second
 * path through Windows raw input for mice. StartTracking clears the connection flag, registers raw
 * input against the given window for mouse types, creates the close event and starts ThreadProc.
 * ThreadProc opens the HID client and loops on overlapped reads until a read fails or the close
 * event is signaled. StopTracking signals that event and joins the thread. For raw input, the
 * window's message handler calls the static GetWmInputMessage once per message and then
 * DispatchWmInputMessage on each context; the decoded input passes between them through a static
 * field.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace _dorbeTo
{
    public class DeviceContext
    {
        Thread _thread;
        /// <summary>
        /// Manual-reset, initially unsignaled event that the worker waits on next to its read.
        /// ThreadProc closes it and sets the field to zero when it ends, which is why StopTracking
        /// tests for zero before signaling.
        /// </summary>
        IntPtr _closeEvent;
        DeviceInfo _device;
        /// <summary>
        /// Makes OnDeviceConnected fire at most once per StartTracking. It is cleared there and set
        /// by the worker after the first accepted connect or authorize report.
        /// </summary>
        bool _isConnected;
        /// <summary>
        /// Raw input handle of this device's mouse interface, found by OpenRawInput. Zero means it
        /// has not been found yet.
        /// </summary>
        IntPtr _riDev;
        /// <summary>
        /// Shared by every instance: GetWmInputMessage overwrites it and DispatchWmInputMessage
        /// reads it, so for each message the two must run in that order.
        /// </summary>
        static NativeMethods.RawInput _rawData;

        public event Action<DevicePathEx> OnDeviceConnected;
        public event Action<int> OnDataReceived;

        public bool ExistingPairing { get; private set; } //True if the device was previously paired

        public DeviceType Type { get { return _device.Type; } }
        public bool IsMouse { get { return _device.IsMouse; } }

        public DeviceContext(DeviceInfo device)
        {

            _device = device;
        }

        /// <summary>
        /// For mouse types, OpenRawInput throws ApplicationException if registration fails, and
        /// then no thread is started.
        /// </summary>
        public void StartTracking(IntPtr hWnd)
        {
            _isConnected = false;

            if (_device.IsMouse)
            {
                OpenRawInput(hWnd);
            }

            // Made before the thread starts, so a StopTracking right after this call finds it.
            _closeEvent = NativeMethods.CreateEvent(IntPtr.Zero, true, false, "");

            _thread = new Thread(ThreadProc);
            _thread.IsBackground = true;
            _thread.Start();
        }

        /// <summary>
        /// Blocks until the worker has exited. If the thread already ended on its own, _closeEvent
        /// is zero and only the join runs. A second call does nothing further, because the thread
        /// field is cleared after the join.
        /// </summary>
        public void StopTracking()
        {
            if (_closeEvent != IntPtr.Zero)
            {
                bool result = NativeMethods.SetEvent(_closeEvent);
                if (!result)
                {
                    Log.WriteLine(String.Format("Failed to SetEvent, error {0}", Marshal.GetLastWin32Error()));
                }
            }
            if (_thread != null)
            {
                _thread.Join();
                _thread = null;
            }
        }

        /// <summary>
        /// Each pass issues one overlapped 32-byte ReadFile on the HID client and then waits, with
        /// no timeout, on both the read's event and the close event. A completed read is decoded by
        /// its first byte. A read failure, a wait failure or the close signal ends the loop, and
        /// every handle, buffer and the pin are released after it.
        /// </summary>
        void ThreadProc()
        {
            Log.WriteLine(String.Format("Started thread for {0}, path: {1}", _device.DevicePath, _device.DevicePath.Path));

            IntPtr hid = EuclidControl.HidClientOpen(_device.DevicePath.Path);

            // On open failure the thread still owns the close event, so it closes it here and
            // zeros the field before returning.
            if (hid == EuclidControl.InvalidHandleValue)
            {
                Log.WriteLine("Failed to open HID client");
                NativeMethods.CloseHandle(_closeEvent);
                _closeEvent = IntPtr.Zero;
                return;
            }

            NativeOverlapped overlapped = new NativeOverlapped();
            overlapped.OffsetHigh = 0;
            overlapped.OffsetLow = 0;
            overlapped.EventHandle = NativeMethods.CreateEvent(IntPtr.Zero, true, false, "");
            // The overlapped structure is boxed and pinned so its address stays fixed while the OS
            // writes into it during a pending read. The local copy is used afterwards only for its
            // event handle.
            GCHandle gc = GCHandle.Alloc(overlapped, GCHandleType.Pinned);
            IntPtr oaddr = gc.AddrOfPinnedObject();

            // The order of the two handles sets the wait's return index: 0 means the read
            // completed and 1 means close was requested.
            IntPtr events = Marshal.AllocHGlobal(IntPtr.Size * 2);
            Marshal.WriteIntPtr(events, 0, overlapped.EventHandle);
            Marshal.WriteIntPtr(events, IntPtr.Size, _closeEvent);

            uint bufferSize = 32;
            IntPtr dataBuffer = Marshal.AllocHGlobal((int)bufferSize);

            bool exit = false;
            while (!exit)
            {
                uint bytesRead = 0;
                // A true result means the read finished at once, and error 997 (ERROR_IO_PENDING)
                // means it was queued. Both cases continue to the wait.
                if (NativeMethods.ReadFile(hid, dataBuffer, bufferSize, out bytesRead, oaddr)
                    || Marshal.GetLastWin32Error() == 997)
                {
                    uint r = NativeMethods.WaitForMultipleObjects(2, events, false, UInt32.MaxValue);
                    switch (r)
                    {
                        case 0:
                            if (NativeMethods.GetOverlappedResult(hid, oaddr, out bytesRead, false) && bytesRead > 0)
                            {
                                byte[] values = new byte[bytesRead];
                                Marshal.Copy(dataBuffer, values, 0, (int)bytesRead);

                                switch (values[0])
                                {
                                    case 0x01: //Data from device
                                        {
                                            if (OnDataReceived != null)
                                            {
                                                // Reads six little-endian signed 16-bit values
                                                // starting at byte 1 (bytes 1-2, 3-4, up to 11-12)
                                                // and reports the largest magnitude. For values 40,
                                                // -300, 0, 12, 5 and -7 the handler gets 300.
                                                int[] data = new int[6];
                                                for (int i = 0; i < data.Length; i++)
                                                {
                                                    data[i] = Math.Abs(BitConverter.ToInt16(values, 2 * i + 1));
                                                }
                                                OnDataReceived(data.Max());
                                            }
                                            break;
                                        }

                                    case 0x17: //Device connected
                                    case 0x1B: //Device authorized
                                        {
                                            // Fires only when byte 1 is non-zero and a handler is
                                            // attached. With no handler the flag stays false, so a
                                            // later report can still fire once a handler is added.
                                            if (!_isConnected && values[1] != 0 && OnDeviceConnected != null)
                                            {
                                                OnDeviceConnected(_device.DevicePath);
                                                _isConnected = true;
                                            }
                                            break;
                                        }

                                    default:
                                        {
                                            Log.WriteLine(string.Format("Unknown packet type 0x{0:X2}", values[0]));
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                Log.WriteLine(String.Format("GetOverlappedResult failed, error {0}, exiting from thread.", Marshal.GetLastWin32Error()));
                                exit = true;
                            }
                            break;
                        case 1:
                            Log.WriteLine("Exit from thread by setting close event");
                            exit = true;
                            break;
                        default:
                            Log.WriteLine(String.Format("WaitForMultipleObjects returned {0} (error {1}). Exiting from thread.", r, Marshal.GetLastWin32Error()));
                            exit = true;
                            break;
                    }
                }
                else
                {
                    Log.WriteLine(String.Format("ReadFile failed, error {0}, exiting from thread", Marshal.GetLastWin32Error()));
                    exit = true;
                }
            }
            EuclidControl.HidClientClose(hid);

            Marshal.FreeHGlobal(dataBuffer);
            Marshal.FreeHGlobal(events);

            NativeMethods.CloseHandle(overlapped.EventHandle);
            NativeMethods.CloseHandle(_closeEvent);
            gc.Free();

            _closeEvent = IntPtr.Zero;

            Log.WriteLine(String.Format("Ended thread for {0}, path: {1}", _device.DevicePath, _device.DevicePath.Path));
        }

        /// <summary>
        /// Does nothing once _riDev is set. Otherwise it lists all raw input devices, keeps the
        /// mouse whose name matches DevicePathMouse up to the first '{', and registers the window
        /// for mouse input.
        /// </summary>
        void OpenRawInput(IntPtr hWnd)
        {
            if (_riDev == IntPtr.Zero)
            {
                string targetPath = _device.DevicePathMouse.Path;
                // This path and each raw input name must contain '{'. Only the part before it is
                // compared, ignoring case.
                targetPath = targetPath.Substring(0, targetPath.IndexOf('{'));

                //Get list size
                uint deviceCount = 0;
                int structSize = Marshal.SizeOf(typeof(NativeMethods.RawInputDeviceList));
                // The first call, with a null array, only fills deviceCount; the second call fills
                // the array sized from it.
                NativeMethods.GetRawInputDeviceList(null, ref deviceCount, structSize);
                NativeMethods.RawInputDeviceList[] deviceList = new NativeMethods.RawInputDeviceList[deviceCount];

                //Get all RawInput devices and find our needed device using DevicePath.
                NativeMethods.GetRawInputDeviceList(deviceList, ref deviceCount, structSize);
                foreach(var d in deviceList.Where(d => d.Type == NativeMethods.RawInputType.Mouse))
                {
                    string rdn = GetRawInputDeviceName(d.hDevice);
                    rdn = rdn.Substring(0, rdn.IndexOf('{'));
                    // If several mice match, the last one in the list is kept.
                    if (targetPath.Equals(rdn, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _riDev = d.hDevice;
                    }
                }

                // Usage page 1 with usage 2 is the HID generic desktop mouse, and RIDEV_INPUTSINK
                // delivers input to hWnd even when that window is not in the foreground. The
                // registration covers all mice, so DispatchWmInputMessage filters by device.
                NativeMethods.RawInputDevice[] Rid = new NativeMethods.RawInputDevice[1];

                Rid[0].usUsagePage = 0x01;
                Rid[0].usUsage = 0x02;
                Rid[0].dwFlags = NativeMethods.RIDEV_INPUTSINK;
                Rid[0].hwndTarget = hWnd;

                if (NativeMethods.RegisterRawInputDevices(Rid, (uint)Rid.Length, (uint)Marshal.SizeOf(Rid[0])) == false)
                {
                    Log.WriteLine("Failed to register raw input device(s).");
                    throw new ApplicationException("Failed to register raw input device(s).");
                }
            }
        }

        void CloseRawInput()
        {
            _riDev = IntPtr.Zero;
        }

        /// <summary>
        /// The first call returns the name length in nameSize and the second copies the name, which
        /// is read as an ANSI string. Returns an empty string when the length is zero.
        /// </summary>
        string GetRawInputDeviceName(IntPtr deviceHandle)
        {
            string deviceName = String.Empty;
            uint nameSize = 0;
            NativeMethods.GetRawInputDeviceInfo(deviceHandle, NativeMethods.RIDI_DEVICENAME, IntPtr.Zero, ref nameSize);
            if (nameSize > 0)
            {
                IntPtr ptrData = Marshal.AllocHGlobal((int)nameSize);
                NativeMethods.GetRawInputDeviceInfo(deviceHandle, NativeMethods.RIDI_DEVICENAME, ptrData, ref nameSize);
                deviceName = Marshal.PtrToStringAnsi(ptrData);
                Marshal.FreeHGlobal(ptrData);
            }
            return deviceName;
        }

        /// <summary>
        /// Returns true only for a WM_INPUT message whose data was read. For WM_INPUT, _rawData is
        /// reset and then filled; any other message leaves it untouched.
        /// </summary>
        public static bool GetWmInputMessage(ref Message m)
        {
            bool res = false;

            if (m.Msg == NativeMethods.WM_INPUT)
            {
                _rawData = new NativeMethods.RawInput();
                uint size = 0;
                // A null buffer asks only for the required size. If the second call returns zero,
                // _rawData stays the empty structure set above.
                NativeMethods.GetRawInputData(m.LParam,
                    NativeMethods.RID_INPUT, IntPtr.Zero, ref size,
                    (uint)Marshal.SizeOf(typeof(NativeMethods.RawInputHeader)));

                IntPtr ptrData = Marshal.AllocHGlobal((int)size);
                try
                {

                    uint moreSize = NativeMethods.GetRawInputData(m.LParam,
                        NativeMethods.RID_INPUT, ptrData, ref size,
                        (uint)Marshal.SizeOf(typeof(NativeMethods.RawInputHeader)));
                    if (moreSize > 0)
                    {
                        _rawData = (NativeMethods.RawInput)Marshal.PtrToStructure(ptrData, typeof(NativeMethods.RawInput));
                        res = true;
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(ptrData);
                }
            }
            return res;
        }

        /// <summary>
        /// Acts only on input whose header device equals this context's mouse handle. It reports
        /// 0x03 when either relative movement is non-zero and 0x06 otherwise, through the same
        /// OnDataReceived event that the HID thread uses.
        /// </summary>
        public void DispatchWmInputMessage()
        {
            if (_riDev == _rawData.Header.Device && OnDataReceived != null)
            {
                int x = _rawData.Mouse.LastX;
                int y = _rawData.Mouse.LastY;
                const int motor_value = 0x06;
                int val = motor_value;
                if (x != 0 || y !=0)
                {
                    val = 0x03;
                }
                OnDataReceived(val);
            }
        }
    }
}
