/*
 * Async accept state: the accepted socket, a caller token, a success check and a Completed event.
 */
using System;

namespace LeanplumSDK
{
    public interface ISocketAsyncEventArgs
    {
        object UserToken { get; set; }

        bool IsSuccess();
        ISocket AcceptSocket { get; set; }

        event EventHandler<EventArgs> Completed;
    }
}
