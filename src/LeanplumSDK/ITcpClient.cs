/*
 * TCP client abstraction exposing both endpoints, a data stream and Close.
 */
using System.Net;
using System.IO;

namespace LeanplumSDK
{
    public interface ITcpClient
    {
        EndPoint GetLocalEndpoint();

        EndPoint GetRemoteEndpoint();

        Stream GetStream();

        void Close();
    }
}
