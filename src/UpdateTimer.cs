/*
 * Tracks independent countdowns keyed by WaitType against Unity's Time.time. SetStartTime stores a
 * start timestamp and a wait duration (fixed or random) under a key, and OnUpdateTime, polled each
 * frame, reports true once the current time has passed start plus duration. The two dictionaries
 * share a key space, and a key counts only when present in both. TimePause stops all reporting
 * and, on resume, shifts every stored start timestamp forward by the paused span, so pauses do not
 * count as elapsed time.
 */
using System.Collections;
 using System.Collections.Generic;
 using UnityEngine;
 
 public enum WaitType
 {
     Delay,
     ConnectRetry,
     Waste,
     State,
     QTE,
     Invalid,
 }
 
 public class WaitTypeCompare : IEqualityComparer<WaitType>
 {
     public bool Equals(WaitType x, WaitType y)
     {
         return x == y;
     }
 
     public int GetHashCode(WaitType type)
     {
         return (int)type;
     }
 }
 
 public class UpdateTimer
 {
     public bool IsPause
     {
         get { return isPause; }
     }
 
     /// <summary>
     /// Holds the wait length for each key; OnUpdateTime reads it into a variable called endTime,
     /// but it is a duration, not an absolute time.
     /// </summary>
     private Dictionary<WaitType, float> waitDurations = new Dictionary<WaitType, float>(new WaitTypeCompare());
     private Dictionary<WaitType, float> startTimestamps = new Dictionary<WaitType, float>(new WaitTypeCompare());
     private float pauseTimestamp;
     private bool isPause = false;
     
     public void Clear()
     {
         startTimestamps.Clear();
         waitDurations.Clear();
     }
 
     public void SetStartTime(WaitType key, float waitTime, bool isRandom = false, float randomWaitMin = 0, float randomWaitMax = 0)
     {
         // Starting any timer lifts the global pause without shifting the start timestamps of
         // other running timers.
         isPause = false;
 
         SetTimeValue(startTimestamps, key, Time.time);
 
         if(isRandom)
             waitTime = Random.Range(randomWaitMin, randomWaitMax);
 
         SetTimeValue(waitDurations, key, waitTime);
     }
 
 
     private void SetTimeValue(Dictionary<WaitType, float> dict, WaitType key, float value)
     {
         float curValue;
         if (dict.TryGetValue(key, out curValue))
             dict[key] = value;
         else
             dict.Add(key, value);
     }
 
     private void AddTimeValue(Dictionary<WaitType, float> dict, WaitType key, float value)
     {
         float curValue;
         // Only keys that already exist are adjusted, so resuming never creates a timer.
         if (dict.TryGetValue(key, out curValue))
             SetTimeValue(dict, key, curValue + value);
     }
 
     public void ClearTimeValue(WaitType key)
     {
         waitDurations.Remove(key);
         startTimestamps.Remove(key);
     }
 
     public void TimePause(bool isPause)
     {
         this.isPause = isPause;
         if (isPause)
         {
             pauseTimestamp = Time.time;
         }
         else
         {
             // 병렬 처리로 인해, 전부다 pause 해제 이후 시간을 멈춘만큼 뒤로 이동시킨다.
             float time = Time.time - pauseTimestamp;
             // Walks every enum value from Delay to Invalid by incrementing, which relies on the
             // members being consecutive. For example, if the pause ran from 10s to 13s, a timer
             // started at 5s now reads as started at 8s.
             for (WaitType key = WaitType.Delay; key <= WaitType.Invalid; ++key)
             {
                 AddTimeValue(startTimestamps, key, time);
             }
         }
     }
 
     public bool OnUpdateTime(WaitType key)
     {
         // A timer that is already past its end still reports false while paused.
         if (IsPause)
             return false;
         
         float startTime = 0;
         float endTime = 0;
         // The comparison is strict: with start 2 and duration 3, this returns false at exactly 5
         // and true just after.
         if (startTimestamps.TryGetValue(key, out startTime) == false
             || waitDurations.TryGetValue(key, out endTime) == false
             || Time.time <= startTime + endTime)
             return false;
 
         return true;
     }
 
 }
