/*
 * Turns the event table into dated tasks and tracks which one is running today. Each ZEventTask
 * converts its entry's packed start and end dates to DateTime once, at construction.
 * ZEventCollection builds one task per table entry and remembers the first running one in table
 * order. CheckNextDay recomputes that choice only when the local calendar date differs from the
 * last check, so callers can poll it often and act only when it returns true.
 */
using UnityEngine;
using System.Collections.Generic;
public class ZEventTask
{
    public ZEventTask(ZTableEvent.Entry entry)
    {
        id = entry.Id;
        config = entry;
        startTime = ParseTime(entry.TimeStart);
        // Adding one day makes TimeEnd inclusive: the event runs until the midnight that ends its
        // last listed day, and isInDuration compares against it with a strict less-than.
        endTime = ParseTime(entry.TimeEnd).AddDays(1);
    }

    public int id
    {
        get;
        private set;
    }

    public ZTableEvent.Entry config
    {
        get;
        private set;
    }

    public System.DateTime startTime
    {
        get;
        private set;
    }

    public System.DateTime endTime
    {
        get;
        private set;
    }

    /// <summary>
    /// Splits a date packed as year*10000 + month*100 + day; a month or day out of range makes the
    /// DateTime constructor throw.
    /// </summary>
    private System.DateTime ParseTime(int time)
    {
        int year = time / 10000;
        time -= year * 10000;
        int month = time / 100;
        time -= month * 100;
        int day = time;

        System.DateTime dt = new System.DateTime(year, month, day);
        return dt;
    }

    public bool isInDuration()
    {
        System.DateTime sys = ZTimeUtils.LocalNow();
        return sys >= startTime && sys < endTime;
    }

    /// <summary>
    /// Counts whole days from today's midnight to endTime; when TimeEnd is today, endTime is
    /// tomorrow's midnight and the result is 1.
    /// </summary>
    public int EndDays()
    {
        return (endTime - ZTimeUtils.LocalNow().Date).Days;
    }
}

public class ZEventCollection
{
    private ZEventTask[] _events;
    private ZEventTask _inDurationEvent;
    private System.DateTime _lastUpdateTime;

    public ZEventCollection()
    {
        List<ZTableEvent.Entry> entries = ZTableManager.Instance.GetEvent().entries;
        _events = new ZEventTask[entries.Count];
        for (int i = 0; i < entries.Count; ++i)
        {
            _events[i] = new ZEventTask(entries[i]);
            // When several entries overlap, only the first running one in table order is kept, and
            // CheckNextDay applies the same rule.
            if (_events[i].isInDuration() && _inDurationEvent == null)
            {
                _inDurationEvent = _events[i];
            }
        }
        _lastUpdateTime = ZTimeUtils.LocalNow();
    }

    public ZEventTask GetInDurationEvent()
    {
        return _inDurationEvent;
    }

    public ZEventTask GetCurrentImageEvent()
    {
        ZEventTask et = GetInDurationEvent();
        if (et != null && et.config.IsImageEvent == 1)
        {
            return et;
        }
        return null;
    }
    
    public bool CheckNextDay()
    {
        if (_lastUpdateTime.Date != ZTimeUtils.LocalNow().Date)
        {
            // Check events
            _inDurationEvent = null;
            foreach (var et in _events)
            {
                if (et.isInDuration())
                {
                    _inDurationEvent = et;
                    break;
                }
            }
            _lastUpdateTime = ZTimeUtils.LocalNow();
            return true;
        }
        return false;
    }
}

// 节日相关事件
namespace GameEvents
{
    // 节日数据发生变化，当前进行中的节日列表
    public class Events_InDuration : ZGameEventBase<Events_InDuration>
    {
        public ZEventCollection events;

        public static Events_InDuration Create(ZEventCollection events)
        {
            Events_InDuration ev = Create();
            ev.events = events;
            return ev;
        }
    }

    // 重新检查节日情况（跨天、打开App时等等）
    public class Events_Check : ZGameEventBase<Events_Check>
    {
    }

    public class Events_AllImageUnlocked : ZGameEventBase<Events_AllImageUnlocked>
    {
    }
}
