/*
 * Builds three lookup tables of Windows storage devices, each filled completely inside its
 * constructor. DiskVolumeDeviceIDs walks every volume from FindFirstVolume/FindNextVolume, and
 * DOSDrivesByDeviceID walks the drive letters set in GetLogicalDrives. Both key their entries by
 * the string Win32.GetDeviceNumberId returns, so a volume name and a drive letter that yield the
 * same string can be joined. DiskDeviceDriverKeys uses SetupAPI and the configuration manager to
 * pair each present disk interface with its parent device's driver key. On a repeated key the
 * first entry is kept and a later one is only logged or dropped. ListDiskDeviceDriverKeys repeats
 * the disk walk to return a text report instead.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ShareLINK
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Runtime.InteropServices;
    using Mantra.Shared.General;

    /// <summary>
    /// Maps a device-number string to the volume name as FindFirstVolume/FindNextVolume return it,
    /// trailing backslash included.
    /// </summary>
    class DiskVolumeDeviceIDs: Dictionary<string, string>
    {
        internal DiskVolumeDeviceIDs()
        {
            // Capacity and maximum capacity are both 1024, matching the length passed to every
            // FindFirstVolume/FindNextVolume call, so the API never writes more than the builder
            // holds.
            StringBuilder VolumeName = new StringBuilder(1024, 1024);

            IntPtr hVol = Win32.FindFirstVolume(VolumeName, 1024);
            // A do-while is used because FindFirstVolume already delivered the first name. The
            // body handles that name before FindNextVolume overwrites the builder with the next
            // one, and the loop stops when FindNextVolume returns false.
            do
            {
                string sVolumeName = VolumeName.ToString();
                string sDeviceID = Win32.GetDeviceNumberId(sVolumeName);
                // The trailing backslash is stripped before the name goes to QueryDosDevice; the
                // links that come back are only written to the trace.
                string[] asDevLinks = Win32.QueryDosDevice(sVolumeName.TrimEnd('\\'));
                // A null device number means the volume could not be tied to a device; such
                // volumes are logged but never added.
                if (sDeviceID == null)
                {
                    MLTrace.Log("DiskVolumeDeviceIDs: Could not identity volume 'NULL' -> '{0}'", sVolumeName);
                    foreach (string sDevLink in asDevLinks)
                    {
                        MLTrace.Log("DiskVolumeDeviceIDs:        '{0}' links to '{1}'", sVolumeName, sDevLink);
                    }
                    // The blank trace line closes this volume's group of lines and is written only
                    // when at least one link was logged.
                    if (asDevLinks.GetLength(0) > 0)
                    {
                        MLTrace.Log("");
                    }

                }
                else
                {
                    MLTrace.Log("DiskVolumeDeviceIDs: Identified '{0}' -> '{1}'", sDeviceID, sVolumeName);
                    foreach (string sDevLink in asDevLinks)
                    {
                        MLTrace.Log("DiskVolumeDeviceIDs:        '{0}' links to '{1}'", sVolumeName, sDevLink);
                    }
                    if (asDevLinks.GetLength(0) > 0)
                    {
                        MLTrace.Log("");
                    }
                    // When two volumes yield the same key, the first one seen stays in the map and
                    // the later one is only reported.
                    if (ContainsKey(sDeviceID))
                    {
                        MLTrace.Log("DiskVolumeDeviceIDs: Key '{0}' is a duplicate of a key for another volume!", sDeviceID);
                    }
                    else
                    {
                        // The stored value is the full volume name with its trailing backslash,
                        // not the trimmed form passed to QueryDosDevice.
                        this.Add(sDeviceID, VolumeName.ToString());
                    }
                }
            } while (Win32.FindNextVolume(hVol, VolumeName, 1024));
            Win32.FindVolumeClose(hVol);
        }
    }

    /// <summary>
    /// Maps a device-number string to the bare drive letter, for example "C" without a colon, of
    /// each existing logical drive.
    /// </summary>
    class DOSDrivesByDeviceID : Dictionary<string, string>
    {
        public DOSDrivesByDeviceID()
        {    // populates dictionary with result, key = device# value = drive letter of that device
            // Bit 0 of the mask stands for A, bit 1 for B and so on, and the loop tests the low
            // bit and then shifts right once per letter. Example: a mask of 12 (binary 1100) gives
            // 0 for A (mask becomes 6), 0 for B (3), 1 for C (1) and 1 for D, so only C and D are
            // queried.
            uint DriveMask = Win32.GetLogicalDrives();
            for (int i = 'A'; i <= 'Z'; i++)
            {
                if ((DriveMask & 1) == 1)
                {
                    // The drive is queried by its device path in the \\.\C: form rather than by a
                    // root path such as C:\.
                    string sDriveInQuestion = @"\\.\" + (char)i + ":";
                    string sDeviceNumber = Win32.GetDeviceNumberId(sDriveInQuestion);
                    // Drives that yield no device number are skipped without a trace line.
                    if (sDeviceNumber != null)
                    {
                        MLTrace.Log(string.Format("DOSDrivesByDeviceID: Identified '{0}' -> '{1}'", sDeviceNumber, sDriveInQuestion));
                        // As with volumes, the first drive letter seen for a key wins and a later
                        // one is only logged.
                        if (ContainsKey(sDeviceNumber))
                        {
                            MLTrace.Log(string.Format("DOSDrivesByDeviceID: Key '{0}' is a duplicate of a key for another volume!", sDeviceNumber));
                        }
                        else
                        {
                            this.Add(sDeviceNumber, ((char)i).ToString());
                        }
                    }
                }
                // The shift happens for every letter, present or not, so bit n stays aligned with
                // letter 'A' + n.
                DriveMask = DriveMask >> 1;
            }
        }
    }

    /// <summary>
    /// Holds every present disk interface, keyed by the driver key of its parent (bus) device, so a
    /// disk can be looked up from the device it hangs off. Only disks whose parent properties can
    /// be read get an entry, and of several disks on one parent only the first.
    /// </summary>
    class DiskDeviceDriverKeys : Dictionary<string, DiskDeviceDriverKeys.DiskDevice>
    {
        /// <summary>
        /// Carries everything read for one disk interface: the SetupAPI structures for the disk and
        /// its parent, the disk's device-number string, and the driver keys and instance IDs of
        /// both devices. The four key and ID strings start as "", and _sDevNumId starts as null.
        /// </summary>
        internal class DiskDevice
        {
            internal Win32.SP_DEVINFO_DATA da;
            internal Win32.SP_DEVICE_INTERFACE_DATA dia;
            internal Win32.SP_DEVICE_INTERFACE_DETAIL_DATA didd;
            internal string _sDevNumId;

            internal string DriverKey;
            internal string InstanceID;

            internal Win32.SP_DEVINFO_DATA bus_da;
            internal string BusDriverKey;
            internal string BusInstanceID;

            internal DiskDevice()
            {
                da = new Win32.SP_DEVINFO_DATA();
                // SetupAPI requires cbSize to hold the structure's own size before the structure
                // is passed in, so each one is sized here, once per DiskDevice.
                da.cbSize = Marshal.SizeOf(da);
                dia = new Win32.SP_DEVICE_INTERFACE_DATA();
                dia.cbSize = Marshal.SizeOf(dia);
                didd = new Win32.SP_DEVICE_INTERFACE_DETAIL_DATA();
                // For the detail structure, cbSize is the size of its fixed header, a 4-byte size
                // field plus one character of the path, not the size of the buffer: 6 where
                // characters are 2 bytes.
                didd.cbSize = 4 + Marshal.SystemDefaultCharSize;
                bus_da = new Win32.SP_DEVINFO_DATA();
                bus_da.cbSize = Marshal.SizeOf(bus_da);

                _sDevNumId = null;
                DriverKey = "";
                InstanceID = "";
                BusDriverKey = "";
                BusInstanceID = "";
            }
        }

        internal DiskDeviceDriverKeys()
        {
            Guid gDisk = new Guid("53F56307-B6BF-11D0-94F2-00A0C91EFB8B"); // GUID_DEVINTERFACE_DISK from ntddisk.h
            // Requests only present devices that expose the disk interface class, so disconnected
            // disks are left out.
            IntPtr hDevInfoSet = Win32.SetupDiGetClassDevs(ref gDisk, 0, IntPtr.Zero, Win32.DIGCF_DEVICEINTERFACE | Win32.DIGCF_PRESENT);
            if (hDevInfoSet.ToInt64() != Win32.INVALID_HANDLE_VALUE)
            {
                // One 2048-byte buffer serves every registry read in the loop and is freed once,
                // with the set destroyed, after the loop or when the loop throws.
                IntPtr pBuff = Marshal.AllocHGlobal(2048);
                try
                {
                    bool Success = true;
                    // iDev is the enumeration index; SetupDiEnumDeviceInterfaces returns false
                    // once the index passes the last interface, and that ends the loop.
                    int iDev = 0;
                    do
                    {
                        // A fresh DiskDevice per index gives each dictionary entry its own
                        // structures and strings.
                        DiskDevice d = new DiskDevice();
                        Success = Win32.SetupDiEnumDeviceInterfaces(hDevInfoSet, IntPtr.Zero, ref gDisk, iDev, ref d.dia);
                        if (Success)
                        {
                            int iRequiredSize = 0;
                            // This call fills the device path in didd and the disk's
                            // SP_DEVINFO_DATA in da. If it fails, Success still holds the
                            // enumeration result, so the loop simply moves on to the next index.
                            if (Win32.SetupDiGetDeviceInterfaceDetail(hDevInfoSet, ref d.dia, ref d.didd, 2048,
                                ref iRequiredSize, ref d.da))
                            {
                                d._sDevNumId = Win32.GetDeviceNumberId(d.didd.DevicePath);
                                int nRequiredSize2 = 0;
                                // The type value is passed by reference and may be overwritten by
                                // the call; the same variable is reused for the parent's read
                                // below.
                                int iRegDataType = 1;
                                if (Win32.SetupDiGetDeviceRegistryProperty(hDevInfoSet, ref d.da, Win32.SPDRP_DRIVER,
                                    ref iRegDataType, pBuff, 2048, ref nRequiredSize2))
                                {
                                    // The string is taken out of pBuff at once, because the
                                    // parent's driver-key read further down writes into the same
                                    // buffer.
                                    d.DriverKey = Marshal.PtrToStringAuto(pBuff);
                                }
                                StringBuilder sbDevInstID = new StringBuilder(2048);
                                Win32.SetupDiGetDeviceInstanceId(hDevInfoSet, ref d.da, sbDevInstID, 2048, out iRequiredSize);
                                d.InstanceID = sbDevInstID.ToString();

                                IntPtr hParent; // get the bus device
                                // The configuration manager supplies the disk's parent devnode.
                                // Its instance ID goes into a separate 2048-byte buffer that is
                                // freed as soon as the string is taken, leaving pBuff untouched.
                                Win32.CM_Get_Parent(out hParent, d.da.DevInst, 0);
                                IntPtr pBusID = Marshal.AllocHGlobal(2048);
                                Win32.CM_Get_Device_ID(hParent, pBusID, 2048, 0);
                                d.BusInstanceID = Marshal.PtrToStringAuto(pBusID);
                                Marshal.FreeHGlobal(pBusID);

                                // Opening the parent by its instance ID adds it to the same
                                // device-info set and fills bus_da, which the next call needs in
                                // order to read the parent's driver key.
                                if (Win32.SetupDiOpenDeviceInfo(hDevInfoSet, d.BusInstanceID, IntPtr.Zero, 0, ref d.bus_da))
                                {
                                    if (Win32.SetupDiGetDeviceRegistryProperty(hDevInfoSet, ref d.bus_da, Win32.SPDRP_DRIVER,
                                        ref iRegDataType, pBuff, 2048, ref nRequiredSize2))
                                    {
                                        d.BusDriverKey = Marshal.PtrToStringAuto(pBuff);
                                        if (d.BusDriverKey == null)
                                        {
                                            // Throwing leaves the loop and the constructor, so the
                                            // caller gets no dictionary; the finally block still
                                            // frees pBuff and destroys the set.
                                            throw new Exception("DiskDeviceDriverKeys: BusDriverKey is null");
                                        }
                                        // Two disks on one bus device report the same bus driver
                                        // key, and the first disk seen keeps it.
                                        if (!ContainsKey(d.BusDriverKey))
                                        {
                                            this.Add(d.BusDriverKey, d);
                                        }
                                    }
                                }
                            }
                        }
                        iDev++;
                    } while (Success);
                }
                finally
                {
                    Marshal.FreeHGlobal(pBuff);
                    // Destroying the set also releases the parent entries that
                    // SetupDiOpenDeviceInfo added to it.
                    Win32.SetupDiDestroyDeviceInfoList(hDevInfoSet);
                }
            }
        }

         /// <summary>
         /// Runs the same walk as the constructor, but instead of filling a dictionary it appends
         /// ten "name = value" lines, each ending in "\n", for every disk whose parent driver key
         /// was read, including several disks on one parent. Returns "" when the set cannot be
         /// opened or no disk gets that far.
         /// </summary>
         internal static string ListDiskDeviceDriverKeys()
        {    // for internal diagnostic purpose only
            string sRet = "";
            Guid gDisk = new Guid("53F56307-B6BF-11D0-94F2-00A0C91EFB8B"); // GUID_DEVINTERFACE_DISK in ntddisk.h
            IntPtr hDevInfoSet = Win32.SetupDiGetClassDevs(ref gDisk, 0, IntPtr.Zero, Win32.DIGCF_DEVICEINTERFACE | Win32.DIGCF_PRESENT);
            if (hDevInfoSet.ToInt64() != Win32.INVALID_HANDLE_VALUE)
            {
                IntPtr pBuff = Marshal.AllocHGlobal(2048);
                bool Success = true;
                int iDev = 0;

                do
                {
                    DiskDevice d = new DiskDevice();
                    Success = Win32.SetupDiEnumDeviceInterfaces(hDevInfoSet, IntPtr.Zero, ref gDisk, iDev, ref d.dia);
                    if (Success)
                    {
                        int iRequiredSize = 0;
                        if (Win32.SetupDiGetDeviceInterfaceDetail(hDevInfoSet, ref d.dia, ref d.didd, 2048,
                            ref iRequiredSize, ref d.da))
                        {
                            d._sDevNumId = Win32.GetDeviceNumberId(d.didd.DevicePath);
                            int nRequiredSize2 = 0;
                            int iRegDataType = 1;
                            if (Win32.SetupDiGetDeviceRegistryProperty(hDevInfoSet, ref d.da, Win32.SPDRP_DRIVER,
                                ref iRegDataType, pBuff, 2048, ref nRequiredSize2))
                            {
                                d.DriverKey = Marshal.PtrToStringAuto(pBuff);
                            }
                            StringBuilder sbDevInstID = new StringBuilder(2048);
                            Win32.SetupDiGetDeviceInstanceId(hDevInfoSet, ref d.da, sbDevInstID, 2048, out iRequiredSize);
                            d.InstanceID = sbDevInstID.ToString();

                            IntPtr hParent; // get the bus device
                            Win32.CM_Get_Parent(out hParent, d.da.DevInst, 0);
                            IntPtr pBusID = Marshal.AllocHGlobal(2048);
                            Win32.CM_Get_Device_ID(hParent, pBusID, 2048, 0);
                            d.BusInstanceID = Marshal.PtrToStringAuto(pBusID);
                            Marshal.FreeHGlobal(pBusID);

                            if (Win32.SetupDiOpenDeviceInfo(hDevInfoSet, d.BusInstanceID, IntPtr.Zero, 0, ref d.bus_da))
                            {
                                if (Win32.SetupDiGetDeviceRegistryProperty(hDevInfoSet, ref d.bus_da, Win32.SPDRP_DRIVER,
                                    ref iRegDataType, pBuff, 2048, ref nRequiredSize2))
                                {
                                    d.BusDriverKey = Marshal.PtrToStringAuto(pBuff);

                                    sRet += "DevNumId = " + d._sDevNumId + "\n";
                                    sRet += "SoftwareKey = " + d.DriverKey + "\n";
                                    sRet += "InstanceID = " + d.InstanceID + "\n";
                                    sRet += "BusDriverKey = " + d.BusDriverKey + "\n";
                                    sRet += "BusInstanceID = " + d.BusInstanceID + "\n";
                                    sRet += "da.ClassGuid = " + d.da.ClassGuid + "\n";
                                    sRet += "da.DevInst = " + d.da.DevInst + "\n";
                                    sRet += "dia.InterfaceClassGuid = " + d.dia.InterfaceClassGuid + "\n";
                                    sRet += "dia.Flags = " + d.dia.Flags + "\n";
                                    sRet += "didd.DevicePath = " + d.didd.DevicePath + "\n";
                                }
                            }
                        }
                    }
                    iDev++;
                } while (Success);
                Marshal.FreeHGlobal(pBuff);
                Win32.SetupDiDestroyDeviceInfoList(hDevInfoSet);
            }
            return sRet;
        }
    }
}
