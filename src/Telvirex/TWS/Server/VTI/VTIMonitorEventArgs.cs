using System;

namespace Telvirex.TWS.Server.VTI
{
    /// <summary>
    /// The arguments of the VTI monitor events.
    /// </summary>
    public class VTIMonitorEventArgs : EventArgs
    {
    }
}
