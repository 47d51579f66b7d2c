/*
 * Keeps the painter's booster counts in step with UI requests and defines the events that carry
 * them. ZPaintLogic listens for use and add requests, changes the stored counts in the user's
 * paint data, and announces each change with PaintBoosterChanged. ZPaintHelper reports whether a
 * booster can still be earned by watching a rewarded video.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing.Extension;

// Event listeners
public class ZPaintLogic : ZLogicBase
{
    protected override void registerEvents()
    {
        ZGameEventComponent ec = GetEventComp();

        ec.Listen<GameEvents.PaintUseBooster>(delegate (GameEvents.PaintUseBooster evt)
        {
            int cur = Singleton<ZGameRuntime>.Instance.userData.paintData.GetBoosterCount(evt.boosterId);
            // A use request on an empty booster is ignored silently: nothing is decremented and no
            // change event goes out.
            if (cur > 0)
            {
                Singleton<ZGameRuntime>.Instance.userData.paintData.DecreaseBoosterCount(evt.boosterId, 1);
                ec.Send(GameEvents.PaintBoosterChanged.Create(evt.boosterId));
            }
        });
        ec.Listen<GameEvents.PaintAddBooster>(delegate (GameEvents.PaintAddBooster evt)
        {
            ZUserPaintData paintData = Singleton<ZGameRuntime>.Instance.userData.paintData;
            // Unlike use, an add always sends the change event, whatever count is passed.
            paintData.IncreaseBoosterCount(evt.boosterId, evt.count);
            ec.Send(GameEvents.PaintBoosterChanged.Create(evt.boosterId));
        });
    }
}

// Events
namespace GameEvents
{
    public class PaintUseBooster : ZGameEventBase<PaintUseBooster>
    {
        public string boosterId;
        public static PaintUseBooster Create(string boosterId)
        {
            PaintUseBooster evt = Create();
            evt.boosterId = boosterId;
            return evt;
        }
    }

    public class PaintAddBooster : ZGameEventBase<PaintAddBooster>
    {
        public string boosterId;
        public int count;
        public static PaintAddBooster Create(string boosterId, int count)
        {
            PaintAddBooster evt = Create();
            evt.boosterId = boosterId;
            evt.count = count;
            return evt;
        }
    }

    public class PaintBoosterChanged : ZGameEventBase<PaintBoosterChanged>
    {
        public string boosterId;
        public static PaintBoosterChanged Create(string boosterId)
        {
            PaintBoosterChanged evt = Create();
            evt.boosterId = boosterId;
            return evt;
        }
    }

    public class PaintOperationChanged : ZGameEventBase<PaintOperationChanged>
    {
        public ZPaintOperation operation;
        public short brush;
        public string booster;
        public bool isClick;
        /// <summary>
        /// Each factory fills only the fields of its own operation: Paletee leaves booster null and
        /// Booster leaves brush at 0, so listeners need to read the field that matches operation.
        /// </summary>
        public static PaintOperationChanged Paletee(short brush, bool isClick = true)
        {
            PaintOperationChanged evt = Create();
            evt.operation = ZPaintOperation.PALETEE;
            evt.brush = brush;
            evt.isClick = isClick;
            return evt;
        }
        public static PaintOperationChanged Booster(string boosterId, bool isClick = true)
        {
            PaintOperationChanged evt = Create();
            evt.operation = ZPaintOperation.BOOSTER;
            evt.booster = boosterId;
            evt.isClick = isClick;
            return evt;
        }
    }
}


public static class ZPaintHelper
{
    public static bool CanWatchBoosterVideo(string boosterId)
    {
        var isReady = Singleton<ZRewardAdManager>.Instance.IsReady();
        // Both conditions must hold: an ad must be loaded right now, and this booster's video
        // allowance must not be used up.
        return isReady && GetRemainVideoTime(boosterId) > 0;
    }
    public static int GetRemainVideoTime(string boosterId)
    {
        ZTableBooster.Entry entry = ZTableManager.Instance.GetBoosterByID(boosterId);
        // The remaining count is the table's VideoAdsExchangeNum minus the videos already used for
        // this booster, floored at 0; for example, a limit of 3 with 5 used gives 0, not -2.
        return Math.Max(0, entry.VideoAdsExchangeNum - Singleton<ZGameRuntime>.Instance.userData.paintData.GetRvBoosterUsed(boosterId));
    }
}
