/*
 * Per-endpoint client that registers handlers by event name, emits payloads with a callback, and
 * sends messages.
 */
using System;
using LeanplumSDK.SocketIOClient.Messages;

namespace LeanplumSDK.SocketIOClient
{
	interface IEndPointClient
	{
		void On (string eventName, Action<IMessage> action);
		void Emit (string eventName, object payload, Action<object> callBack);
		void Send (IMessage msg);
	}
}
