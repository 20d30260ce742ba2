/*
 * Declares callback signatures for module command responses and connection events.
 */
using Telvirex.TWS.GenericClass;

namespace Telvirex.TWS.Server.SIP
{
    public delegate void OnCommandEventDelegate(PlugIn.ModuleCommandResp cmd);
    public delegate void OnConnectionEventDelegate(CGenericConnection gc);
}
