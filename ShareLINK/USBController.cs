using System;
using System.Collections.Generic;

namespace ShareLINK
{
    using Mantra.Shared.General;

    /// <summary>
    /// One USB host controller, found through its device interface; its child device node is its root hub.
    /// </summary>
    class USBController
    {
        private readonly int m_nDevInst;

        private USBController(int nDevInst)
        {
            m_nDevInst = nDevInst;
        }

        internal static List<USBController> GetHostControllers()
        {
            List<USBController> lControllers = new List<USBController>();
            foreach (Win32.Device d in new DeviceScan(Win32.GUID_DEVINTERFACE_USB_HOST_CONTROLLER).Values)
            {
                lControllers.Add(new USBController(d.da.DevInst));
            }
            return lControllers;
        }

        internal USBHub GetRootHub()
        {
            IntPtr hHub;
            Win32.CM_Get_Child(out hHub, m_nDevInst, 0);
            return new USBHub(hHub.ToInt32());
        }
    }
}
