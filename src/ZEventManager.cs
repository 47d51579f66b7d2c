/*
 * Singleton hub that maps each event type to a dispatcher and routes sent events to it. Listen
 * registers a callback and immediately sends a listen request, so any observers of that type
 * replay their current value to the new callback only. ObserveListen registers a value producer
 * and broadcasts its current value at once. Sent events return to the object pool after dispatch.
 */
using System;
using System.Collections.Generic;

public class ZEventManager : Singleton<ZEventManager>
{
    //
    // private fields
    //
    private Dictionary<Type, ZEventDispatcher> _dispatchers = new Dictionary<Type, ZEventDispatcher>();

    //
    // public methods
    //
    public ZEventListener Listen<T>(ZEventListenerForEvent<T>.EventDelegate callback) where T : ZGameEvent
    {
        if (callback == null)
        {
            return null;
        }
        ZEventListener listener = new ZEventListenerForEvent<T> (callback);
        ZEventDispatcher dispatcher;
        // The key is the listener's eventType: typeof(T) here, and ZGameListenEvent<T> for
        // observers, so the two kinds never share a dispatcher.
        if (!_dispatchers.TryGetValue(listener.eventType, out dispatcher))
        {
            dispatcher = new ZNormalEventDispatcher (listener.eventType);
            _dispatchers.Add (listener.eventType, dispatcher);
        }
        dispatcher.AddListener(listener);

        // This goes to the ZGameListenEvent<T> dispatcher, if observers exist, and each observer
        // passes its current T straight to this listener.
        ZGameListenEvent<T> listenEvent = ZGameListenEvent<T>.Create(listener);
        Send(listenEvent);
        return listener;
    }

    public ZEventListener ObserveListen<T>(ZEventListenerObserve<T>.EventDelegate callback) where T : ZGameEvent
    {
        if (callback == null)
        {
            return null;
        }
        ZEventListener listener = new ZEventListenerObserve<T>(callback);
        ZEventDispatcher dispatcher;
        if (!_dispatchers.TryGetValue(listener.eventType, out dispatcher))
        {
            dispatcher = new ZObserveEventDispatcher(listener.eventType, this);
            _dispatchers.Add(listener.eventType, dispatcher);
        }
        dispatcher.AddListener(listener);

        ZGameEvent evt = listener.GetEvent();
        // A producer may return null, and then nothing is broadcast now.
        if (evt != null)
        {
            Send(evt);
        }
        return listener;
    }

    public void RemoveListener(ZEventListener listener)
    {
        if (listener == null)
        {
            return;
        }
        ZEventDispatcher dispatcher;
        if (_dispatchers.TryGetValue(listener.eventType, out dispatcher))
        {
            dispatcher.RemoveListener(listener);
        }
    }

    /// <summary>
    /// Sends the event to all subscribers of this event type.
    /// </summary>
    /// <param name="gameEvent"></param>
    public void Send(ZGameEvent gameEvent)
    {
        if (gameEvent == null)
        {
            return;
        }
        ZEventDispatcher dispatcher;
        if (_dispatchers.TryGetValue(gameEvent.GetType(), out dispatcher))
        {
            dispatcher.dispatch(gameEvent);
        }
        // The event is freed only after all listeners have run, so receivers must not keep it
        // beyond their callback; the pool keeps it only if its slot for this type is empty.
        ZEventObjectPool.Instance.Free(gameEvent);
    }

    public void Send<T>() where T : ZGameEvent
    {
        Type evtType = typeof(T);
        ZEventDispatcher dispatcher;
        if (_dispatchers.TryGetValue(evtType, out dispatcher))
        {
            // Dispatches with no event: normal listeners receive null, and observers treat it as a
            // request to broadcast their current value to everyone.
            dispatcher.dispatch(null);
        }
    }

    public void RemoveAllListenersForEvent(ZGameEvent gameEvent)
    {
        if (gameEvent == null)
        {
            return;
        }
        ZEventDispatcher dispatcher;
        if (_dispatchers.TryGetValue(gameEvent.GetType(), out dispatcher))
        {
            dispatcher.Clear();
        }
    }
}
