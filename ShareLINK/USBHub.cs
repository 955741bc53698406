using System;
using System.Collections.Generic;

namespace ShareLINK
{
    using Mantra.Shared.General;

    /// <summary>
    /// A USB hub device node. Its ports are the device nodes the hub reports as its children, so a port with
    /// nothing plugged in does not appear.
    /// </summary>
    class USBHub
    {
        private readonly int m_nDevInst;

        internal USBHub(int nDevInst)
        {
            m_nDevInst = nDevInst;
        }

        internal List<USBPort> GetPorts()
        {
            List<USBPort> lPorts = new List<USBPort>();
            IntPtr hChild;
            int iResult = Win32.CM_Get_Child(out hChild, m_nDevInst, 0);
            while (iResult == 0) // CR_SUCCESS
            {
                lPorts.Add(new USBPort(hChild.ToInt32()));
                iResult = Win32.CM_Get_Sibling(out hChild, hChild.ToInt32(), 0);
            }
            return lPorts;
        }
    }
}
