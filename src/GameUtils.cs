using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small shared helpers: delayed calls, animations, hierarchy search, resources, time and text.
/// </summary>
public static class GameUtils
{
    private static GameObject _ddolRoot;

    /// <summary>
    /// Runs callback after the given seconds on host's coroutines, so it is dropped if host goes.
    /// </summary>
    public static Coroutine Delay(MonoBehaviour host, float seconds, Action callback)
    {
        return host.StartCoroutine(DelayCall(seconds, callback));
    }

    private static IEnumerator DelayCall(float seconds, Action callback)
    {
        yield return new WaitForSeconds(seconds);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Like ZComponentBase.PlayAnimation for another object: the callback always runs, at once when
    /// the object has no such clip.
    /// </summary>
    public static bool PlayObjectAnimation(MonoBehaviour host, GameObject go, string name, Action callback)
    {
        Animation component = go.GetComponent<Animation>();
        AnimationClip clip = component != null ? component.GetClip(name) : null;
        if (clip == null)
        {
            if (callback != null)
            {
                callback();
            }
            return false;
        }

        component.Play(name, PlayMode.StopAll);
        Delay(host, clip.length, callback);
        return true;
    }

    /// <summary>
    /// Depth first, the transform itself first; inactive children are searched too.
    /// </summary>
    public static T FindChildTypeRecursive<T>(this Transform trans) where T : Component
    {
        T comp = trans.GetComponent<T>();
        if (comp != null)
        {
            return comp;
        }
        for (int i = 0; i < trans.childCount; i++)
        {
            comp = FindChildTypeRecursive<T>(trans.GetChild(i));
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    /// <summary>
    /// The first descendant with that name, depth first; null when there is none.
    /// </summary>
    public static Transform FindChildRecursive(Transform trans, string name)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Transform child = trans.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChildRecursive(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// The nearest T on the transform itself or one of its parents.
    /// </summary>
    public static T FindParentType<T>(this Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    /// <summary>
    /// Below zero when a comes before b in hierarchy order, so b is drawn above a.
    /// </summary>
    public static int CompareHierarchy(Transform a, Transform b)
    {
        List<int> pathA = HierarchyPath(a);
        List<int> pathB = HierarchyPath(b);
        for (int i = 0; i < pathA.Count && i < pathB.Count; i++)
        {
            if (pathA[i] != pathB[i])
            {
                return pathA[i].CompareTo(pathB[i]);
            }
        }
        return pathA.Count.CompareTo(pathB.Count);
    }

    private static List<int> HierarchyPath(Transform t)
    {
        List<int> path = new List<int>();
        for (; t != null; t = t.parent)
        {
            path.Insert(0, t.GetSiblingIndex());
        }
        return path;
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        return comp;
    }

    /// <summary>
    /// Parents the object under one root that is kept across scene loads.
    /// </summary>
    public static void AddToDDOLRoot(this GameObject go)
    {
        if (_ddolRoot == null)
        {
            _ddolRoot = new GameObject("DDOLRoot");
            UnityEngine.Object.DontDestroyOnLoad(_ddolRoot);
        }
        go.transform.SetParent(_ddolRoot.transform, false);
    }

    /// <summary>
    /// Loads a sprite from Resources into the image; a missing sprite leaves the image as it was.
    /// </summary>
    public static bool SetResourceByPath(Image image, string path, bool setNativeSize)
    {
        Sprite sprite = Resources.Load<Sprite>(path);
        if (image == null || sprite == null)
        {
            Debug.LogWarning("SetResourceByPath failed: " + path);
            return false;
        }
        image.sprite = sprite;
        if (setNativeSize)
        {
            image.SetNativeSize();
        }
        return true;
    }

    /// <summary>
    /// True only the first time a key is checked on this device.
    /// </summary>
    public static bool CheckKeyOnce(string key)
    {
        if (PlayerPrefs.GetInt(key, 0) != 0)
        {
            return false;
        }
        PlayerPrefs.SetInt(key, 1);
        return true;
    }

    public static string Localization(string tid)
    {
        return Singleton<ZLocalizationManager>.Instance.Translate(tid);
    }

    /// <summary>
    /// Translates a text id (other text passes through) and keeps it on language changes.
    /// </summary>
    public static void SetText(this Text label, string text)
    {
        ZLocalizeLabel.SetText(label, text);
    }

    public static string ToLocalizedString(this float value, string format)
    {
        return value.ToString(format, Singleton<ZLocalizationManager>.Instance.CurrentCulture);
    }

    public static string ToLocalizedString(this long value, string format)
    {
        return value.ToString(format, Singleton<ZLocalizationManager>.Instance.CurrentCulture);
    }

    /// <summary>
    /// The same on every run and platform (string.GetHashCode is not); it may be negative.
    /// </summary>
    public static int HashString(string str)
    {
        int hash = 0;
        unchecked
        {
            foreach (char c in str)
            {
                hash = hash * 31 + c;
            }
        }
        return hash;
    }

    /// <summary>
    /// Seconds since 1970-01-01 UTC.
    /// </summary>
    public static long GetUnixTimeStamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// A unix time stamp in seconds as local time.
    /// </summary>
    public static DateTime TimeStampToDateTime(long timeStamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime;
    }

    /// <summary>
    /// Cubic Bezier from p0 to p1 with both inner control points at ctrl.
    /// </summary>
    public static Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 ctrl, Vector3 p1)
    {
        float u = 1 - t;
        return u * u * u * p0 + 3 * u * u * t * ctrl + 3 * u * t * t * ctrl + t * t * t * p1;
    }

    public static bool EOF(BinaryReader br)
    {
        return br.BaseStream.Position >= br.BaseStream.Length;
    }

    /// <summary>
    /// Fisher-Yates shuffle in place.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }
}
