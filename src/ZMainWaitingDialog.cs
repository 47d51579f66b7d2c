/*
 * Reference-counted blocking overlay: each ShowWaiting needs a matching HideWaiting. One shared
 * dialog instance is loaded on first use and then reused; the latest call's tid sets the message.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// for blocking UI interationn
/// </summary>
public class ZMainWaitingDialog : ZComponentBase {

	public Text message;
	static int waitingDepth = 0;

	static GameObject _currentDialog = null;

	public static void ShowWaiting(string tid = null)
	{
		// Example: Show, Show, Hide leaves depth 1 and the overlay visible. A second Hide hides
		// it. An extra Hide would reach -1 and is reset to 0.
		waitingDepth++;

		// Guaranteed the order of dialogs
		if(_currentDialog == null)
		{
			_currentDialog = Singleton<ZUIManager>.Instance.LoadPrefabToFront("Dialogs/Main_Waiting_Dialog");
		}
		_currentDialog.SetActive(true);
		var comp = _currentDialog.GetComponent<ZMainWaitingDialog>();
		if (comp != null)
		{
			comp.SetUp(tid);
		}
	}
	public static void HideWaiting()
	{
		waitingDepth--;
		if(waitingDepth <= 0)
		{
			waitingDepth = 0;

			if(_currentDialog != null)
			{
				_currentDialog.SetActive(false);
			}
		}
	}

	public void SetUp(string tid)
	{
		if(string.IsNullOrEmpty(tid))
		{
			message.gameObject.SetActive(false);
		}
		else
		{
			message.gameObject.SetActive(true);
			ZLocalizeLabel.SetText(message, tid);
		}
	}
}
