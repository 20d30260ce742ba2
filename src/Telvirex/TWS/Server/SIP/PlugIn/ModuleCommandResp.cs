namespace Telvirex.TWS.Server.SIP.PlugIn
{
    /// <summary>
    /// The response of a module command, handed to OnCommandEventDelegate.
    /// </summary>
    public class ModuleCommandResp
    {
    }
}
