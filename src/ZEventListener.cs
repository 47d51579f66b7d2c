/*
 * Listeners are keyed by the event type they register under. One kind wraps a callback that
 * receives events cast to its type. The other wraps a producer of the current event value and
 * registers under ZGameListenEvent<T>, so it can answer new subscribers. Deletion is a flag that
 * the dispatcher checks and later sweeps.
 */
using System;

public abstract class ZEventListener
{
    protected bool _isDeleted;

    //
    // properities
    //
    public abstract Type eventType { get; }

    //
    // public methods
    //
    public virtual void MarkDeleted()
    {
        _isDeleted = true;
    }

    public virtual bool IsDeleted()
    {
        return _isDeleted;
    }

    public virtual void CallDelegate(ZGameEvent e)
    {

    }

    public virtual ZGameEvent GetEvent()
    {
        return null;
    }
}

public class ZEventListenerForEvent<T> : ZEventListener where T : ZGameEvent
{
    public delegate void EventDelegate(T e);

    private EventDelegate _delegate;

    public ZEventListenerForEvent(EventDelegate del)
    {
        _delegate = del;
    }

    //
    // properities
    //
    public override Type eventType
    {
        get
        {
            return typeof(T);
        }
    }

    //
    // public methods
    //
    public override void CallDelegate(ZGameEvent e)
    {
        // The cast throws if e is not a T, and a null event is passed through as null.
        _delegate((T)e);
    }
}

public class ZEventListenerObserve<T> : ZEventListener where T : ZGameEvent
{
    public delegate T EventDelegate();

    private EventDelegate _delegate;

    public ZEventListenerObserve(EventDelegate del)
    {
        _delegate = del;
    }

    //
    // properities
    //
    public override Type eventType
    {
        get
        {
            return typeof(ZGameListenEvent<T>);
        }
    }

    //
    // public methods
    //
    public override ZGameEvent GetEvent()
    {
        // The producer is called each time, so the returned event reflects the value at the moment
        // of the call.
        return _delegate();
    }
}
