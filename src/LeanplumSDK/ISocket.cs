/*
 * Socket abstraction covering the listener lifecycle of bind, listen, asynchronous accept,
 * shutdown and close, plus the local and remote endpoints.
 */
using System.Net;

namespace LeanplumSDK
{
    public interface ISocket
    {
        void Bind(IPEndPoint endpoint);

        void Listen(int backlog);

        void AcceptAsync(ISocketAsyncEventArgs args);

        void Close();

        void Shutdown();

        EndPoint LocalEndPoint { get; }

        EndPoint RemoteEndPoint { get; }
    }
}
