/*
 * Wraps an already connected socket as a TcpClient with 16 KB buffers, exposing its endpoints and
 * a slot for the thread that serves it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Telvirex.TWS.Server
{
    public class myTcpClient : TcpClient
    {
        public myTcpClient(Socket s)
        {
            // Получаем объект базового сокета
            Client = s;
            ReceiveBufferSize = 16384;
            SendBufferSize = 16384;
        }

        public IPEndPoint getIpEndPoint()
        {
            // The as cast yields null when the local endpoint is not an IPEndPoint.
            return Client.LocalEndPoint as IPEndPoint;
        }

        public String remoteEndPoint()
        {
            return Client.RemoteEndPoint.ToString();
        }

        public Thread myThread = null;
    }
}
