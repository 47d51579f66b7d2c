using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-GameObject front end to the global ZEventManager. Every listener and property it registers
/// is removed when its owner is destroyed.
/// </summary>
public class ZGameEventComponent : MonoBehaviour
{
    private ZEventManager _manager;
    private List<ZEventListener> _listeners = new List<ZEventListener>();

    /// <summary>
    /// One component per owner, reused by every caller on it; a null manager means the global one.
    /// </summary>
    public static ZGameEventComponent Create(GameObject owner, ZEventManager manager)
    {
        ZGameEventComponent comp = owner.GetComponent<ZGameEventComponent>();
        if (comp == null)
        {
            comp = owner.AddComponent<ZGameEventComponent>();
        }
        comp._manager = manager;
        return comp;
    }

    private ZEventManager Manager
    {
        get { return _manager != null ? _manager : ZEventManager.Instance; }
    }

    private ZEventListener Keep(ZEventListener listener)
    {
        if (listener != null)
        {
            _listeners.Add(listener);
        }
        return listener;
    }

    public ZEventListener Listen<T>(Action<T> callback) where T : ZGameEvent
    {
        if (callback == null || Manager == null)
        {
            return null;
        }
        return Keep(Manager.Listen<T>(callback.Invoke));
    }

    /// <summary>
    /// The getter builds the current value; every new listener of T gets it at once.
    /// </summary>
    public ZEventListener DefineProperty<T>(Func<T> getter) where T : ZGameEvent
    {
        if (getter == null || Manager == null)
        {
            return null;
        }
        return Keep(Manager.ObserveListen<T>(getter.Invoke));
    }

    /// <summary>
    /// Sends the current value of every property T to all listeners of T.
    /// </summary>
    public void NotifyProperty<T>() where T : ZGameEvent
    {
        Send<ZGameListenEvent<T>>();
    }

    public void Send(ZGameEvent evt)
    {
        if (Manager != null)
        {
            Manager.Send(evt);
        }
    }

    public void Send<T>() where T : ZGameEvent
    {
        if (Manager != null)
        {
            Manager.Send<T>();
        }
    }

    public void RemoveAllListeners()
    {
        ZEventManager manager = Manager;
        for (int i = 0; i < _listeners.Count; i++)
        {
            if (manager != null)
            {
                manager.RemoveListener(_listeners[i]);
            }
            else
            {
                _listeners[i].MarkDeleted();
            }
        }
        _listeners.Clear();
    }

    void OnDestroy()
    {
        RemoveAllListeners();
    }
}
