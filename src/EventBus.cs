using System;
using System.Collections.Generic;

/// <summary>
/// Passes typed events (EventArgs payloads) from senders to the handlers listening for that type.
/// AddListener adds a handler, SetListener makes it the only one for its type, RemoveListener
/// takes it away. Send calls the handlers of the payload's type in the order they were added.
/// </summary>
public class EventBus : Singleton<EventBus>
{
    private Dictionary<Type, Delegate> m_handlers = new Dictionary<Type, Delegate>();

    public void AddListener<T>(EventHandler<T> handler) where T : EventArgs
    {
        Delegate current;
        m_handlers.TryGetValue(typeof(T), out current);
        m_handlers[typeof(T)] = Delegate.Combine(current, handler);
    }

    public void SetListener<T>(EventHandler<T> handler) where T : EventArgs
    {
        m_handlers[typeof(T)] = handler;
    }

    public void RemoveListener<T>(EventHandler<T> handler) where T : EventArgs
    {
        Delegate current;
        if (m_handlers.TryGetValue(typeof(T), out current))
        {
            m_handlers[typeof(T)] = Delegate.Remove(current, handler);
        }
    }

    public void Send<T>(T args) where T : EventArgs
    {
        Send<T>(null, args);
    }

    public void Send<T>(object sender, T args) where T : EventArgs
    {
        Delegate current;
        if (m_handlers.TryGetValue(typeof(T), out current) && current != null)
        {
            ((EventHandler<T>)current)(sender, args);
        }
    }
}
