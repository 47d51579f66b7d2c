/*
 * Dialog shown when a painting is left or finished. Its buttons send a save-image event, or a
 * save-video event with a save, Instagram or share intent. The Instagram button appears only if
 * the app is installed. Back actions close the dialog, then run one of the two callbacks passed to
 * Init.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;

public class ZMainPaintFinishDialog : ZGameDialogBase
{
	private Action _onback;
	private Action _onbackToMain;
	public Button _instagram;

    bool _isPaintFinished;

    void Awake()
    {
        isIgnoreMask = true;
        _instagram.gameObject.SetActive(ZPlatformUtils.Instance.InstagramInstalled()); 
    }
	
	public void Init(bool finished, Action onBack, Action onBackToMain)
	{
        _isPaintFinished = finished;
		_onback = onBack;
		_onbackToMain = onBackToMain;
	}

	public void OnSaveImage()
	{
        GetEventComp().Send(ZGameEventBase<GameEvents.ZSaveImage>.Create());
	}

    public void OnSaveVideo()
    {
        GetEventComp().Send(GameEvents.ZSaveVideo.Create(ZShareLogic.VideoIntent.SAVE));
    }

    public void OnInstagram()
    {
        GetEventComp().Send(GameEvents.ZSaveVideo.Create(ZShareLogic.VideoIntent.INSTAGRAM));
    }

    public void OnShare()
    {
        GetEventComp().Send(GameEvents.ZSaveVideo.Create(ZShareLogic.VideoIntent.SHARE));
    }

	/// <summary>
	/// The callback runs at most once; it is cleared after the call so repeated taps or back keys
	/// don't fire it again.
	/// </summary>
	void TriggerBack()
	{
		if(_onback != null)
		{
			_onback();
			_onback = null;
		}
	}

	void TriggerMain()
	{
		if(_onbackToMain != null)
		{
			_onbackToMain();
			_onbackToMain = null;
		}
	}

    /// <summary>
    /// The back key closes the dialog and goes to the main screen if the painting was finished,
    /// otherwise back to the painting.
    /// </summary>
    public override void OnBackKey()
    {
        OnClose();
        if (_isPaintFinished)
        {
            TriggerMain();
        }
        else
        {
            TriggerBack();
        }
    }

	public void OnGoBack()
	{
        OnClose();
		TriggerBack();
	}
}
