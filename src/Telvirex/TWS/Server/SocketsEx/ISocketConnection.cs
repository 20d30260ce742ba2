namespace Telvirex.TWS.Server.SocketsEx
{
    /// <summary>
    /// A socket connection whose events the server handlers receive.
    /// </summary>
    public interface ISocketConnection
    {
    }
}
