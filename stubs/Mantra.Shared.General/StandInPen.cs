// Stand-in for the machine's USB devices as the Windows device manager reports them: one host controller, its root
// hub, the pen (a USB mass-storage device) on the hub, the pen's disk and that disk's volume. The pen, its disk and
// its volume are present while the folder named by the environment variable SHARELINK_PEN_FOLDER exists; that
// folder is the volume (its name is the folder path with a trailing backslash).
using System;
using System.Collections.Generic;
using System.IO;

namespace Mantra.Shared.General
{
    internal class StandInPen
    {
        internal const string FolderVariable = "SHARELINK_PEN_FOLDER";
        // FILE_DEVICE_DISK (7) and device number 1: the disk and its volume answer the same id.
        internal const string DeviceNumberId = "7:1";
        internal static readonly Guid GUID_DEVINTERFACE_DISK = new Guid("53F56307-B6BF-11D0-94F2-00A0C91EFB8B");
        static readonly Guid s_ClassUSB = new Guid("36FC9E60-C465-11CF-8056-444553540000");
        static readonly Guid s_ClassDisk = new Guid("4D36E967-E325-11CE-BFC1-08002BE10318");

        internal int DevInst, Parent;
        internal string InstanceID, Service, Description;
        internal Guid Interface, SetupClass;
        internal bool OnPen;

        internal static readonly StandInPen[] Nodes =
        {
            new StandInPen(1, 0, @"PCI\VEN_8086&DEV_1E2D&SUBSYS_00000000&REV_04\3&11583659&0&E8", "usbehci",
                "Standard Enhanced PCI to USB Host Controller", Win32.GUID_DEVINTERFACE_USB_HOST_CONTROLLER, s_ClassUSB, false),
            new StandInPen(2, 1, @"USB\ROOT_HUB20\4&2F3B5A1C&0", "usbhub", "USB Root Hub", Win32.GUID_DEVINTERFACE_USB_HUB, s_ClassUSB, false),
            new StandInPen(3, 2, @"USB\VID_0781&PID_5567\4C530001230524117343", "USBSTOR", "USB Mass Storage Device",
                Win32.GUID_DEVINTERFACE_USB_DEVICE, s_ClassUSB, true),
            new StandInPen(4, 3, @"USBSTOR\DISK&VEN_STANDIN&PROD_PEN&REV_1.00\4C530001230524117343&0", "disk", "Recording Pen USB Device",
                GUID_DEVINTERFACE_DISK, s_ClassDisk, true),
        };

        StandInPen(int nDevInst, int nParent, string sInstanceID, string sService, string sDescription, Guid gInterface, Guid gClass, bool bOnPen)
        {
            DevInst = nDevInst;
            Parent = nParent;
            InstanceID = sInstanceID;
            Service = sService;
            Description = sDescription;
            Interface = gInterface;
            SetupClass = gClass;
            OnPen = bOnPen;
        }

        internal string DevicePath
        {
            get { return @"\\?\" + InstanceID.Replace('\\', '#') + "#{" + Interface + "}"; }
        }

        internal string DriverKey
        {
            get { return "{" + SetupClass + "}\\" + DevInst.ToString("0000"); }
        }

        /// <summary>The pen folder, or null while there is no pen.</summary>
        internal static string Folder
        {
            get
            {
                string s = Environment.GetEnvironmentVariable(FolderVariable);
                return !string.IsNullOrEmpty(s) && Directory.Exists(s) ? s : null;
            }
        }

        internal static string VolumeName
        {
            get { string s = Folder; return s == null ? null : s.TrimEnd('\\', '/') + "\\"; }
        }

        internal static List<StandInPen> Present()
        {
            bool bPen = Folder != null;
            return new List<StandInPen>(Array.FindAll(Nodes, n => bPen || !n.OnPen));
        }

        internal static StandInPen Find(Predicate<StandInPen> match)
        {
            return Present().Find(match);
        }
    }
}
