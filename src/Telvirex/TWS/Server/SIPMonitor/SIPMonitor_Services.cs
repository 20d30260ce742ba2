/*
 * Declares this namespace's own event callback, with the same signature as the SIP one.
 */
using Telvirex.TWS.Server.SocketsEx;

namespace Telvirex.TWS.Server.SIPMonitor
{
    public delegate void OnEventServerHandler(ISocketConnection conn, string eventMessage);
}
