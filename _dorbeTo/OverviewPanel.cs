/*
 * Shows the connected receiver and its paired devices, and keeps the device list current from
 * window device-change messages. WndProc queues each installed arrival in _arrivedDevices and
 * restarts a one-shot 250 ms timer. OnDevicesTimer_Elapsed then runs on the UI thread and matches
 * that queue against _connectedDevices to find removals, the receiver's return and extra
 * receivers. An arrival whose driver is not installed pauses both timers until that device is
 * removed again. Pairing removal, pairing and firmware update set _expectReconnecting, so the
 * receiver dropping off starts a countdown that closes the panels unless the receiver returns in
 * time. UpdateFirmware runs on a worker thread that waits on _dfuEvent, which the timer handler
 * sets when the receiver arrives in DFU mode and again when it comes back at its normal path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using _dorbeTo.Properties;
using Timer = System.Timers.Timer;

namespace _dorbeTo
{
    /// <summary>
    /// One form serves both layouts: a UR receiver gets the paired-device grid, and any other
    /// receiver gets a single-device welcome page with a Continue button.
    /// </summary>
    public sealed class OverviewPanel : SingleBorderPanel
    {
        #region Variables

        /// <summary>
        /// Only the first panel constructed sets this; later instances leave it pointing at the
        /// first one.
        /// </summary>
        public static OverviewPanel Instance { get; private set; }

        /// <summary>
        /// Built by SetReceiver from the first receiver in _connectedDevices, then rebuilt and the
        /// old one disposed when the receiver returns. It stays null if no receiver was connected
        /// at construction.
        /// </summary>
        public ReceiverInfo Receiver { get; private set; }

        /// <summary>
        /// Top-left corner of the device panel grid in the UR layout; UpdateUI offsets each panel
        /// from here.
        /// </summary>
        private readonly Point _startPoint = new Point(25, 183);
        /// <summary>
        /// Zero when registration returned no handle, in which case FormClosed skips unregistering.
        /// </summary>
        private readonly IntPtr _notificationHandle = IntPtr.Zero;

        /// <summary>
        /// True while an operation is expected to make the receiver drop off and re-enumerate. The
        /// receiver's removal then starts the disconnect countdown instead of closing at once, and
        /// its arrival rebuilds Receiver and the UI.
        /// </summary>
        private bool _expectReconnecting;

        /// <summary>
        /// Counted fresh on every read; a value above 1 leads to the TooManyReceivers alert.
        /// </summary>
        private int ReceiversCount
        {
            get { return _connectedDevices.Count(d => d.IsReceiver); }
        }

        /// <summary>
        /// A non-null _alertUR means a receiver alert is open, and several paths check it to hold
        /// back closing, reconnect handling or a second alert. _alertCable is non-null while the
        /// cable alert is being shown.
        /// </summary>
        private AlertPanel _alertUR, _alertCable;
        private PairingPanel _pairingPanel;
        /// <summary>
        /// Set when pairing starts; the timer handler uses it to close the cable alert once no
        /// cable-connected device of that type remains.
        /// </summary>
        private DeviceType _deviceTypeToBePaired;

        /// <summary>
        /// Contexts started by StartTracking; StopTrackingAll stops them and empties the list,
        /// including when the receiver is removed.
        /// </summary>
        private IList<DeviceContext> _trackingDevices = new List<DeviceContext>();
        /// <summary>
        /// _connectedDevices is the list object passed to the constructor, so additions and
        /// removals here change the caller's list too. _arrivedDevices holds installed arrivals not
        /// yet handled by the timer.
        /// </summary>
        private List<DevicePathEx> _connectedDevices, _arrivedDevices;
        /// <summary>
        /// Interface paths whose driver was not installed on arrival; while any remain, arrivals
        /// are queued without restarting the device timer.
        /// </summary>
        private List<string> _waitingDevices;
        /// <summary>
        /// Controls that UpdateUI creates for the current receiver; they are removed and disposed
        /// on each rebuild.
        /// </summary>
        private IList<Control> _temporaryControls = new List<Control>();
        /// <summary>
        /// Both timers raise Elapsed on the UI thread and fire once per Start.
        /// </summary>
        private Timer _devicesTimer, _disconnectingTimer;
        /// <summary>
        /// Normal countdown in milliseconds; UpdateFirmware raises it to 120000 for the update and
        /// sets it back to this value afterwards.
        /// </summary>
        private double DISCONNECT_TIMER_INTERVAL = 3000;
        /// <summary>
        /// Set when an uninstalled arrival stops a running countdown, so a later removal can start
        /// it again.
        /// </summary>
        private bool _restartDisconnectTimer;

        /// <summary>
        /// Exists only while a firmware update thread is between its start and the end of its
        /// waits; the timer handler signals it only while it is non-null.
        /// </summary>
        private ManualResetEvent _dfuEvent;
        /// <summary>
        /// Path of the receiver as it arrived in DFU mode, written by the timer handler before it
        /// signals _dfuEvent.
        /// </summary>
        private DevicePathEx _dfuDevicePath;
        /// <summary>
        /// Static so its storage can be passed by ref to FlashDevice, which can write progress into
        /// it while flashing; all instances share the one value.
        /// </summary>
        private static uint percent;
        public uint Percent
        {
            get { return percent; }
            private set { percent = value; }
        }

        private System.ComponentModel.IContainer components;

        #endregion Variables


        /// <summary>
        /// Order matters: the window handle must exist for CreateNotification, and SetReceiver must
        /// run before UpdateUI, which dereferences Receiver. The caller's list is used as the
        /// initial connected set.
        /// </summary>
        public OverviewPanel(List<DevicePathEx> connectedDevices)
        {
            if (Instance == null)
                Instance = this;

            InitializeComponent();

            #region Timer to detect arriving and disconnected devices

            _devicesTimer = new Timer(250);
            // With the form as synchronizing object, Elapsed is marshalled onto the UI thread, so
            // the handlers can touch controls and the device lists without locks.
            _devicesTimer.SynchronizingObject = this;
            // One-shot: each arrival or removal calls Stop then Start, so a burst of messages
            // gives one pass 250 ms after the last of them.
            _devicesTimer.AutoReset = false;
            _devicesTimer.Elapsed += OnDevicesTimer_Elapsed;

            //  Used to close the overview panel if the SMW is removed for 3 seconds.
            _disconnectingTimer = new Timer(DISCONNECT_TIMER_INTERVAL);
            _disconnectingTimer.SynchronizingObject = this;
            _disconnectingTimer.AutoReset = false;
            _disconnectingTimer.Elapsed += DisconnectingTimer_Elapsed;

            #endregion

            _connectedDevices = connectedDevices;
            _arrivedDevices = new List<DevicePathEx>();
            _waitingDevices = new List<string>();

            // Reading Handle inside CreateNotification creates the window handle, so device-change
            // messages reach WndProc from here on.
            _notificationHandle = CreateNotification();

            SetReceiver();

            AlertLbl.Text = EmbeddedResources.GetString("AlertDevicesCount");

            AddDeviceImg.Selectable = false;
            // A 42-pixel circle centred in the button; at the designer size of 200×120 its box
            // starts at (79, 39).
            var path = new GraphicsPath();
            path.AddEllipse((AddDeviceImg.Width / 2.0f) - 21, (AddDeviceImg.Height / 2.0f) - 21, 42, 42);
            AddDeviceImg.AddRegion(new Region(path));

            // In add-device mode the overview starts hidden, and OverviewPanel_Shown clicks
            // PairBtn when a UR receiver has a free slot.
            Visible = !CmdLineArgs.AddDevice;

            UpdateUI();
        }

        #region Events

        /// <summary>
        /// Only WM_DEVICECHANGE arrival and removal-complete events for device interfaces are acted
        /// on; every message, handled or not, is passed on to the base class.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x0219) // WM_DEVICECHANGE
            {
                switch (m.WParam.ToInt32())
                {
                    case 0x8000: // DBT_DEVICEARRIVAL
                        // The common header is read first, because only device-interface
                        // broadcasts carry the larger structure read below.
                        var arrival = m.LParam.ToStructure<NativeMethods.DEV_BROADCAST_HDR>();
                        if (arrival.dbch_devicetype != NativeMethods.DBT_DEVTYP_DEVICEINTERFACE)
                            break;

                        var interfaceInfo = m.LParam.ToStructure<NativeMethods.DEV_BROADCAST_DEVICEINTERFACE>();
                        // Registration covers all interface classes, so every arrival and removal
                        // reaches this window; only interfaces that pass IsdravaNo are handled.
                        if (!DevicePathEx.IsdravaNo(interfaceInfo.dbcc_name))
                            break;

                        uint instanceHandle = 0;
                        bool isInstalled;
                        // If the instance handle and install state cannot be read, the arrival is
                        // dropped without queuing or logging.
                        if (!DevicePathEx.GetDeviceInstanceHandleAndInstallState(interfaceInfo.dbcc_name,
                            out instanceHandle, out isInstalled))
                            break;

                        if (isInstalled)
                        {
                            var devPath = new DevicePathEx(interfaceInfo.dbcc_name, instanceHandle);
                            // Repeated arrival messages for a path already queued are ignored, so
                            // each device is handled once per timer pass.
                            if (_arrivedDevices.Exists(d => d.Path.Equals(devPath.Path)))
                                break;

                            _arrivedDevices.Add(devPath);
                            // While uninstalled devices are pending, the arrival just waits in the
                            // queue; the removal branch starts the timer once the last of them
                            // goes.
                            if (_waitingDevices.Count == 0)
                            {
                                // restart the timer if it's already running
                                _devicesTimer.Stop();
                                _devicesTimer.Start();

                                // A running countdown is restarted so it again gets its full
                                // interval from this arrival.
                                if (_disconnectingTimer.Enabled)
                                {
                                    _disconnectingTimer.Stop();
                                    _disconnectingTimer.Start();
                                }
                            }
                        }
                        else
                        {
                            _waitingDevices.Add(interfaceInfo.dbcc_name);
                            // Stopping the device timer holds every queued arrival until the
                            // uninstalled device is removed.
                            _devicesTimer.Stop();
                            // Records whether a disconnect countdown was running, so a later
                            // removal can resume it; a second such device keeps the record.
                            _restartDisconnectTimer |= _disconnectingTimer.Enabled;
                            _disconnectingTimer.Stop();
                            Log.WriteLine("WARNING: driver not installed for device: " + interfaceInfo.dbcc_name);
                            Log.WriteLine(string.Format("  Waiting for the removal of {0} device(s).",
                                _waitingDevices.Count));
                        }
                        break;

                    case 0x8004: // DBT_DEVICEREMOVECOMPLETE
                        var removal = m.LParam.ToStructure<NativeMethods.DEV_BROADCAST_HDR>();
                        if (removal.dbch_devicetype != NativeMethods.DBT_DEVTYP_DEVICEINTERFACE)
                            break;

                        var remInterfaceInfo = m.LParam.ToStructure<NativeMethods.DEV_BROADCAST_DEVICEINTERFACE>();

                        if (DevicePathEx.IsdravaNo(remInterfaceInfo.dbcc_name))
                        {
                            // Once the last waiting device is removed, both timers go on as they
                            // were stopped: the queued arrivals and a countdown that was running.
                            if (_waitingDevices.Remove(remInterfaceInfo.dbcc_name))
                            {
                                Log.WriteLine("Waiting device removed: " + remInterfaceInfo.dbcc_name);
                                Log.WriteLine(string.Format("  Waiting for the removal of {0} device(s).",
                                    _waitingDevices.Count));
                                if (_waitingDevices.Count == 0)
                                {
                                    _devicesTimer.Start();
                                    if (_restartDisconnectTimer)
                                        _disconnectingTimer.Start();
                                    _restartDisconnectTimer = false;
                                }
                            }
                            else
                            {
                                // A removed device that was not waiting is dropped from the queue,
                                // so the next pass does not treat it as arrived; the pass then
                                // finds it missing among connected devices.
                                _arrivedDevices.RemoveAll(d => d.Path.Equals(remInterfaceInfo.dbcc_name.ToUpperInvariant()));

                                _devicesTimer.Stop();
                                _devicesTimer.Start(); // restart the timer if it's already running

                                if (_restartDisconnectTimer)
                                    _disconnectingTimer.Start();
                                _restartDisconnectTimer = false;
                            }
                        }

                        break;
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Removals are handled before arrivals, so a receiver that re-enumerated within one pass
        /// is first taken out and then added back.
        /// </summary>
        private void OnDevicesTimer_Elapsed(object source, ElapsedEventArgs e)
        {
            // Determine removed devices

            foreach (var dev in _connectedDevices.ToList())
            {
                if (!dev.IsDeviceConnected)
                {
                    Log.WriteLine(string.Format("Removed: {0}", dev));
                    _connectedDevices.Remove(dev);

                    // Losing the current receiver stops all tracking. If that was expected the
                    // countdown starts; otherwise the panels close, unless a receiver alert is
                    // open, in which case processing goes on.
                    if (dev.Id == Receiver.Id)
                    {
                        StopTrackingAll();

                        if (_expectReconnecting)
                        {
                            _disconnectingTimer.Start();
                            Log.WriteLine("Receiver removed as expected.");
                        }
                        else
                        {
                            if (_alertUR == null)
                            {
                                Log.WriteLine("Unexpected receiver removal (" + dev.Path + ")");
                                // Returning skips the arrival pass and the Clear, so queued
                                // arrivals are left in place.
                                Close(string.Format(EmbeddedResources.GetString("ReceiverUnplugged"), Receiver.Name));
                                return;
                            }
                        }
                    }

                    // Once only one receiver is left, the too-many-receivers alert closes and the
                    // remaining one becomes Receiver; for example two receivers with one unplugged
                    // gives a count of 1.
                    if (_alertUR != null && ReceiversCount == 1)
                    {
                        _alertUR.Close();
                        _alertUR = null;
                        SetReceiver();
                        UpdateUI();
                    }

                    // The cable alert closes once no cable-connected device of the type being
                    // paired is connected.
                    if (_alertCable != null &&
                        !ExistsCableConnection(_deviceTypeToBePaired))
                    {
                        _alertCable.Close();
                        _alertCable = null;
                    }
                }
            }

            // Determine arrived devices

            foreach (var device in _arrivedDevices)
            {
                // A receiver in DFU mode is never added to _connectedDevices; it is only passed to
                // a waiting update thread.
                if (device.IsReceiverInDfuMode)
                {
                    Log.WriteLine(string.Format("Arrived: receiver in DFU {0}", device));

                    // Read once: the update thread sets the field to null when its wait ends.
                    var dfuEvent = _dfuEvent;
                    if (dfuEvent != null)
                    {
                        _dfuDevicePath = device;
                        dfuEvent.Set();
                    }
                    continue;
                }

                if (device.IsDeviceTrackable())
                {
                    if (device.IsReceiver && !device.IsDeviceConnected)
                    {
                        Log.WriteLine("Receiver not ready. Delaying processing. Path: " + device.Path);
                        // Returning here skips the Clear at the end, so this entry and any later
                        // ones stay queued for the next timer pass, which is started here.
                        _devicesTimer.Start();
                        return; // wait a moment to check receiver readyness
                    }

                    Log.WriteLine(string.Format("Arrived: {0}", device));

                    // Compared by path so a device already known is not added twice; the DFU
                    // signal below fires only for a newly added entry.
                    if (!_connectedDevices.Exists(d => d.Path == device.Path))
                    {
                        _connectedDevices.Add(device);

                        // This is the update thread's second signal: the receiver showing up again
                        // at its normal path after flashing.
                        var dfuEvent = _dfuEvent;
                        if (dfuEvent != null)
                            if (Receiver.DevicePath.Path.Equals(device.Path)) // When the receiver re-enumerates
                            {
                                dfuEvent.Set();
                            }
                    }

                    // The expected return of the current receiver: the countdown stops, Receiver
                    // is rebuilt, and during pairing the new pairing is looked for.
                    if (device.Id == Receiver.Id && _alertUR == null && _expectReconnecting)
                    {
                        _expectReconnecting = false;
                        _disconnectingTimer.Stop();

                        Log.WriteLine("Receiver arrived as expected. Path: " + device.Path);

                        // Snapshot taken before SetReceiver replaces Receiver, so old and new
                        // pairings can be compared by slot.
                        var prevDevices = Receiver.ConnectedDevices.ToList();
                        SetReceiver();

                        if (_pairingPanel != null)
                        {
                            var pairingFound = false;

                            // The first slot not in the snapshot is taken as the new pairing; with
                            // slots {0, 2} before and {0, 1, 2} after, slot 1 is reported to the
                            // pairing panel.
                            foreach (var dev in Receiver.ConnectedDevices)
                                if (!prevDevices.Any(d => d.SlotIndex == dev.SlotIndex)) // is it a new device?
                                {
                                    if (_alertUR != null)
                                    {
                                        _alertUR.Close();
                                        _alertUR = null;
                                    }

                                    if (dev.DevicePath != null)
                                    {
                                        _pairingPanel.OnPairingDone(dev.DevicePath);
                                        pairingFound = true;
                                    }
                                    else
                                        Log.WriteLine("ERROR: device path not set.");

                                    break;
                                }

                            // If no new slot was found or its path was missing, the overview is
                            // rebuilt and the pairing panel is not told.
                            if (!pairingFound)
                            {
                                UpdateUI();
                                Log.WriteLine("New pairing not found.");
                            }
                        }
                        else
                            UpdateUI();

                    }

                    // A second receiver with a different Id gets the TooManyReceivers alert. It is
                    // posted with BeginInvoke, so _alertUR stays null until the posted action
                    // runs.
                    if (device.IsReceiver && device.Id != Receiver.Id && _alertUR == null)
                    {
                        BeginInvoke(new Action(() =>
                        {
                            _alertUR = new AlertPanel();
                            _alertUR.Owner = this;
                            _alertUR.ShowWithoutDialogResult(EmbeddedResources.GetString("TooManyReceivers"), AlertPanelButtons.Close);
                        }));
                    }
                }
            }

            // Reached only when every queued entry was looked at, so each arrival is handled once.
            _arrivedDevices.Clear();
        }

        /// <summary>
        /// At first show, more than one connected receiver opens the alert. In add-device mode with
        /// a UR receiver that has a free slot, pairing starts at once.
        /// </summary>
        private void OverviewPanel_Shown(object sender, EventArgs e)
        {
            if (ReceiversCount > 1)
            {
                _alertUR = new AlertPanel(this);
                _alertUR.ShowWithoutDialogResult(EmbeddedResources.GetString("TooManyReceivers"), AlertPanelButtons.Close);
            }

            if (CmdLineArgs.AddDevice && Receiver != null && Receiver.IsUR &&
                Receiver.ConnectedDevices.Count < Receiver.MaxSlotCount)
                PairBtn.PerformClick();
        }

        /// <summary>
        /// Each time the panel is shown again it drops the pairing panel and rebuilds the UI. A
        /// pending reconnect is cleared only when no receiver alert is open.
        /// </summary>
        private void OverviewPanel_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                if (_alertUR == null)
                    _expectReconnecting = false;

                _pairingPanel = null;
                UpdateUI();

                if (TabMode)
                {
                    ActiveControl = null;
                    ActivateTabMode();
                }
            }
        }

        /// <summary>
        /// With a UR receiver this button closes the panel; otherwise it is the Continue button and
        /// starts pairing.
        /// </summary>
        private void OverviewCloseBtn_Click(object sender, EventArgs e)
        {
            if (Receiver.IsUR)
            {
                base.CloseBtn_Click(sender, e);
                return;
            }

            PairDevice_Click(sender, e);
        }

        /// <summary>
        /// Forwards to the base close handler.
        /// </summary>
        protected override void CloseBtn_Click(object sender, EventArgs e)
        {
            base.CloseBtn_Click(sender, e);
        }

        private void MainPanel_MouseDown(object sender, MouseEventArgs e)
        {
            BaseMouseDown(sender, e);
        }

        private void MinimizeBtn_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Turns off the add controls and every device panel while the receiver frees the slot.
        /// Setting _expectReconnecting makes its drop-off start the countdown, and the controls
        /// come back when its return rebuilds the UI. The sender's Tag is read as the slot index.
        /// </summary>
        private void Device_DeleteClicked(object sender, EventArgs e)
        {
            ActiveControl = null;

            PairBtn.Enabled = false;
            AddDeviceImg.Enabled = false;

            _expectReconnecting = true;

            foreach (var temp in _temporaryControls)
                temp.Enabled = false;

            var slotIndex = Convert.ToInt32((sender as Control).Tag);
            if (!Receiver.FreeSlot(slotIndex))
                Log.WriteLine(string.Format("Remove pairing failed on slot {0}, receiver: {1}", slotIndex, Receiver.DevicePath.Path));
        }

        /// <summary>
        /// Hides the overview first. For a non-UR receiver the pairing type follows the receiver
        /// type, and an OK or Abort from the pairing dialog closes the form. For a UR receiver the
        /// overview is shown again only if device selection returns OK.
        /// </summary>
        private void PairDevice_Click(object sender, EventArgs e)
        {
            Hide();

            _deviceTypeToBePaired = DeviceType.None;
            if (!Receiver.IsUR)
            {
                _deviceTypeToBePaired = Receiver.Type == ReceiverType.SMW
                    ? DeviceType.SMW
                    : DeviceType.SMPW;

                _pairingPanel = new PairingPanel(_deviceTypeToBePaired);
                DialogResult result = _pairingPanel.ShowDialog(this);
                if (result == DialogResult.OK || result == DialogResult.Abort)
                    Close();
                return;
            }

            if (this.ShowDialog<DeviceSelectionPanel>() == DialogResult.OK)
                Show();
        }

        /// <summary>
        /// Releases the device notification registration and the current receiver's resources when
        /// the form closes.
        /// </summary>
        private void OverviewPanel_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_notificationHandle != IntPtr.Zero)
                NativeMethods.UnregisterDeviceNotification(_notificationHandle);

            if (Receiver != null)
                Receiver.Dispose();
        }

        /// <summary>
        /// The receiver did not return within the countdown, so the unplugged message is shown and
        /// all panels close.
        /// </summary>
        private void DisconnectingTimer_Elapsed(object sender, EventArgs e)
        {
            _disconnectingTimer.Stop();

            Close(string.Format(EmbeddedResources.GetString("ReceiverUnplugged"), Receiver.Name));
        }
        #endregion

        /// <summary>
        /// Compares each device's Pid with the DeviceType's numeric value, so only cable-connected
        /// devices of exactly that type count.
        /// </summary>
        public bool ExistsCableConnection(DeviceType type)
        {
            return _connectedDevices.Exists(d => d.IsCableConnected && d.Pid == (int)type);
        }

        /// <summary>
        /// Builds a context from the paired device with the same path, starts it against hWnd and
        /// records it; a path not paired to the receiver returns null and tracks nothing.
        /// </summary>
        public DeviceContext StartTracking(DevicePathEx devPath, IntPtr hWnd)
        {
            if (Receiver.ConnectedDevices.Exists(d => d.DevicePath.Path.Equals(devPath.Path)))
            {
                var devContext = new DeviceContext(Receiver.ConnectedDevices.First(d => d.DevicePath.Path.Equals(devPath.Path)));
                devContext.StartTracking(hWnd);
                _trackingDevices.Add(devContext);
                return devContext;
            }

            return null;
        }

        /// <summary>
        /// Starts a fresh set for every paired device of the given type and returns the live list,
        /// which later StartTracking and StopTrackingAll calls change.
        /// </summary>
        public IList<DeviceContext> StartTrackingAll(IntPtr hWnd, DeviceType type)
        {
            if (_trackingDevices.Count > 0)
                Log.WriteLine("Method called but list of tracking devices is not empty");

            _trackingDevices.Clear();

            foreach (var dev in Receiver.ConnectedDevices.FindAll(d => d.Type == type))
                StartTracking(dev.DevicePath, hWnd);

            return _trackingDevices;
        }

        /// <summary>
        /// Each StopTracking runs on the thread pool without being awaited, so the list is empty
        /// before those calls finish.
        /// </summary>
        public void StopTrackingAll()
        {
            foreach (var dev in _trackingDevices)
                Task.Run(() => dev.StopTracking());
            _trackingDevices.Clear();
        }

        /// <summary>
        /// The kept device is taken out first so StopTrackingAll leaves it running, then put back
        /// only if it had been tracked.
        /// </summary>
        public void StopTrackingAllExcept(DeviceContext device)
        {
            var tracked = _trackingDevices.Remove(device);

            StopTrackingAll();
            if (tracked)
                _trackingDevices.Add(device);
        }

        /// <summary>
        /// A cable-connected device of the wanted type blocks pairing: the alert is shown and the
        /// owner stays visible.
        /// </summary>
        public void ShowPairingPanel(Form owner, DeviceType deviceType)
        {
            _deviceTypeToBePaired = deviceType;
            if (ExistsCableConnection(_deviceTypeToBePaired))
            {
                _alertCable = new AlertPanel(this);
                _alertCable.ShowWithoutDialogResult(
                    string.Format(EmbeddedResources.GetString("CableConnected"),
                    DeviceInfo.GetDeviceName(_deviceTypeToBePaired)), AlertPanelButtons.Back);

                _alertCable = null;
                return;
            }

            owner.Hide();

            // Adding a mouse-type device when a mouse is already paired needs receiver firmware
            // 1.04 or newer. Version compares each part as a number, so 1.10 counts as newer than
            // 1.04 and 1.03 leads to the update dialog.
            if (DeviceInfo.IsMouseType(deviceType) && Receiver?.ConnectedDevices.Any(d => d.IsMouse) == true)
            {
                Log.WriteLine("Receiver has mouse pairings.");

                var version = new Version(Instance.Receiver.VersionNumber);
                if (version.CompareTo(new Version("1.04")) < 0)
                {
                    Log.WriteLine(string.Format("Receiver firmware version is old ({0}).", version));
                    DialogResult updateResult = new DeviceUpdatePanel().ShowDialog(owner);
                    if (updateResult != DialogResult.OK)
                    {
                        Log.WriteLine("ERROR in DeviceUpdatePanel.");
                        if (updateResult == DialogResult.Abort)
                            CloseAllPanels();
                        return;
                    }
                }
            }

            // Only a UR receiver is expected to drop off during pairing; for others, a removal
            // during pairing closes the panels.
            _expectReconnecting = Receiver.IsUR;

            _pairingPanel = new PairingPanel(deviceType);
            // OK is passed on as the owner's dialog result, and Abort closes every panel.
            DialogResult pairingResult = _pairingPanel.ShowDialog(owner);
            if (pairingResult == DialogResult.OK)
                owner.DialogResult = DialogResult.OK;
            else if (pairingResult == DialogResult.Abort)
                CloseAllPanels();
        }

        /// <summary>
        /// Refuses and closes everything if a receiver is already in DFU mode. Otherwise it starts
        /// the worker and returns true at once, with the result delivered later through doneAction.
        /// </summary>
        public bool UpdateFirmware(Form owner, Action<bool> doneAction)
        {
            Percent = 0;

            foreach (var dev in _connectedDevices)
                if (dev.IsReceiverInDfuMode)
                {
                    Close(EmbeddedResources.GetString("DeviceUpdateErrorDfu"));
                    return false;
                }

            // Percent moves 2 to 5 through the DFU switch, FlashDevice writes progress through the
            // ref, then 96 after flashing and 100 once the receiver is back.
            var thread = new Thread(() =>
            {
                var updateSuccess = false;
                Percent = 2;

                // Arrivals signal this only while it is non-null, so it is made before the
                // receiver switches and comes back in DFU mode.
                _dfuEvent = new ManualResetEvent(false);

                var success = Receiver.SwitchToDfuMode();
                Log.WriteLine(string.Format("Receiver switched to DFU mode: {0}", success));

                Percent = 3;

                Percent = 4;

                // Waits up to 30 seconds for the timer handler to see the receiver arrive in DFU
                // mode.
                if (_dfuEvent.WaitOne(30000))
                {
                    // Reset so the second wait blocks until the receiver re-enumerates, rather
                    // than returning at once on the first signal.
                    _dfuEvent.Reset();

                    Percent = 5;

                    // A result of 0 means the flash succeeded; any other value is logged as an
                    // error code.
                    var result = DeviceUpdate.FlashDevice(_dfuDevicePath.Path, (int)Receiver.Type, ref percent);

                    if (result == 0) // Success
                    {
                        Percent = 96;

                        // Second 30-second wait, for the receiver to come back at its normal path.
                        if (_dfuEvent.WaitOne(30000))
                        {
                            Percent = 100;
                            updateSuccess = true;

                            Thread.Sleep(500);
                        }
                        else
                            Log.WriteLine("ERROR: error or timeout whilst waiting for receiver re-enumeration.");
                    }
                    else
                        Log.WriteLine(string.Format("ERROR: device update failed with error {0}.", result));
                }
                else
                    Log.WriteLine("ERROR: error or timeout whilst waiting for DFU re-enumeration.");

                // Cleared before the UI step so later arrivals no longer signal a finished update.
                _dfuEvent = null;

                // Invoke blocks the worker until the UI thread has restored the countdown interval
                // and, on failure, stopped it and shown the error with the reached percent in
                // place of {0}.
                Invoke(new Action(() =>
                {
                    _disconnectingTimer.Interval = DISCONNECT_TIMER_INTERVAL;

                    if (!updateSuccess)
                    {
                        Log.WriteLine(string.Format("Display update error message (percent: {0}).", Percent));
                        _disconnectingTimer.Stop();

                        AlertPanel.Show(EmbeddedResources.GetString("DeviceUpdateFailure").Replace("{0}", Percent.ToString()),
                            AlertPanelButtons.OK);
                    }
                }));

                // Called on the worker thread, after the UI step has finished.
                doneAction?.Invoke(updateSuccess);
            });

            // Set before the thread starts, so the receiver leaving for DFU mode starts a
            // 120-second countdown instead of closing the panels after 3 seconds.
            _expectReconnecting = true;
            _disconnectingTimer.Interval = 120 * 1000;
            Percent = 1;
            thread.Start();
            return true;
        }

        #region Private Methods

        /// <summary>
        /// The size field must hold the structure size for the registration call. With the
        /// all-interface-classes flag, arrivals of every class come in, which is why WndProc
        /// filters them.
        /// </summary>
        private IntPtr CreateNotification()
        {
            var devInterface = new NativeMethods.DEV_BROADCAST_DEVICEINTERFACE();
            devInterface.dbcc_size = (uint)Marshal.SizeOf(devInterface);
            devInterface.dbcc_devicetype = NativeMethods.DBT_DEVTYP_DEVICEINTERFACE;
            devInterface.dbcc_classguid = NativeMethods.HidGuid;

            return NativeMethods.RegisterDeviceNotification(Handle, ref devInterface,
                    NativeMethods.DEVICE_NOTIFY_WINDOW_HANDLE | NativeMethods.DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
        }

        /// <summary>
        /// Does nothing when no receiver is connected. The first receiver in the list becomes
        /// Receiver, and a path that is neither UR nor DR throws.
        /// </summary>
        private void SetReceiver()
        {
            if (ReceiversCount == 0)
                return;

            var receiverPath = _connectedDevices.First(d => d.IsReceiver);
            // The replaced receiver's handle is released.
            Receiver?.Dispose();
            if (receiverPath.IsUR)
                Receiver = new UniversalReceiver(receiverPath);
            else if (receiverPath.IsDR)
                Receiver = new DedicatedReceiver(receiverPath);
            else
                throw new ArgumentException("Unknown receiver type: " + receiverPath.Path);

            // On a receiver error, any open receiver alert is replaced by the not-responding
            // alert, and the pairing panel's timer is stopped.
            if (Receiver.IsWithError)
            {
                if (_alertUR != null)
                {
                    _alertUR.Close();
                    _alertUR = null;
                }

                if (_pairingPanel != null)
                    _pairingPanel.StopTimer();

                // Posted with BeginInvoke, so the alert opens after the current constructor or
                // timer pass returns.
                BeginInvoke(new Action(() =>
                {
                    _alertUR = new AlertPanel(this);
                    _alertUR.ShowWithoutDialogResult(EmbeddedResources.GetString("ReceiverNotResponse"), AlertPanelButtons.Close);
                }));
            }
        }

        /// <summary>
        /// Needs a non-null Receiver. It switches every label, image and button between the UR and
        /// non-UR layouts, then rebuilds the temporary controls.
        /// </summary>
        private void UpdateUI()
        {
            BackgroundImage = Receiver.IsUR ? Resources.SmartUI_BG_Overview : Resources.SmartUI_BG_Pairing;
            // The form is kept 2 pixels larger than its background image in each dimension.
            Size = BackgroundImage.Size + new Size(2, 2);

            AppName.Text = EmbeddedResources.GetString(Receiver.IsUR ? "AdvancedSettings" : "PairingAppName");
            TitleLbl.Text = EmbeddedResources.GetString(Receiver.IsUR ? "UniversalReceiver" : "Welcome");
            OverviewCloseBtn.Text = EmbeddedResources.GetString(Receiver.IsUR ? "Close" : "Continue");
            // The button is 60 pixels wider than its text and its right edge stays 32 pixels from
            // the form's right edge.
            OverviewCloseBtn.Width = OverviewCloseBtn.MeasureText().Width + 60;
            OverviewCloseBtn.Left = Width - OverviewCloseBtn.Width - 32;

            ReceiverInfoLbl.Visible = !Receiver.IsUR;
            ContinueLbl.Visible = !Receiver.IsUR;
            ContinueLbl.SelectionAlignment = HorizontalAlignment.Center;

            PairedDevicesLbl.Visible = Receiver.IsUR;
            AddDeviceImg.Visible = Receiver.IsUR;
            PairBtn.Visible = Receiver.IsUR;

            // Layout is suspended while old controls are removed and new ones added, and resumed
            // at the end.
            SuspendLayout();

            RemoveTemporaryControls();

            if (Receiver.IsUR)
            {
                PairBtn.Text = EmbeddedResources.GetString("AddDevice");
                PairBtn.Width = PairBtn.MeasureText().Width + 60;
                PairBtn.Top = 337;
                PairBtn.Left = AddDeviceImg.Left + (AddDeviceImg.Width - PairBtn.Width) / 2;

                ReceiverImg.Image = Resources.SmartUI_Universal_Receiver;

                var paired = Receiver.ConnectedDevices;

                PairedDevicesLbl.Text = string.Format(EmbeddedResources.GetString("PairedDevicesCount"), paired.Count);

                // At full capacity the max-devices alert shows and adding is disabled along with
                // the inactive icon.
                var maxReached = paired.Count == Receiver.MaxSlotCount;

                AlertPnl.Visible = maxReached;
                PairBtn.Enabled = !maxReached;
                AddDeviceImg.Enabled = !maxReached;
                AddDeviceImg.Image = maxReached ?
                    Resources.SmartUI_icon_add_device_inactive :
                    Resources.SmartUI_icon_add_device;

                // adding temporary controls
                for (var i = 0; i < paired.Count; i++)
                {
                    var devPanel = new DevicePanel(paired[i]);
                    devPanel.DeleteClicked += Device_DeleteClicked;
                    // Tab order follows slot index, offset by 2.
                    devPanel.TabIndex = paired[i].SlotIndex + 2;
                    devPanel.TabStop = false;
                    // Position (i + 1) mod 3 picks the column and i > 1 the row: i = 0 and 1 go in
                    // columns 1 and 2 of the first row, and i = 2, 3, 4 go in columns 0, 1, 2 of
                    // the second row.
                    devPanel.Location = _startPoint +
                        new Size((devPanel.Width + 10) * ((i + 1) % 3), (i > 1) ? (devPanel.Height + 10) : 0);

                    devPanel.DeleteBtn.TabIndex = 0;
                    devPanel.DeleteBtn.TabStop = false;

                    _temporaryControls.Add(devPanel);
                }
            }
            else
            {
                AlertPnl.Visible = false;

                // The resource text is RTF with {1} and {2} placeholders, filled with the receiver
                // name and firmware version.
                var infoText = new StringBuilder(EmbeddedResources.GetString("NameFirmwareVersion"));
                infoText.Replace("{1}", Receiver.Name);
                infoText.Replace("{2}", Receiver.VersionNumber);

                ReceiverInfoLbl.Rtf = infoText.ToString();

                ReceiverImg.Image = Receiver.Type == ReceiverType.SMW ?
                    Resources.SmartUI_SMW_Receiver : Resources.SmartUI_SMPW_Receiver;

                var paired = Receiver.ConnectedDevices;
                // The device picture and the Continue text are added only when exactly one device
                // is paired; otherwise neither appears.
                if (paired.Count == 1)
                {
                    var device = paired[0];

                    var pb = DevicePanel.GetDevicePictureBox(device.Type);
                    pb.Location = new Point(268, 212);
                    pb.MouseDown += MainPanel_MouseDown;

                    _temporaryControls.Add(pb);

                    ContinueLbl.Rtf = EmbeddedResources.GetString("PressContinue").Replace("{0}",
                        DeviceInfo.GetDeviceName(device.Type));
                }
            }

            AddTemporaryControls();
            ResumeLayout();
        }

        /// <summary>
        /// Adds the controls collected by UpdateUI, after RemoveTemporaryControls has emptied the
        /// previous set.
        /// </summary>
        private void AddTemporaryControls()
        {
            foreach (var temp in _temporaryControls)
                Controls.Add(temp);
        }

        /// <summary>
        /// Each old control is disposed as well as removed, so every rebuild creates new controls.
        /// </summary>
        private void RemoveTemporaryControls()
        {
            foreach (var temp in _temporaryControls)
            {
                Controls.Remove(temp);
                temp.Dispose();
            }
            _temporaryControls.Clear();
        }

        /// <summary>
        /// Builds a transparent, centred label in 12-pixel Tahoma, sized to its text, that passes
        /// mouse-down to the form like the designer labels do.
        /// </summary>
        private Label CreateLabel(string text, FontStyle fontStyle)
        {
            var lbl = new Label
            {
                Font = new Font("Tahoma", 12, fontStyle, GraphicsUnit.Pixel)
            };

            lbl.MouseDown += MainPanel_MouseDown;
            lbl.BackColor = Color.Transparent;
            lbl.ForeColor = Color.Black;
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            lbl.Text = text;
            lbl.Width = lbl.MeasureText().Width;

            return lbl;
        }

        /// <summary>
        /// Shows the message with an OK button before closing every panel; Close with no argument
        /// is the plain form close.
        /// </summary>
        private void Close(string messageText)
        {
            AlertPanel.Show(messageText, AlertPanelButtons.OK);

            CloseAllPanels();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the designer controls and wires their events; PairBtn and AddDeviceImg share
        /// PairDevice_Click, and most labels pass mouse-down to MainPanel_MouseDown.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(OverviewPanel));
            this.AlertPnl = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.AlertLbl = new System.Windows.Forms.Label();
            this.AddDeviceImg = new _dorbeTo.NoSelectButton();
            this.FirmwareLbl = new System.Windows.Forms.Label();
            this.PairedDevicesLbl = new System.Windows.Forms.Label();
            this.PairBtn = new _dorbeTo.NoSelectButton();
            this.OverviewCloseBtn = new _dorbeTo.NoSelectButton();
            this.TitleLbl = new System.Windows.Forms.Label();
            this.AppName = new System.Windows.Forms.Label();
            this.ReceiverImg = new System.Windows.Forms.PictureBox();
            this.MinimizeBtn = new _dorbeTo.NoSelectButton();
            this.CloseBtn = new _dorbeTo.NoSelectButton();
            this.ReceiverInfoLbl = new _dorbeTo.TransparentLabel();
            this.ContinueLbl = new _dorbeTo.TransparentLabel();
            this.AlertPnl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReceiverImg)).BeginInit();
            this.SuspendLayout();
            // 
            // AlertPnl
            // 
            this.AlertPnl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.AlertPnl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))));
            this.AlertPnl.Controls.Add(this.pictureBox1);
            this.AlertPnl.Controls.Add(this.AlertLbl);
            this.AlertPnl.Location = new System.Drawing.Point(1, 601);
            this.AlertPnl.Name = "AlertPnl";
            this.AlertPnl.Size = new System.Drawing.Size(732, 50);
            this.AlertPnl.TabIndex = 25;
            this.AlertPnl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::_dorbeTo.Properties.Resources.SmartUI_icon_alert_small;
            this.pictureBox1.Location = new System.Drawing.Point(30, 15);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(24, 20);
            this.pictureBox1.TabIndex = 27;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // AlertLbl
            // 
            this.AlertLbl.BackColor = System.Drawing.Color.Transparent;
            this.AlertLbl.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.AlertLbl.ForeColor = System.Drawing.Color.White;
            this.AlertLbl.Location = new System.Drawing.Point(76, 10);
            this.AlertLbl.Name = "AlertLbl";
            this.AlertLbl.Size = new System.Drawing.Size(565, 32);
            this.AlertLbl.TabIndex = 26;
            this.AlertLbl.Text = "The maximum amount of devices is already paired. Please remove one device.";
            this.AlertLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AlertLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // AddDeviceImg
            // 
            this.AddDeviceImg.BackColor = System.Drawing.Color.Transparent;
            this.AddDeviceImg.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(217)))), ((int)(((byte)(217)))));
            this.AddDeviceImg.FlatAppearance.BorderSize = 0;
            this.AddDeviceImg.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.AddDeviceImg.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.AddDeviceImg.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AddDeviceImg.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.AddDeviceImg.HoverImage = global::_dorbeTo.Properties.Resources.SmartUI_icon_add_device_hover;
            this.AddDeviceImg.Image = global::_dorbeTo.Properties.Resources.SmartUI_icon_add_device;
            this.AddDeviceImg.Location = new System.Drawing.Point(36, 212);
            this.AddDeviceImg.Name = "AddDeviceImg";
            this.AddDeviceImg.Size = new System.Drawing.Size(200, 120);
            this.AddDeviceImg.TabIndex = 24;
            this.AddDeviceImg.TabStop = false;
            this.AddDeviceImg.UseVisualStyleBackColor = false;
            this.AddDeviceImg.Click += new System.EventHandler(this.PairDevice_Click);
            // 
            // FirmwareLbl
            // 
            this.FirmwareLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.FirmwareLbl.BackColor = System.Drawing.Color.Transparent;
            this.FirmwareLbl.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.FirmwareLbl.ForeColor = System.Drawing.Color.Gray;
            this.FirmwareLbl.Location = new System.Drawing.Point(518, 161);
            this.FirmwareLbl.Name = "FirmwareLbl";
            this.FirmwareLbl.Size = new System.Drawing.Size(200, 15);
            this.FirmwareLbl.TabIndex = 21;
            this.FirmwareLbl.Text = "FW: x.xx";
            this.FirmwareLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.FirmwareLbl.Visible = false;
            this.FirmwareLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // PairedDevicesLbl
            // 
            this.PairedDevicesLbl.BackColor = System.Drawing.Color.Transparent;
            this.PairedDevicesLbl.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.PairedDevicesLbl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))));
            this.PairedDevicesLbl.Location = new System.Drawing.Point(31, 147);
            this.PairedDevicesLbl.Name = "PairedDevicesLbl";
            this.PairedDevicesLbl.Size = new System.Drawing.Size(450, 25);
            this.PairedDevicesLbl.TabIndex = 23;
            this.PairedDevicesLbl.Text = "Currently paired devices (5/5)";
            this.PairedDevicesLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.PairedDevicesLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // PairBtn
            // 
            this.PairBtn.BackColor = System.Drawing.Color.White;
            this.PairBtn.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(217)))), ((int)(((byte)(217)))));
            this.PairBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.PairBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.PairBtn.HoverImage = null;
            this.PairBtn.Location = new System.Drawing.Point(78, 337);
            this.PairBtn.Name = "PairBtn";
            this.PairBtn.Size = new System.Drawing.Size(116, 28);
            this.PairBtn.TabIndex = 1;
            this.PairBtn.TabStop = false;
            this.PairBtn.Text = "Add device";
            this.PairBtn.UseVisualStyleBackColor = false;
            this.PairBtn.Click += new System.EventHandler(this.PairDevice_Click);
            // 
            // OverviewCloseBtn
            // 
            this.OverviewCloseBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OverviewCloseBtn.BackColor = System.Drawing.Color.White;
            this.OverviewCloseBtn.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(217)))), ((int)(((byte)(217)))));
            this.OverviewCloseBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.OverviewCloseBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.OverviewCloseBtn.HoverImage = null;
            this.OverviewCloseBtn.Location = new System.Drawing.Point(592, 667);
            this.OverviewCloseBtn.Name = "OverviewCloseBtn";
            this.OverviewCloseBtn.Size = new System.Drawing.Size(105, 28);
            this.OverviewCloseBtn.TabIndex = 7;
            this.OverviewCloseBtn.TabStop = false;
            this.OverviewCloseBtn.Text = "Close";
            this.OverviewCloseBtn.UseVisualStyleBackColor = false;
            this.OverviewCloseBtn.Click += new System.EventHandler(this.OverviewCloseBtn_Click);
            // 
            // TitleLbl
            // 
            this.TitleLbl.BackColor = System.Drawing.Color.Transparent;
            this.TitleLbl.Font = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.TitleLbl.ForeColor = System.Drawing.Color.Black;
            this.TitleLbl.Location = new System.Drawing.Point(31, 58);
            this.TitleLbl.Name = "TitleLbl";
            this.TitleLbl.Size = new System.Drawing.Size(340, 25);
            this.TitleLbl.TabIndex = 24;
            this.TitleLbl.Text = "SpaceMouse Wireless Receiver";
            this.TitleLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.TitleLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // AppName
            // 
            this.AppName.BackColor = System.Drawing.Color.Transparent;
            this.AppName.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.AppName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(113)))), ((int)(((byte)(113)))), ((int)(((byte)(113)))));
            this.AppName.Location = new System.Drawing.Point(31, 36);
            this.AppName.Name = "AppName";
            this.AppName.Size = new System.Drawing.Size(340, 20);
            this.AppName.TabIndex = 30;
            this.AppName.Text = "dravaNo Pairing";
            this.AppName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AppName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // ReceiverImg
            // 
            this.ReceiverImg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ReceiverImg.BackColor = System.Drawing.Color.Transparent;
            this.ReceiverImg.Location = new System.Drawing.Point(518, 41);
            this.ReceiverImg.Name = "ReceiverImg";
            this.ReceiverImg.Size = new System.Drawing.Size(200, 120);
            this.ReceiverImg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.ReceiverImg.TabIndex = 19;
            this.ReceiverImg.TabStop = false;
            this.ReceiverImg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // MinimizeBtn
            // 
            this.MinimizeBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.MinimizeBtn.BackColor = System.Drawing.Color.Transparent;
            this.MinimizeBtn.FlatAppearance.BorderSize = 0;
            this.MinimizeBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.MinimizeBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.MinimizeBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.MinimizeBtn.HoverImage = global::_dorbeTo.Properties.Resources.SmartUI_BTN_Min_hover;
            this.MinimizeBtn.Image = global::_dorbeTo.Properties.Resources.SmartUI_BTN_Min;
            this.MinimizeBtn.Location = new System.Drawing.Point(675, 5);
            this.MinimizeBtn.Margin = new System.Windows.Forms.Padding(0);
            this.MinimizeBtn.Name = "MinimizeBtn";
            this.MinimizeBtn.Size = new System.Drawing.Size(29, 22);
            this.MinimizeBtn.TabIndex = 8;
            this.MinimizeBtn.TabStop = false;
            this.MinimizeBtn.UseVisualStyleBackColor = false;
            this.MinimizeBtn.Click += new System.EventHandler(this.MinimizeBtn_Click);
            // 
            // CloseBtn
            // 
            this.CloseBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseBtn.BackColor = System.Drawing.Color.Transparent;
            this.CloseBtn.FlatAppearance.BorderSize = 0;
            this.CloseBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.CloseBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.CloseBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CloseBtn.HoverImage = global::_dorbeTo.Properties.Resources.SmartUI_BTN_Close_hover;
            this.CloseBtn.Image = global::_dorbeTo.Properties.Resources.SmartUI_BTN_Close;
            this.CloseBtn.Location = new System.Drawing.Point(704, 5);
            this.CloseBtn.Margin = new System.Windows.Forms.Padding(0);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(29, 22);
            this.CloseBtn.TabIndex = 9;
            this.CloseBtn.TabStop = false;
            this.CloseBtn.UseVisualStyleBackColor = false;
            this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // ReceiverInfoLbl
            // 
            this.ReceiverInfoLbl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ReceiverInfoLbl.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.ReceiverInfoLbl.ForeColor = System.Drawing.Color.Black;
            this.ReceiverInfoLbl.Location = new System.Drawing.Point(31, 129);
            this.ReceiverInfoLbl.Name = "ReceiverInfoLbl";
            this.ReceiverInfoLbl.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.ReceiverInfoLbl.Size = new System.Drawing.Size(492, 40);
            this.ReceiverInfoLbl.TabIndex = 31;
            this.ReceiverInfoLbl.Text = "";
            this.ReceiverInfoLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // ContinueLbl
            // 
            this.ContinueLbl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ContinueLbl.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.ContinueLbl.ForeColor = System.Drawing.Color.Black;
            this.ContinueLbl.Location = new System.Drawing.Point(31, 347);
            this.ContinueLbl.Name = "ContinueLbl";
            this.ContinueLbl.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.ContinueLbl.Size = new System.Drawing.Size(674, 20);
            this.ContinueLbl.TabIndex = 32;
            this.ContinueLbl.Text = "";
            this.ContinueLbl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            // 
            // OverviewPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(243)))), ((int)(((byte)(245)))));
            this.BackgroundImage = global::_dorbeTo.Properties.Resources.SmartUI_BG_Overview;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(734, 712);
            this.Controls.Add(this.ReceiverInfoLbl);
            this.Controls.Add(this.ContinueLbl);
            this.Controls.Add(this.AlertPnl);
            this.Controls.Add(this.AddDeviceImg);
            this.Controls.Add(this.FirmwareLbl);
            this.Controls.Add(this.PairedDevicesLbl);
            this.Controls.Add(this.PairBtn);
            this.Controls.Add(this.OverviewCloseBtn);
            this.Controls.Add(this.TitleLbl);
            this.Controls.Add(this.AppName);
            this.Controls.Add(this.ReceiverImg);
            this.Controls.Add(this.MinimizeBtn);
            this.Controls.Add(this.CloseBtn);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = global::_dorbeTo.Properties.Resources._3dxicon;
            this.MaximizeBox = false;
            this.Name = "OverviewPanel";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "dravaNo Pairing";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OverviewPanel_FormClosed);
            this.Shown += new System.EventHandler(this.OverviewPanel_Shown);
            this.VisibleChanged += new System.EventHandler(this.OverviewPanel_VisibleChanged);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            this.AlertPnl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReceiverImg)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Designer-created controls; UpdateUI switches several of them between the UR and non-UR
        /// layouts.
        /// </summary>
        private NoSelectButton CloseBtn;
        private NoSelectButton MinimizeBtn;
        private Label AppName;
        private PictureBox ReceiverImg;
        private NoSelectButton OverviewCloseBtn;
        private Label TitleLbl;
        private Label FirmwareLbl;
        private NoSelectButton PairBtn;
        private Label PairedDevicesLbl;
        private NoSelectButton AddDeviceImg;
        private System.Windows.Forms.Panel AlertPnl;
        private System.Windows.Forms.Label AlertLbl;
        private System.Windows.Forms.PictureBox pictureBox1;
        private TransparentLabel ReceiverInfoLbl;
        private TransparentLabel ContinueLbl;

        #endregion
    }
}
