/*
 * Makes a singleton runtime that hosts logic components, each on its own child GameObject named
 * after its type. In this class only AddLogicInactive stores components in the type-keyed map that
 * GetLogic reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZGameRuntimeBase<C> : Singleton<C>
    where C : ZGameRuntimeBase<C>
{
    protected Dictionary<Type, ZLogicBase> _logics = new Dictionary<Type, ZLogicBase>();

    protected Logic AddLogic<Logic>()
        where Logic : ZLogicBase
    {
        var gameobj = new GameObject(typeof(Logic).Name);
        gameobj.transform.SetParent(transform);
        return gameobj.AddComponent<Logic>();
    }

    protected Component AddLogicInactive(Type type)
    {
        var gameobj = new GameObject(type.Name);
        gameobj.transform.SetParent(transform);
        // The object is made inactive before AddComponent, so the component's Awake, and with it
        // registerEvents, waits until the object is activated.
        gameobj.SetActive(false);
        var res = gameobj.AddComponent(type) as ZLogicBase;
        _logics[type] = res;
        return res;
    }

    public T GetLogic<T>()
        where T : ZLogicBase
    {
        if (_logics.ContainsKey(typeof(T)))
        {
            return _logics[typeof(T)] as T;
        }

        // Types never stored in the map give null.
        return null;
    }
}
