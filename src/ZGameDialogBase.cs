/*
 * Base behaviour for dialogs that a ZUIManager pushes and pops. OnPush registers the open and
 * close clips on an Animation component, marks the dialog pushed and shows it, playing the open
 * clip through PlayAnimation before running the callback. OnPop plays the close clip, if any,
 * while isClosing reads true, then destroys the object and runs the callback. OnBackKey clicks a
 * ZBackButton found among the dialog's children, and OnBecomeTop sends a show or hide banner event
 * according to HasBannerAd, which subclasses override.
 */
using DG.Tweening;
using System;
using UnityEngine;
using ZUIEvents;
using UnityEngine.UI;

public class ZGameDialogBase : ZComponentBase
{
    protected bool _isPushed = false;
    protected ZUIManager _manager;
    protected bool _isClosing = false;
    protected bool _isIgnoreMask = false;
    private string _dialogName;
    public ButtonSound openSound = ButtonSound.Open;
    public ButtonSound closeSound = ButtonSound.Close;
    public AnimationClip openAnim;
    public AnimationClip closeAnim;
    private string openAnimName = null;
    private string closeAnimName = null;

    public bool isClosing
    {
        get { return _isClosing; }
    }
    public bool isIgnoreMask
    {
        get { return _isIgnoreMask; }
        // ResetOrder runs only when the flag actually changes, so setting the same value twice
        // does not reorder the dialogs.
        set { if(_isIgnoreMask != value) { _isIgnoreMask = value; Singleton<ZUIManager>.Instance.ResetOrder(); } }
    }


    public string dialogName
    {
        get { return _dialogName; }
        set { _dialogName = value; }
    }
    public ZUIManager dialogManager
    {
        get { return _manager; }
        set { _manager = value; }
    }

    /// <summary>
    /// Returns the clip's name, or an empty string when no clip is set; the Animation component is
    /// added if missing, and the clip is added only if no clip with that name is registered yet, so
    /// pushing the same dialog again adds no duplicate.
    /// </summary>
    string InitAnimClip(AnimationClip clip)
    {
        if (clip == null) return string.Empty;

        var anim = GetComponent<Animation>();
        if (anim == null)
            anim = gameObject.AddComponent<Animation>();
        if (anim.GetClip(clip.name) == null)
            anim.AddClip(clip, clip.name);
        return clip.name;
    }
    void InitAnimation()
    {
        openAnimName = InitAnimClip(openAnim);
        closeAnimName = InitAnimClip(closeAnim);
    }

    public virtual void OnPush(System.Action callback)
    {
        // Clip names must be set here before Appear, which tests them against the empty string.
        InitAnimation();
        _isPushed = true;
        _isClosing = false;
        Appear(callback);
    }

    public virtual void OnPop(System.Action callback)
    {
        _isPushed = false;
        Disappear(callback);

    }

    public virtual void OnLoseTop(string newTopPrefab = "")
    {

    }

    public virtual void OnBecomeTop()
    {
        UpdateBannerAdState();
    }

    public virtual void OnBackKey()
    {
        var closeButton = GameUtils.FindChildTypeRecursive<ZBackButton>(transform);
        if (closeButton == null)
            return;

        // With onlyWhenVisible set and the button's object inactive, the back key does nothing.
        if (!closeButton.IsValid())
            return;

        var button = closeButton.GetComponent<Button>();
        if (button != null)
            button.onClick.Invoke();
    }

    public virtual void SetVisible(bool b)
    {
        gameObject.SetActive(b);
        // OnVisible is called after the object's active state has changed, so overrides see the
        // new state.
        OnVisible(b);
    }

    protected void UpdateBannerAdState()
    {
        if (HasBannerAd())
        {
            GetEventComp().Send(GameEvents.ZAdShowBannerEvent.Create());
        }
        else
        {
            GetEventComp().Send(GameEvents.ZAdHideBannerEvent.Create());
        }
    }

    protected virtual bool HasBannerAd()
    {
        return false;
    }

    protected virtual void OnVisible(bool isVisible)
    {

    }

    public virtual void Appear(System.Action callback)
    {
        SetVisible(true);
        // With no open clip the callback runs at once instead of after the animation.
        if (openAnimName != string.Empty)
        {
            PlayAnimation(openAnimName, callback);
        }
        else
        {
            callback();
        }
    }

    public virtual void Disappear(System.Action callback)
    {
        // With no close clip, or the object itself inactive, the dialog is destroyed at once and
        // the callback runs synchronously.
        bool hasAnim = closeAnimName != string.Empty && gameObject.activeSelf;
        if (!hasAnim)
        {
            Destroy(gameObject);
            if (callback != null)
                callback();
            return;
        }

        // Stays true until the close clip's completion callback runs.
        _isClosing = true;
        PlayAnimation(closeAnimName, () =>
        {
            Destroy(gameObject);
            _isClosing = false;
            if (callback != null)
                callback();
        });
    }

    public virtual void CloseDialog()
    {
        Singleton<ZUIManager>.Instance.PopDialog(this, null);
    }

    public virtual void OnClose()
    {
        CloseDialog();
    }
    public static bool IsIphoneX()
    {
        return false;
    }

}
