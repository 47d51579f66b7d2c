/*
 * Base for logic components that calls the overridable registerEvents hook from Awake.
 */
using UnityEngine;

public class ZLogicBase : ZComponentBase
{
    protected virtual void registerEvents()
    {
    }

    protected virtual void Awake()
    {
        registerEvents();
    }
}
