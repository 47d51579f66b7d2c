/*
 * Manages a stack of dialogs in _dialogs, with the last entry as the top. Pushing loads a prefab
 * from Resources under contentTrans, tells the old top it loses focus and the new top it gains it,
 * sends UI events and reorders siblings. Popping removes the dialog and raises transMaskLayer
 * until the dialog's OnPop completion runs. The completion then refreshes the top and reorders.
 * ResetOrder keeps siblings in stack order, with maskLayer just below the highest dialog that uses
 * the mask and transMaskLayer above everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZUIManager : Singleton<ZUIManager>
{
    public Transform contentTrans;
    public GameObject maskLayer;
    public GameObject transMaskLayer;
    private GameObject introMaskLayer;

    /// <summary>
    /// Stack order; index 0 is the bottom and the last entry receives OnBecomeTop and back-key
    /// input.
    /// </summary>
    private List<ZGameDialogBase> _dialogs = new List<ZGameDialogBase>();

    private void Awake()
    {
        // Missing masks are replaced by empty objects under the manager, so later SetActive and
        // SetSiblingIndex calls have a target.
        if (maskLayer == null)
        {
            maskLayer = new GameObject();
            maskLayer.transform.SetParent(transform);
        }
        if (transMaskLayer == null)
        {
            transMaskLayer = new GameObject();
            transMaskLayer.transform.SetParent(transform);
        }
        if (contentTrans == null)
        {
            // With a created mask this is the manager's own transform.
            contentTrans = maskLayer.transform.parent;
        }

        maskLayer.SetActive(false);
        transMaskLayer.SetActive(false);

        //清除场景中的其他内容，除了遮罩
        for (int i = contentTrans.childCount - 1; i >= 0; --i)
        {
            Transform child = contentTrans.GetChild(i);
            if (child.gameObject != maskLayer && child.gameObject != transMaskLayer)
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void ResetOrder()
    {
        // With zero or one dialog the mask is hidden and no reordering happens.
        if (_dialogs.Count <= 1)
        {
            maskLayer.SetActive(false);
            return;
        }

        var i = _dialogs.Count - 1;
        // Scans down from the top for the first dialog with isIgnoreMask false; if all ignore the
        // mask, i is clamped to 0.
        for (; i >= 0; i--)
        {
            if (!_dialogs[i].isIgnoreMask) break;
        }

        if (i < 0)
            i = 0;

        for (var j = 0; j < i; j++)
        {
            _dialogs[j].transform.SetSiblingIndex(j);
        }

        // Worked example: dialogs [A,B,C] with only C ignoring the mask gives i=1, so A goes to 0,
        // the active mask to 1, B to 2, C to 3 and transMaskLayer to 4. When i is 0 the mask is
        // hidden.
        maskLayer.SetActive(i > 0);
        maskLayer.transform.SetSiblingIndex(i);

        for (var j = i; j < _dialogs.Count; j++)
        {
            _dialogs[j].transform.SetSiblingIndex(j + 1);
        }

        transMaskLayer.transform.SetSiblingIndex(_dialogs.Count + 1);
    }

    public void Dump()
    {
        for (var i = 0; i < _dialogs.Count; i++)
        {
            var name = _dialogs[i].dialogName;
            var siblingIndex = (_dialogs[i].transform).GetSiblingIndex();
            Debug.Log("dialog name : " + name + ", siblingIndex : " + siblingIndex);
        }
    }

    public int FindDialogIndex(ZGameDialogBase dialog)
    {
        return _dialogs.IndexOf(dialog);
    }

    public bool IsDialogShow(ZGameDialogBase dialog)
    {
        return FindDialogIndex(dialog) >= 0;
    }

    public ZGameDialogBase GetTop()
    {
        return _dialogs.Count == 0 ? null : _dialogs[_dialogs.Count - 1];
    }

    public ZGameDialogBase FindDialogByName(string dialogName)
    {
        // Returns the first dialog from the bottom with that name.
        for (int i = _dialogs.Count, j = 0; j < i; j++)
        {
            if (_dialogs[j].dialogName == dialogName)
            {
                return _dialogs[j];
            }
        }
        return null;
    }

    public bool PopDialog(string dialogName, Action callback = null)
    {
        ZGameDialogBase dialog = FindDialogByName(dialogName);
        if (dialog != null)
        {
            PopDialog(dialog, callback);
            return true;
        }
        return false;
    }

    public bool PopDialog(ZGameDialogBase dialog, Action callback = null)
    {
        // On every false return the callback still runs at once. On success it runs only from the
        // completion passed to OnPop.
        if (dialog == null || dialog.isClosing)
        {
            if (callback != null)
            {
                callback();
            }
            return false;
        }

        var i = FindDialogIndex(dialog);
        if (i < 0)
        {
            if (callback != null)
            {
                callback();
            }
            return false;
        }
        //if it's the top dialog, inform the dialog that it will lose top
        if (dialog == GetTop())
            dialog.OnLoseTop(string.Empty);
        _dialogs.RemoveAt(i);

        // Stays active and in front until OnPop's completion hides it.
        transMaskLayer.SetActive(true);
        transMaskLayer.transform.SetAsLastSibling();

        GetEventComp().Send(ZUIEvents.DialogPop.Create(dialog.dialogName));

        dialog.OnPop(() =>
        {
            if (_dialogs.Count > 0)
            {
                ZGameDialogBase top = GetTop();
                // The new top is told it has focus only after the popped dialog finishes.
                top.OnBecomeTop();
            }
            transMaskLayer.SetActive(false);

            ResetOrder();
            if (callback != null)
            {
                callback();
            }

            GetEventComp().Send(ZUIEvents.DialogPopFinish.Create(dialog.dialogName));
        });
        return true;
    }

    public T LoadFromPrefab<T>(string prefabName) where T : UnityEngine.Object
    {
        T prefab = Resources.Load<T>(prefabName);
        if (prefab == null)
        {
            Debug.LogWarning("Load " + prefabName + " failed");
            return null;
        }

        // The instance is parented under contentTrans, where ResetOrder arranges it.
        T instance = Instantiate(prefab, contentTrans);
        return instance;
    }

    public GameObject LoadPrefabToFront(string prefabName)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogWarning("Load " + prefabName + " failed");
            return null;
        }

        // Parented to the manager instead of contentTrans and activated.
        GameObject instance = Instantiate(prefab, transform);
        instance.SetActive(true);
        return instance;
    }

    private ZGameDialogBase LoadDialogFromPrefab(string prefabName)
    {
        GameObject ins = LoadFromPrefab<GameObject>("Dialogs/" + prefabName);
        if (ins == null)
        {
            Debug.LogWarning("Dialog load " + prefabName + " failed");
            return null;
        }

        ZGameDialogBase dialog = ins.GetComponent<ZGameDialogBase>();
        return dialog;
    }

    public ZGameDialogBase PushDialogIfNotExist(string prefabName)
    {
        // Duplicates are found by dialogName, which PushDialog sets to prefabName.
        var oldDialog = FindDialogByName(prefabName);
        if (oldDialog != null)
        {
            Debug.LogWarning(string.Format("The dialog: {0} has existed!", prefabName));
            return null;
        }
        else
        {
            return PushDialog(prefabName);
        }
    }

    public ZGameDialogBase PushDialog(string prefabName)
    {
        Debug.Log("Push: " + prefabName);
        ZGameDialogBase dialog = LoadDialogFromPrefab(prefabName);
        if (dialog == null)
        {
            return null;
        }
        dialog.dialogManager = this;
        // The name without the "Dialogs/" prefix is what FindDialogByName and PopDialog(string)
        // match on.
        dialog.dialogName = prefabName;
        //inform the top dialog that it will lose top
        var top = GetTop();
        if (top != null)
        {
            top.OnLoseTop(prefabName);
        }

        _dialogs.Add(dialog);
        //inform the new top dialog that it will become the top
        top = GetTop();
        // OnBecomeTop runs before OnPush starts.
        top.OnBecomeTop();

        GetEventComp().Send(ZUIEvents.DialogPush.Create(prefabName));

        dialog.OnPush(() =>
        {
            GetEventComp().Send(ZUIEvents.DialogPushFinish.Create(prefabName));
        });

        // Sibling order is reset right away, without waiting for OnPush's completion.
        ResetOrder();

        return dialog;
    }

    public ZGameDialogBase InsertDialogBelow(ZGameDialogBase below, string prefabName)
    {
        Debug.Log("Insert: " + prefabName);
        ZGameDialogBase dialog = LoadDialogFromPrefab(prefabName);
        if (dialog == null)
        {
            return null;
        }
        dialog.dialogManager = this;
        dialog.dialogName = prefabName;
        //inform the top dialog that it will lose top
        var top = GetTop();
        if (top != null)
        {
            top.OnLoseTop(string.Empty);
        }
        // below must be in the stack, or RemoveAt gets -1 and throws. Example: [A,B,C] with below
        // B becomes [A,C,D,B], so below becomes the top.
        _dialogs.RemoveAt(FindDialogIndex(below));

        _dialogs.Add(dialog);
        _dialogs.Add(below);
        //inform the new top dialog that it will become the top
        top = GetTop();
        top.OnBecomeTop();

        GetEventComp().Send(ZUIEvents.DialogPush.Create(prefabName));

        dialog.OnPush(() =>
        {
            GetEventComp().Send(ZUIEvents.DialogPushFinish.Create(prefabName));
        });

        ResetOrder();

        return dialog;
    }

    public void ClearDialogsTillLevel(int level)
    {

        // Pops from the top until at most level dialogs remain. Closing dialogs are dropped
        // without OnPop, and OnPop(null) passes no completion, so no pop events are sent.
        while (_dialogs.Count > level)
        {
            var dialog = _dialogs[_dialogs.Count - 1];
            _dialogs.RemoveAt(_dialogs.Count - 1);
            if (!dialog.isClosing)
            {
                dialog.OnPop(null);
            }
        }

        if (_dialogs.Count > 0)
        {
            ZGameDialogBase top = GetTop();
            top.OnBecomeTop();
        }

        ResetOrder();
    }

    public void ClearDialogs()
    {
        ClearDialogsTillLevel(0);
    }

    public int GetDialogDepth()
    {
        return _dialogs.Count;
    }

    public void OnBackKey()
    {
        // Only the top dialog gets the back key; an empty stack does nothing.
        for (var i = _dialogs.Count - 1; i >= 0; i--)
        {
            var dia = _dialogs[i];
            dia.OnBackKey();
            break;
        }
    }

    public GameObject CreateIntroMaskLayer()
    {
        // Loaded once under contentTrans, then moved under the manager on every call.
        if (introMaskLayer == null)
        {
            introMaskLayer = LoadFromPrefab<GameObject>("Prefab/IntroMaskLayer");
        }
        introMaskLayer.transform.SetParent(transform);
        return introMaskLayer;
    }
}
