/*
 * Event payload types for the ZGameEventBase event system: each class adds public fields and a
 * static Create overload that takes an instance from the parameterless base Create and fills those
 * fields before returning it.
 */
using UnityEngine;
using System;
using ZIAP;

namespace GameEvents
{
    public class IAP_DebugSubscription : ZGameEventBase<IAP_DebugSubscription>
    {
        public int time;
        public static IAP_DebugSubscription Create(int time)
        {
            var ev = Create();
            ev.time = time;
            return ev;
        }
    }

    public class IAP_SubscriptionStatus : ZGameEventBase<IAP_SubscriptionStatus>
    {
        public string[] products;
        public static IAP_SubscriptionStatus Create(string[] products)
        {
            var ev = Create();
            ev.products = products;
            return ev;
        }
    }

    public class ZIsMakingVideo : ZGameEventBase<ZIsMakingVideo>
    {
        public Action<bool> callback;
        public static ZIsMakingVideo Create(Action<bool> callback)
        {
            var ev = Create();
            ev.callback = callback;
            return ev;
        }
    } 


    public class PromptSave : ZGameEventBase<PromptSave>
    {
        /// <summary>
        /// Inside PromptSave the name Action refers to this enum and hides System.Action;
        /// ZIsMakingVideo, declared outside it, still gets System.Action&lt;bool&gt;.
        /// </summary>
        public enum Action
        {
            LOADING,
            FINISH,
            HIDE
        };
        public PromptSave.Action action;

        public static PromptSave Create(PromptSave.Action action)
        {
            var ev = Create();
            ev.action = action;
            return ev;
        }
    }
}
