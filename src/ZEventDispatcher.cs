/*
 * Per-event-type listener lists that the event manager drives: dispatch calls each live listener
 * through a subclass hook, which either invokes it directly or answers listen requests with
 * observed values. A nesting counter lets dispatch re-enter itself, so removals made during a pass
 * only mark listeners.
 */
using System;
using System.Collections.Generic;

internal abstract class ZEventDispatcher
{
    public Type eventType;
    public List<ZEventListener> listeners = new List<ZEventListener>();
    /// <summary>
    /// Depth of nested dispatch calls on this dispatcher; zero means no pass is running and the
    /// list may be edited directly.
    /// </summary>
    public int dispactchingLevel;

    public ZEventDispatcher(Type eventType)
    {
        this.eventType = eventType;
    }

    public void AddListener(ZEventListener listener)
    {
        listeners.Add(listener);
    }

    public void dispatch(ZGameEvent gameEvent)
    {
        dispactchingLevel++;
        // Walks backwards from the count at entry, so listeners appended during the pass are not
        // called until the next dispatch.
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            ZEventListener listener = listeners[i];
            if (!listener.IsDeleted())
            {
                HandleListener(gameEvent, listener);
            }
        }
        dispactchingLevel--;

        // Sweeps out listeners that were marked during the pass, once the outermost pass is done.
        if (dispactchingLevel > 0)
        {
            return;
        }
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            ZEventListener listener = listeners[i];
            if (listener.IsDeleted())
            {
                listeners.RemoveAt(i);
            }
        }
    }

    public void RemoveListener(ZEventListener listener)
    {
        // A removal in the middle of a pass only marks the listener, so the indexes used by the
        // running loop stay valid.
        if (dispactchingLevel > 0)
        {
            listener.MarkDeleted();
        }
        else
        {
            listeners.Remove(listener);
        }
    }

    public void Clear()
    {
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            // Marking each listener first means any outside reference to it also reports deleted.
            listeners[i].MarkDeleted();
        }
        listeners.Clear();
    }

    protected abstract void HandleListener(ZGameEvent gameEvent, ZEventListener listener);
}

internal class ZNormalEventDispatcher : ZEventDispatcher
{
    public ZNormalEventDispatcher(Type eventType)
        : base(eventType)
    {
    }

    protected override void HandleListener(ZGameEvent gameEvent, ZEventListener listener)
    {
        listener.CallDelegate(gameEvent);
    }
}

internal class ZObserveEventDispatcher : ZEventDispatcher
{
    private ZEventManager _eventManager;

    public ZObserveEventDispatcher(Type eventType, ZEventManager eventManager)
        : base(eventType)
    {
        _eventManager = eventManager;
    }

    /// <summary>
    /// A listen request from Listen carries the new listener, and only that listener receives this
    /// observer's current event; with no request or no listener, as after Send&lt;T&gt;(), the
    /// event goes to every subscriber through Send.
    /// </summary>
    protected override void HandleListener(ZGameEvent gameEvent, ZEventListener listener)
    {
        ZGameListenEvent gameListenEvent = (ZGameListenEvent)gameEvent;
        ZGameEvent eventToSend = listener.GetEvent();
        if (gameListenEvent == null || gameListenEvent.listener == null)
        {
            _eventManager.Send(eventToSend);
        }
        else
        {
            gameListenEvent.listener.CallDelegate(eventToSend);
        }
    }
}
