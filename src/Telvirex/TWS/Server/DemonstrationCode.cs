using System;

using Telvirex.TWS.Server.VTI;

namespace Telvirex.TWS.Server
{
    /// <summary>
    /// Interface IProvider_VTI
    /// </summary>
    public partial interface IProvider : Telvirex.TWS.GenericClass.IGenericProvider
    {
        String m_szSiteGrappe { set; get; }
    }
}

namespace Telvirex.TWS.Server.VTI
{
    /// <summary>
    /// [C# Delegate] The delegates used to send the VTI events
    /// </summary>
    public delegate void VTIMonitorEventHandler(object sender, VTIMonitorEventArgs e);
    /// <summary>
    /// Shares VTIMonitorEventHandler's signature, so one method can be bound to either delegate.
    /// </summary>
    public delegate void VTIMonitorEventCallBack(object sender, VTIMonitorEventArgs e);
    /// <summary>
    /// VTI connection number
    /// </summary>
    public enum EConnectionNumber
    {
        /// <summary>
        /// The explicit values keep First at 0 and Second at 1, so integers cast to or from this
        /// enum stay stable if members are reordered.
        /// </summary>
        First = 0,
        Second = 1,
    }
}
