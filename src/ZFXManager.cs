/*
 * Pools particle effect instances by resource name, so repeated plays reuse objects instead of
 * loading and instantiating again. PlayFX takes an idle instance from fxDie or loads a new one
 * through Resources, records it in fxLive and starts it. Each frame, Update moves instances whose
 * IsDie reports true back to fxDie and drops entries whose object was destroyed. ZFxObject calls
 * DestroyFX from its OnDestroy so a destroyed instance leaves both dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特效管理类。
/// 
/// 方便多物体共享特效，避免多次加载和实例化。
/// </summary>
public class ZFXManager : MonoBehaviour
{
    /// <summary>
    /// fxLive 存储目前正在播放特效的字典，key为特效名，value为特效列表。
    /// fxDie 存储播放完成的特效字典，key为特效名，value为特效列表。
    /// </summary>
    Dictionary<string, List<ZFxObject>> fxLive = new Dictionary<string, List<ZFxObject>>();
    Dictionary<string, List<ZFxObject>> fxDie  = new Dictionary<string, List<ZFxObject>>();

    /// <summary>
    /// Static instance of ZFXManager which allows it to be accessed by any other script. 
    /// </summary>
    public static ZFXManager _instance = null;

    public static ZFXManager Instance
    {
        get
        {
            // Resolves the manager lazily: one already in the scene wins, and a new GameObject is
            // created and passed to AddToDDOLRoot only when none exists.
            if (_instance == null)
            {
                _instance = FindObjectOfType<ZFXManager>();
                if (_instance == null)
                {
                    GameObject gobj = new GameObject(typeof(ZFXManager).Name);
                    _instance = gobj.AddComponent<ZFXManager>();
                    gobj.AddToDDOLRoot();
                }
            }
            return _instance;
        }
    }
    /// <summary>
    /// 播放特效。循环播放时由调用者控制停止；
    /// 单次播放时，播放完毕后自动隐藏并等待回收。
    /// </summary>
    /// <param name="fxName">特效资源名</param>
    /// <param name="loop">是否循环播放</param>
    /// <param name="parent">挂载的父节点</param>
    /// <returns>Return the fx</returns>
    public ZFxObject PlayFX(string fxName, bool loop = false, Transform parent = null)
    {
        // A null result means the resource failed to load, and PlayFX then returns null without
        // recording anything.
        ZFxObject fx = GetFx(fxName);
        if (fx != null)
        {
            if (fxLive.ContainsKey(fxName))
            {
                fxLive[fxName].Add(fx);
            }
            else
            {
                List<ZFxObject> list = new List<ZFxObject>();
                list.Add(fx);
                fxLive.Add(fxName, list);
            }

            // Play reactivates the object and clears its dead flag, which is what makes a recycled
            // instance usable again.
            fx.Play(loop);

            if (parent != null)
            {
                // worldPositionStays is true, but the next two lines reset local position and
                // scale, so the effect sits at the parent's origin with unit local scale.
                fx.transform.SetParent(parent, true);
                fx.transform.localPosition = Vector3.zero;
                fx.transform.localScale = Vector3.one;
            }

            return fx;
        }
        return null;
    }

    ZFxObject GetFx(string fxName)
    {
        List<ZFxObject> fxs;
        if (fxDie.TryGetValue(fxName, out fxs))
        {
            if (fxs.Count > 0)
            {
                //1 取出第一个
                ZFxObject fx = fxs[0];
                // Index 0 is taken while RecycleFx appends at the end, so idle instances are
                // reused first in, first out.
                fxs.RemoveAt(0);
                return fx;
            }
            else
            {
                //2 加载一个
                return LoadFx(fxName);
            }
        }
        else
        {
            // Creating an empty idle list for a new name means RecycleFx later finds the key; its
            // own else branch runs only for names never requested here.
            fxs = new List<ZFxObject>();
            fxDie.Add(fxName, fxs);
            //2 加载一个
            return LoadFx(fxName);
        }
    }

    ZFxObject LoadFx(string name)
    {
        GameObject go = Resources.Load(name) as GameObject;
        if (go != null)
        {
            GameObject clone = Instantiate(go);
            // Init records the resource name, which becomes the pool key, and the manager's
            // transform as the place the effect returns to when it finishes.
            ZFxObject fxcomp = clone.GetOrAddComponent<ZFxObject>();
            fxcomp.Init(name, this.transform);
            return fxcomp;
        }
        Debug.LogError("can't load fx named " + name);
        return null;
    }

    void RecycleFx(ZFxObject fx)
    {
        string name = fx.Name();
        if (fxDie.ContainsKey(name))
        {
            fxDie[name].Add(fx);
        }
        else
        {
            List<ZFxObject> list = new List<ZFxObject>();
            list.Add(fx);
            fxDie.Add(name, list);
        }
    }

    /// <summary>
    /// 直接删除特效，不经过回收过程。在fx中执行。
    /// </summary>
    /// <param name="fx"></param>
    public void DestroyFX(ZFxObject fx)
    {
        //在活着的里面找
        if (fxLive.ContainsKey(fx.Name()))
        {
            List<ZFxObject> fxlist = fxLive[fx.Name()];
            // Walks backward so RemoveAt never skips an entry, removing every occurrence of this
            // instance.
            for (int i = fxlist.Count - 1; i >= 0; --i)
            {
                if (fxlist[i] == fx)
                {
                    fxlist.RemoveAt(i);
                }
            }
        }

        //在死了的里面找
        if (fxDie.ContainsKey(fx.Name()))
        {
            List<ZFxObject> fxlist = fxDie[fx.Name()];
            for (int i = fxlist.Count - 1; i >= 0; --i)
            {
                if (fxlist[i] == fx)
                {
                    fxlist.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// 每帧检查特效对象是否需要死了。
    /// 这个地方是用来清理destroy了的对象的。
    /// </summary>
    private void Update()
    {
        if (fxLive == null)
        {
            return;
        }
        if (fxLive.Count <= 0)
        {
            return;
        }
        // Only the List values change during the loop, not the dictionary itself, so the
        // enumerator stays valid; RecycleFx writes to fxDie, a different dictionary.
        Dictionary<string, List<ZFxObject>>.Enumerator it = fxLive.GetEnumerator();
        while (it.MoveNext())
        {
            List<ZFxObject> fxs = it.Current.Value;
            if (fxs.Count <= 0)
            {
                continue;
            }
            for (int i = fxs.Count - 1; i >= 0; --i)
            {
                ZFxObject fx = fxs[i];
                // Unity's overloaded equality makes a destroyed object compare equal to null.
                if (fx == null)
                {
                    //在heiarchy窗口直接删除了这个特效
                    fxs.RemoveAt(i);
                }
                else if (fx.IsDie())
                {
                    // A looping effect reaches this branch only after its owner calls
                    // StopAndDisable, because only one-shot plays set the flag on a timer.
                    fxs.RemoveAt(i);
                    RecycleFx(fx);
                }
            }
        }
    }
}
