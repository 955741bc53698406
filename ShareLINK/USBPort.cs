/*
 * Holds one device node taken from a hub's children and reads its details through the Windows
 * device APIs. Property builds a new device-information set of present USB device interfaces on
 * each call. It opens the node in that set by the instance id from InstanceID, reads one registry
 * property as text, and frees the buffer and the set. IsHub checks the service property for a hub
 * driver. GetDevice picks USBMassStorageDevice for the USBSTOR service and fills the device's keys
 * and description.
 */
using System;
using System.Runtime.InteropServices;

namespace ShareLINK
{
    using Mantra.Shared.General;

    /// <summary>
    /// A hub port and the device node connected to it (0 when none). The device's properties are read through
    /// the USB device interface class.
    /// </summary>
    class USBPort
    {
        private readonly int m_nDevInst;

        internal USBPort(int nDevInst)
        {
            m_nDevInst = nDevInst;
        }

        internal bool IsDeviceConnected
        {
            get { return m_nDevInst != 0; }
        }

        internal bool IsHub
        {
            // When the service cannot be read, the empty string keeps StartsWith from getting
            // null, so the port counts as not a hub.
            get { return IsDeviceConnected && (Property(Win32.SPDRP_SERVICE) ?? "").StartsWith("usbhub", StringComparison.OrdinalIgnoreCase); }
        }

        internal USBHub GetHub()
        {
            return new USBHub(m_nDevInst);
        }

        internal USBDevice GetDevice()
        {
            USBDevice d = string.Equals(Property(Win32.SPDRP_SERVICE), "USBSTOR", StringComparison.OrdinalIgnoreCase)
                ? new USBMassStorageDevice() : new USBDevice();
            d.HardwareKey = InstanceID();
            d.SoftwareKey = Property(Win32.SPDRP_DRIVER) ?? "";
            // When no description can be read, the device keeps the ProductDescription it was made
            // with.
            d.ProductDescription = Property(Win32.SPDRP_DEVICEDESC) ?? d.ProductDescription;
            return d;
        }

        private string InstanceID()
        {
            IntPtr pID = Marshal.AllocHGlobal(2048);
            string sID = Win32.CM_Get_Device_ID(new IntPtr(m_nDevInst), pID, 2048, 0) == 0 ? Marshal.PtrToStringAuto(pID) : "";
            Marshal.FreeHGlobal(pID);
            return sID;
        }

        /// <summary>
        /// A registry property of the connected device as text, or null when it cannot be read.
        /// </summary>
        private string Property(int nProperty)
        {
            Guid gUSB = Win32.GUID_DEVINTERFACE_USB_DEVICE;
            IntPtr hDevInfoSet = Win32.SetupDiGetClassDevs(ref gUSB, 0, IntPtr.Zero, Win32.DIGCF_DEVICEINTERFACE | Win32.DIGCF_PRESENT);
            Win32.SP_DEVINFO_DATA da = new Win32.SP_DEVINFO_DATA();
            da.cbSize = Marshal.SizeOf(da);
            IntPtr pBuff = Marshal.AllocHGlobal(2048);
            int iRegDataType = 0, nRequiredSize = 0;
            string sValue = null;
            // Fails and leaves sValue null when the node is not a present USB device interface, or
            // when the property is absent or longer than the 2048-byte buffer.
            if (Win32.SetupDiOpenDeviceInfo(hDevInfoSet, InstanceID(), IntPtr.Zero, 0, ref da)
                && Win32.SetupDiGetDeviceRegistryProperty(hDevInfoSet, ref da, nProperty, ref iRegDataType, pBuff, 2048, ref nRequiredSize))
            {
                sValue = Marshal.PtrToStringAuto(pBuff);
            }
            Marshal.FreeHGlobal(pBuff);
            Win32.SetupDiDestroyDeviceInfoList(hDevInfoSet);
            return sValue;
        }
    }
}
