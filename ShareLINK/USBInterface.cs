/*
 * Finds and watches USB and device-interface hardware. DeviceScan lists every present interface of
 * a given class, keyed by instance ID. USBScan walks each USB host controller's root hub and
 * nested hubs, storing every connected device under its hardware key with a bus path such as
 * "Bus0/Hub1/Port2"; Refresh rebuilds that table from scratch. USBWatcher registers a window for
 * USB device-interface notifications. Once that window forwards its messages to ProcessWndProc,
 * the watcher raises DeviceInserted or DeviceRemoved with a hardware key derived from the
 * interface path. USBDevice is the settable record the scan stores.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ShareLINK
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using Mantra.Shared.General;

    /// <summary>
    /// Maps instance ID to Win32.Device for each present interface of the class passed in. A second
    /// interface with the same instance ID makes Add throw ArgumentException, and the constructor
    /// fails.
    /// </summary>
    public class DeviceScan: Dictionary<string, Win32.Device>
    {
        internal DeviceScan(Guid DeviceInterfaceClass)
        {

            IntPtr hDevInfoSet = Win32.SetupDiGetClassDevs(ref DeviceInterfaceClass, 0, IntPtr.Zero,
                Win32.DIGCF_DEVICEINTERFACE | Win32.DIGCF_PRESENT);
            if (hDevInfoSet.ToInt64() != Win32.INVALID_HANDLE_VALUE)
            {
                IntPtr pBuff = Marshal.AllocHGlobal(2048);
                try
                {
                    bool bSuccess = true;
                    int nDev = 0;
                    do
                    {
                        Win32.Device d = new Win32.Device();
                        // The structures are held in locals, filled through the SetupAPI calls,
                        // and written back to d only when the detail call succeeds.
                        Win32.SP_DEVINFO_DATA da = d.da;
                        Win32.SP_DEVICE_INTERFACE_DATA dia = d.dia;
                        Win32.SP_DEVICE_INTERFACE_DETAIL_DATA didd = d.didd;
                        // The loop ends when enumeration returns false past the last interface.
                        bSuccess = Win32.SetupDiEnumDeviceInterfaces(hDevInfoSet, IntPtr.Zero,
                            ref DeviceInterfaceClass,
                            nDev, ref dia);
                        if (bSuccess)
                        {
                            int iRequiredSize = 0;
                            // Unlike DiskDeviceDriverKeys, a failed detail call here throws, with
                            // the Win32 error number as the message, instead of skipping the
                            // interface. The finally block still releases pBuff and the set.
                            bSuccess = Win32.SetupDiGetDeviceInterfaceDetail(hDevInfoSet, ref dia, ref didd, 2048,
                                ref iRequiredSize, ref da);
                            if (bSuccess)
                            {
                                StringBuilder sbDevInstID = new StringBuilder(2048);
                                Win32.SetupDiGetDeviceInstanceId(hDevInfoSet, ref da, sbDevInstID, 2048,
                                    out iRequiredSize);
                                d.InstanceID = sbDevInstID.ToString();
                                d.da = da;
                                d.dia = dia;
                                d.didd = didd;

                                this.Add(d.InstanceID, d);
                            }
                            else
                                throw new Exception(Marshal.GetLastWin32Error().ToString());
                        }
                        ++nDev;
                    } while (bSuccess);
                }
                finally
                {
                    Marshal.FreeHGlobal(pBuff);
                    Win32.SetupDiDestroyDeviceInfoList(hDevInfoSet);
                }
            }
        }
    }
    /// <summary>
    /// Holds the USB devices found under all host controllers, keyed by hardware key. The
    /// constructor fills the table at once, and Refresh can be called again to rebuild it.
    /// </summary>
    public class USBScan
    {
        private readonly Dictionary<string, USBDevice> _dictUSB;
        public USBScan()
        {
            _dictUSB = new Dictionary<string, USBDevice>();
            Refresh();
        }


        /// <summary>
        /// This is the dictionary indexer, so an unknown key throws KeyNotFoundException; check
        /// with Contains first.
        /// </summary>
        public USBDevice this[string sHardwareKey]
        {
            get { return _dictUSB[sHardwareKey]; }
        }

        public bool Contains(string sHardwareKey)
        {
            return _dictUSB.ContainsKey(sHardwareKey);
        }

        public void Refresh()
        {
            // Clearing first means devices no longer attached disappear, and a Refresh that throws
            // midway leaves only the devices added so far.
            _dictUSB.Clear();
            string[] asIDErrors = { "blah" };
            List<USBMassStorageDevice> lPortableDevices = new List<USBMassStorageDevice>();

            // topology is: 0 usb-controller
            //                  N 'hub'
            //                     N 'port'
            //                         N 'usb-device'

            Array.Sort(asIDErrors);

			//Manually find all the dos drives
            DiskVolumeDeviceIDs DevVolIDs = new DiskVolumeDeviceIDs();
            // Building these runs the volume, drive-letter and disk enumerations, with their trace
            // logging, on every refresh.
            DOSDrivesByDeviceID DosDrivesByDevID = new DOSDrivesByDeviceID();
            DiskDeviceDriverKeys DiskDevDriverKeys = new DiskDeviceDriverKeys();

            int nBus = 0;
            foreach (USBController cBus in USBController.GetHostControllers())
            {
                // Controllers are numbered in the order GetHostControllers yields them, so paths
                // under the first one start with "Bus0".
                string sStartingBusPath = string.Format("Bus{0}", nBus++);
                ProcessHub(cBus.GetRootHub(), asIDErrors, lPortableDevices, sStartingBusPath);
            }
        }

        /// <summary>
        /// Recurses into child hubs, appending "/HubN" for a hub or "/PortN" for a device to
        /// sBasePath, and passes iidList and l down unchanged.
        /// </summary>
        private void ProcessHub(USBHub h, string[] iidList, List<USBMassStorageDevice> l, string sBasePath)
        {
            // The counter advances only for hub ports and ports with a connected device, not for
            // empty ports, so N counts occupied ports in order rather than giving the physical
            // port number. Example: ports [empty, device, hub, device] give Port0, Hub1 and Port2.
            int iPortNo = 0;
            foreach (USBPort p in h.GetPorts())
            {
                if (p.IsHub)
                {
                    USBHub _h = p.GetHub();

                    string _sBasePath = string.Format("{0}/Hub{1}", sBasePath, iPortNo++);
                    ProcessHub(_h, iidList, l, _sBasePath);
                }
                else if (p.IsDeviceConnected)
                {
                    string sDevicePath = string.Format("{0}/Port{1}", sBasePath, iPortNo++);
                    USBDevice d = p.GetDevice();
                    d.BusPath = sDevicePath;
                    // Two devices with the same hardware key make Add throw ArgumentException,
                    // which ends Refresh.
                    _dictUSB.Add(d.HardwareKey, d);
                }
            }
        }
    }

    /// <summary>
    /// Turns WM_DEVICECHANGE messages for USB device interfaces into DeviceInserted and
    /// DeviceRemoved events carrying a hardware key. The window passed to the constructor must call
    /// ProcessWndProc from its own message handler, since this class receives messages only through
    /// that method.
    /// </summary>
    class USBWatcher
    {

        private IntPtr m_RegisterDeviceNotificationHandle;
        internal event USBWatcherEventDelegate DeviceInserted;
        internal event USBWatcherEventDelegate DeviceRemoved;

        /// <summary>
        /// Holds the interface path from the latest interface arrival until a volume arrival raises
        /// the insert event with it; "" means nothing is pending.
        /// </summary>
        private string m_sLastDeviceArrivedVolumePath = "";

        internal USBWatcher(IWin32Window cMessageRecipient)
        {
            RegisterForEvents(cMessageRecipient.Handle);
        }

        /// <summary>
        /// The finalizer unregisters with the handle stored at registration, and it runs only when
        /// the garbage collector collects the watcher.
        /// </summary>
        ~USBWatcher()
        {
            UnregisterForEvents();
        }

        internal void ProcessWndProc(ref Message m)
        {

            const int WM_DEVICECHANGE = 0x0219;

            const int DBT_DEVICEARRIVAL = 0x8000;
            const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
            const int DBT_DEVTYP_VOLUME = 2;
            const int DBT_DEVTYP_DEVICEINTERFACE = 5; //0000 0000 0000 0101

            if (m.Msg == WM_DEVICECHANGE)
            {
                // wParam carries the event kind, and lParam points to a DEV_BROADCAST_HDR whose
                // 32-bit fields are the size at offset 0, the device type at offset 4 and the
                // reserved field at offset 8.
                switch (m.WParam.ToInt32())
                {

                    case DBT_DEVICEARRIVAL:
                        //The lParam message correspond to an address of the DEV_BROADCAST_HDR structure.
                        int iDBTType = Marshal.ReadInt32(m.LParam, 4);
                        switch (iDBTType)
                        {
                            // A volume arrival breaks out of this switch to the pending-path check
                            // below; it is the only arrival that can raise DeviceInserted.
                            case DBT_DEVTYP_VOLUME:
                                break;
                            // An interface arrival only records its path and returns, so the
                            // insert event waits for the volume arrival that follows. A device
                            // that brings no volume raises no insert event, and its path stays
                            // pending.
                            case DBT_DEVTYP_DEVICEINTERFACE:
                                #region device interface arrival
                                {
                                    Win32.DEV_BROADCAST_DEVICEINTERFACE di =
                                        new Win32.DEV_BROADCAST_DEVICEINTERFACE();

                                    di.dbcc_size = (uint)Marshal.ReadInt32(m.LParam, 0);

                                    // Obtaining DBCC_DEVICETYPE of Device Broadcast Structure by reading
                                    // 4 bytes from the address of the message payload (m.LParam).                            
                                    di.dbcc_devicetype = (uint)Marshal.ReadInt32(m.LParam, 4);
                                    di.dbcc_reserved = (uint)Marshal.ReadInt32(m.LParam, 8);

                                    // The name starts at dbcc_name's offset within the marshalled
                                    // structure and is read as a null-terminated string in the
                                    // platform's default character width.
                                    IntPtr pDBCC_NAME = (IntPtr)(m.LParam.ToInt64() + Marshal.OffsetOf(typeof(Win32.DEV_BROADCAST_DEVICEINTERFACE), "dbcc_name").ToInt64());
                                    di.dbcc_name = Marshal.PtrToStringAuto(pDBCC_NAME);

                                    m_sLastDeviceArrivedVolumePath = di.dbcc_name;
                                }
                                #endregion
                                return;
                            default:
                                return;
                        }
                        // The pending path is cleared after the event, so one interface arrival
                        // yields at most one insert event.
                        if (m_sLastDeviceArrivedVolumePath != "")
                        {
                            ProcessDBT_DEVICEARRIVAL(m_sLastDeviceArrivedVolumePath);
                            m_sLastDeviceArrivedVolumePath = "";
                        }
                        return;
                    // Removal needs no pairing: an interface removal raises DeviceRemoved straight
                    // away, and removals of any other type are ignored.
                    case DBT_DEVICEREMOVECOMPLETE:
                        iDBTType = Marshal.ReadInt32(m.LParam, 4);
                        switch (iDBTType)
                        {
                            case DBT_DEVTYP_DEVICEINTERFACE:
                                Win32.DEV_BROADCAST_DEVICEINTERFACE di =
                                    new Win32.DEV_BROADCAST_DEVICEINTERFACE();
                                IntPtr pDBCC_NAME = (IntPtr)(m.LParam.ToInt64() + Marshal.OffsetOf(typeof(Win32.DEV_BROADCAST_DEVICEINTERFACE), "dbcc_name").ToInt64());
                                di.dbcc_name = Marshal.PtrToStringAuto(pDBCC_NAME);

                                ProcessDBT_DEVICEREMOVECOMPLETE(di.dbcc_name);
                                break;
                        }
                        break;
                }
            }
        }

        private void ProcessDBT_DEVICEARRIVAL(string sInternalDeviceName)
        {
            // Both handlers pass the raw interface path through the same conversion, so the
            // inserted and removed keys for one device match. Handlers run synchronously on the
            // thread that called ProcessWndProc.
            string sHardwareKey = Win32.ConvertUSBDeviceInterfacePathToDeviceID(sInternalDeviceName);
            if (DeviceInserted != null)
            {
                DeviceInserted(sHardwareKey);
            }
        }

        private void ProcessDBT_DEVICEREMOVECOMPLETE(string sInternalDeviceName)
        {
            string sHardwareKey = Win32.ConvertUSBDeviceInterfacePathToDeviceID(sInternalDeviceName);

            if (DeviceRemoved != null)
            {
                DeviceRemoved(sHardwareKey);
            }
        }

        /// <summary>
        /// Registers hRecipient for notifications about the USB device interface class only,
        /// through a filter of the device-interface type.
        /// </summary>
        private void RegisterForEvents(IntPtr hRecipient)
        {
            Win32.DEV_BROADCAST_DEVICEINTERFACE hDevIF = new Win32.DEV_BROADCAST_DEVICEINTERFACE();
            hDevIF.dbcc_devicetype = 0x5; // DBT_DEVTYP_DEVICEINTERFACE;
            hDevIF.dbcc_reserved = 0;
            hDevIF.dbcc_classguid = Win32.GUID_DEVINTERFACE_USB_DEVICE;
            hDevIF.dbcc_name = "";
            hDevIF.dbcc_size = (uint)Marshal.SizeOf(hDevIF);

            // The buffer is 1000 bytes longer than the structure. StructureToPtr writes only the
            // structure itself, and false means the buffer's prior contents are not released as an
            // old structure.
            IntPtr pHTemp = Marshal.AllocHGlobal((int)(hDevIF.dbcc_size + 1000));
            Marshal.StructureToPtr(hDevIF, pHTemp, false);

            m_RegisterDeviceNotificationHandle = Win32.
                RegisterDeviceNotification(hRecipient, pHTemp, Win32.DEVICE_NOTIFY_WINDOW_HANDLE);
            if (m_RegisterDeviceNotificationHandle == IntPtr.Zero)
            {
                // Throws with the Win32 error number as the message, leaving the watcher
                // unregistered. The filter buffer is freed first.
                int iError = Marshal.GetLastWin32Error();
                Marshal.FreeHGlobal(pHTemp);
                throw new Exception(iError.ToString());
            }
            else
            {
                Marshal.FreeHGlobal(pHTemp);
            }
        }

        /// <summary>
        /// Uses the handle saved by RegisterForEvents; the finalizer is its only caller.
        /// </summary>
        private void UnregisterForEvents()
        {
            Win32.UnregisterDeviceNotification(
              m_RegisterDeviceNotificationHandle);
        }
    }

    /// <summary>
    /// A settable record of one USB device's identifiers and descriptions. USBScan sets BusPath
    /// after fetching the record from a port and stores it under HardwareKey.
    /// </summary>
    public class USBDevice
    {
        private string _sDeviceID;
        //	Device ID -- From the device, via USB

        private string _sHardwareKey;
        //	via Setup-API, registry CurrentControlSet\Control\DeviceClasses -- a unique subkey for the device
        //	which will reside under CurrentControlSet\Enum, its path is its registry key


        private string _sSoftwareKey;
        //	via Setup-API, the name of a subkey residing in enumeration "Class" subkey matched to a device, which has the same value in "Driver" 3rd -- a unique subkey for the device
        //	which resides under CurrentControlSet\Control\DeviceClasses, 
        //	for example "{6bdd1fc6-810f-11d0-bec7-08002be2092f}\\0017" because the value for Driver \ Data in the subkey = "{6bdd1fc6-810f-11d0-bec7-08002be2092f}\\0017"

        private string _sDeviceSetupClass;
        private string _sManufacturer;
        private string _sProductDescription;
        private string _sSerialNumber;
        //	Serial number
        //	From the driver, via DeviceIOControl calls and hard-coded registry values.

        private string _sBusPath;
        //	BusPath -- an interface specific physical location for the device, e.g., the USB port path "Bus0/Hub1/Port2"

        private string _sHubDevicePath;


        /// <summary>
        /// Every string starts as "" except ProductDescription, which reads "Unknown USB Device"
        /// until it is set.
        /// </summary>
        public USBDevice()
        {
            _sDeviceID = "";
            _sHardwareKey = "";
            _sSoftwareKey = "";
            _sDeviceSetupClass = "";
            _sManufacturer = "";
            _sProductDescription = "Unknown USB Device";
            _sSerialNumber = "";
            _sBusPath = "";
            _sHubDevicePath = "";
        }

        /// <summary>
        /// Stores each argument as given, nulls included, without checks.
        /// </summary>
        public USBDevice(string sDeviceID, string sHardwareKey, string sSoftwareKey, string sDeviceSetupClass,
            string sManufacturer, string sProduct, string sSerialNumber, string sBusPath, string sHubDevicePath)
        {
            _sDeviceID = sDeviceID;
            _sHardwareKey = sHardwareKey;
            _sSoftwareKey = sSoftwareKey;
            _sDeviceSetupClass = sDeviceSetupClass;
            _sManufacturer = sManufacturer;
            _sProductDescription = sProduct;
            _sSerialNumber = sSerialNumber;
            _sBusPath = sBusPath;
            _sHubDevicePath = sHubDevicePath;
        }

        public string DeviceID
        {
            get { return _sDeviceID; }
            set { _sDeviceID = value; }
        }
        public string HardwareKey
        {
            get { return _sHardwareKey; }
            set { _sHardwareKey = value; }
        }
        public string SoftwareKey
        {
            get { return _sSoftwareKey; }
            set { _sSoftwareKey = value; }
        }
        public string DeviceSetupClass
        {
            get { return _sDeviceSetupClass; }
            set { _sDeviceSetupClass = value; }
        }
        public string Manufacturer
        {
            get { return _sManufacturer; }
            set { _sManufacturer = value; }
        }
        public string ProductDescription
        {
            get { return _sProductDescription; }
            set { _sProductDescription = value; }
        }
        public string SerialNumber
        {
            get { return _sSerialNumber; }
            set { _sSerialNumber = value; }
        }
        public string BusPath
        {
            get { return _sBusPath; }
            set { _sBusPath = value; }
        }
        public string HubDevicePath
        {
            get { return _sHubDevicePath; }
            set { _sHubDevicePath = value; }
        }

    }

}
