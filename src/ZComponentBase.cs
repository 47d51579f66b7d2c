/*
 * Base MonoBehaviour that gives derived components a lazily created event component, which
 * PlaySound uses to send sound events. It also adds animation playback that hands on a completion
 * callback, and timestamped, name-prefixed logging.
 */
using System;
using UnityEngine;

public class ZComponentBase : MonoBehaviour
{
	protected ZGameEventComponent _eventComp;

	public ZComponentBase()
	{
	}

	public ZGameEventComponent GetEventComp()
	{
		// The event component is created on first request and cached, so later calls reuse it.
		if(_eventComp == null)
		{
			_eventComp = ZGameEventComponent.Create(gameObject, null);
		}
		return _eventComp;
	}

	public bool PlayAnimation(string name, Action callback)
	{
		Animation component = GetComponent<Animation>();
		// With no Animation or no matching clip, the callback still runs at once so callers can
		// continue, and false reports that nothing played.
		if(component == null)
		{
			if(callback != null)
			{
				callback();
			}
			return false;
		}

		AnimationClip clip = component.GetClip(name);
		if(clip == null)
		{
			if(callback != null)
			{
				callback();
			}
			return false;
		}

		component.Play(name, PlayMode.StopAll);
		// Playback stops other clips first; then the clip length and callback go to
		// GameUtils.Delay.
		GameUtils.Delay(this, clip.length, callback);
		return true;
	}

	protected void ZLog(string msg)
	{
		// Local time with milliseconds, such as 14:05:09.123.
		string time = DateTime.Now.ToString("HH:mm:ss.fff");
		Debug.Log("Z " + time + " " + base.name + ": " + msg);
	}

	protected void ZError(string msg)
	{
		string time = DateTime.Now.ToString("HH:mm:ss.fff");
		Debug.LogError("Z " + time + " " + base.name + ": " + msg);
	}

	public void PlaySound(string name)
	{
		GetEventComp().Send(GameEvents.PlaySound.Create(name, 1f, null, false));
	}
}
