/*
 * Factory and probe for the socket abstractions. It builds sockets, async event args, network
 * streams and TCP clients behind interfaces, and reports whether sockets and stream data are
 * available.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace LeanplumSDK
{
    public interface ISocketUtils
    {
        bool AreSocketsAvailable { get; }

        bool IsDataAvailable(Stream stream);

        Stream CreateNetworkStream(ISocket socket, bool ownsSocket);

        ISocket CreateSocket(IPAddress address);

        ISocketAsyncEventArgs CreateSocketAsyncEventArgs();

        ISocketAsyncEventArgs CreateSocketAsyncEventArgs(EventArgs e);

        ITcpClient CreateTcpClient(string host, int port);
    }
}
