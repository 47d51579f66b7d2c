/*
 * Lazily created pool that keeps at most one spare event object per concrete type;
 * ZGameEventBase<T>.Create draws from it and ZEventManager.Send returns events to it.
 */
using System;
using System.Collections.Generic;

public class ZEventObjectPool
{
    private static ZEventObjectPool _instance;

    private Dictionary<Type, ZGameEvent> _dict = new Dictionary<Type, ZGameEvent>();

    public static ZEventObjectPool Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ZEventObjectPool();
            }
            return _instance;
        }
    }

    public T GetNew<T>() where T : ZGameEvent, new()
    {
        Type evtType = typeof(T);
        ZGameEvent evt;
        if (_dict.TryGetValue(evtType, out evt) && evt != null)
        {
            // Emptying the slot hands the object out once; a second request before it is freed
            // gets a new instance.
            _dict[evtType] = null;
            return evt as T;
        }
        return new T();
    }

    public void Free(ZGameEvent evt)
    {
        Type evtType = evt.GetType();
        ZGameEvent evtPoolItem;
        // If the slot is already occupied, the freed object is simply dropped.
        if (!_dict.TryGetValue(evtType, out evtPoolItem) || evtPoolItem == null)
        {
            _dict[evtType] = evt;
        }
    }

    public void Clear()
    {
        _dict.Clear();
    }
}

public class ZGameEvent
{
}

public class ZGameEventBase<T> : ZGameEvent where T : ZGameEventBase<T>, new()
{
    public static T Create()
    {
        return ZEventObjectPool.Instance.GetNew<T>();
    }
}
