/*
 * Keeps the coin and gem labels in step with the user's resource counts. ZUserResLabel.Init
 * listens for pause and animation events whose type list includes the subclass's item type. Sync
 * skips repeated counts, drops one change after a pause, and uses a pending animation once before
 * clearing it. Subclasses add a sound when an animated sync runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ZUserCoinLabel : ZUserResLabel
{
    //金币
    public RectTransform coinSprite;
    
    Text label = null;

	// Use this for initialization
	void Start () 
    {
        label = GetComponent<Text>();
        if (label != null)
        {
            Init();

            var ec = GetEventComp();
        }
	}

    protected override ZUserData.ItemType GetItemType()
    {
        return ZUserData.ItemType.COIN;
    }
		
	public override void OnRunLabelSyncAnim()
	{
		base.OnRunLabelSyncAnim ();

		// Plays the coin sound whenever a sync animation runs.
		GetEventComp ().Send ( GameEvents.PlaySound.Create ("coin"));
	}
}

public class ZUserGemLabel : ZUserResLabel
{
    //粉钻
    public RectTransform gemSprite;

    Text label = null;

    // Use this for initialization
    void Start()
    {
        label = GetComponent<Text>();
        if (label != null)
        {
            Init();
        }
    }

    protected override ZUserData.ItemType GetItemType()
    {
        return ZUserData.ItemType.GEM;
    }

	public override void OnRunLabelSyncAnim()
	{
		base.OnRunLabelSyncAnim ();

		// Plays the gem sound whenever a sync animation runs.
		GetEventComp ().Send ( GameEvents.PlaySound.Create ("gem"));
	}
}

public class LableUpdateAnimNone : ILabelUpdateAnim
{
    public void Run(ZUserResLabel owner, Text label, long from, long to)
    {
        label.text = GameUtils.ToLocalizedString(to, "F0");
        owner.OnRunLabelSyncAnim();
    }
}

public class LabelUpdateAnimCommon : ILabelUpdateAnim
{
    public float duration = 0.2f;
    Tweener _action = null;

    public void Run(ZUserResLabel owner, Text label, long from, long to)
    {
        // Starts from the old value so the tween scrambles up or down from it.
        label.text = GameUtils.ToLocalizedString(from, "F0");

        if (_action != null)
        {
            // Stops a tween still running from an earlier sync so the two don't fight over the
            // text.
            _action.Kill(false);
            _action = null;
        }

        _action = label.DOText(GameUtils.ToLocalizedString(to, "F0"), duration, true, ScrambleMode.Numerals);
        _action.OnComplete(delegate ()
        {
            _action = null;
        });
        _action.Play();

        // The owner is told at the start of the tween, not when it finishes.
        owner.OnRunLabelSyncAnim();
    }
}

public class ZUserResLabel : ZComponentBase
{
    protected bool _syncPause = false;
    protected ILabelUpdateAnim _anim;
    long _currentDisplayCount;

    protected virtual ZUserData.ItemType GetItemType()
    {
        return ZUserData.ItemType.INVALID;
    }

    protected void Init()
    {
        _syncPause = false;
        // Sentinel value that differs from any real count, so the first Sync always updates the
        // label.
        _currentDisplayCount = -111111111L;

        var ec = GetEventComp();
        ec.Listen<GameEvents.UserResSyncPause>(delegate(GameEvents.UserResSyncPause evt)
        {
            foreach (var type in evt.type)
            {
                if (type == GetItemType())
                {
                    _syncPause = true;
                }
            }
        });
        ec.Listen<GameEvents.UserResSyncAnim>(delegate(GameEvents.UserResSyncAnim evt)
        {
            foreach (var type in evt.type)
            {
                if (type == GetItemType())
                {
                    _anim = evt.animInfo;

					// A type listed twice in one event sends the notify twice.
					if (evt.notify) {
						
						ec.Send (GameEvents.UserResNotify.Create (GetItemType ()));

					}
                }
            }
        });
    }

    protected void Sync(Text label, long count)
    {
        if (_currentDisplayCount == count)
        {
            return;
        }

        // The pause eats exactly one changed count; because _currentDisplayCount is left as is, a
        // later Sync with the same count goes through.
        if (_syncPause)
        {
            _syncPause = false;
            return;
        }

        long from = _currentDisplayCount;
        _currentDisplayCount = count;

        if (_anim != null)
        {

            _anim.Run(this, label, from, _currentDisplayCount);

        }
        else
        {
            label.text = GameUtils.ToLocalizedString(count, "F0");
        }

        // The animation serves only this one change; a paused or unchanged Sync returns earlier
        // and keeps it for next time.
        _anim = null;
    }

    public virtual void OnRunLabelSyncAnim()
    {

    }

	void Start () {
	}

    // Update is called once per frame
    void Update () 
    {}
}
