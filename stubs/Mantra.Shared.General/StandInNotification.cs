// Stand-in for the WM_DEVICECHANGE messages Windows sends to a window registered with RegisterDeviceNotification:
// polls the pen folder of StandInPen and, when it appears or goes, hands the window's WndProc the device-interface
// and volume arrival (or removal) messages on the window's own thread.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Mantra.Shared.General
{
    internal class StandInNotification
    {
        const int WM_DEVICECHANGE = 0x0219, DBT_DEVICEARRIVAL = 0x8000, DBT_DEVICEREMOVECOMPLETE = 0x8004;
        static readonly MethodInfo s_WndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);

        readonly IntPtr m_hWnd;
        readonly Control m_Recipient;
        readonly bool m_bUSBInterfaces;
        readonly System.Threading.Timer m_Timer;
        bool m_bPresent;

        internal StandInNotification(IntPtr hWnd, bool bUSBInterfaces)
        {
            m_hWnd = hWnd;
            m_Recipient = Control.FromHandle(hWnd);
            m_bUSBInterfaces = bUSBInterfaces;
            m_bPresent = StandInPen.Folder != null;
            m_Timer = new System.Threading.Timer(Poll, null, 500, 500);
        }

        internal void Stop()
        {
            m_Timer.Dispose();
        }

        void Poll(object state)
        {
            bool bPresent = StandInPen.Folder != null;
            // When the handle belongs to no Windows Forms control, nothing is ever delivered,
            // unlike Windows, which sends WM_DEVICECHANGE to any registered window.
            if (bPresent == m_bPresent || m_Recipient == null)
                return;
            m_bPresent = bPresent;
            try
            {
                m_Recipient.BeginInvoke((MethodInvoker)delegate { Deliver(bPresent); });
            }
            catch (InvalidOperationException)
            {
                Stop(); // the window is gone
            }
        }

        void Deliver(bool bArrival)
        {
            int nEvent = bArrival ? DBT_DEVICEARRIVAL : DBT_DEVICEREMOVECOMPLETE;
            if (m_bUSBInterfaces)
            {
                Win32.DEV_BROADCAST_DEVICEINTERFACE di = new Win32.DEV_BROADCAST_DEVICEINTERFACE();
                di.dbcc_devicetype = 5; // DBT_DEVTYP_DEVICEINTERFACE
                di.dbcc_classguid = Win32.GUID_DEVINTERFACE_USB_DEVICE;
                di.dbcc_name = Array.Find(StandInPen.Nodes, n => n.OnPen && n.Interface == Win32.GUID_DEVINTERFACE_USB_DEVICE).DevicePath;
                di.dbcc_size = (uint)Marshal.SizeOf(di);
                IntPtr p = Marshal.AllocHGlobal((int)di.dbcc_size);
                Marshal.StructureToPtr(di, p, false);
                Send(nEvent, p);
                Marshal.FreeHGlobal(p);
            }
            // DEV_BROADCAST_VOLUME: size, DBT_DEVTYP_VOLUME (2), reserved, unit mask (no drive letter), flags.
            IntPtr pVol = Marshal.AllocHGlobal(20);
            int[] an = { 20, 2, 0, 0, 0 };
            Marshal.Copy(an, 0, pVol, an.Length);
            Send(nEvent, pVol);
            Marshal.FreeHGlobal(pVol);
        }

        void Send(int nEvent, IntPtr lParam)
        {
            // WndProc is called directly through reflection, bypassing the window procedure that a
            // message sent by Windows would pass through.
            s_WndProc.Invoke(m_Recipient, new object[] { Message.Create(m_hWnd, WM_DEVICECHANGE, new IntPtr(nEvent), lParam) });
        }
    }
}
