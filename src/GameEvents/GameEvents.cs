/*
 * Event payload classes for sound and ball actions. Each static Create takes an instance from the
 * base class's parameterless Create, fills its fields and returns it for sending through the event
 * component. PlaySound and StopSound carry an audio table name, which ZAudioLogic resolves to an
 * id. The other events carry a terrain id, putting-green flags or a hole result with an ace flag
 * for their listeners.
 */
using System;

using UnityEngine;

namespace GameEvents
{
	public class PlaySound : ZGameEventBase<PlaySound>
	{
		public string audioName;
		public float volum;
		public bool loop;
		public System.Action callback;

		/// <summary>
		/// With the defaults the sound plays once, at full volume, with no completion callback.
		/// ZAudioLogic passes volum on to PlayAudio unchanged.
		/// </summary>
		public static PlaySound Create(string audioName, float volum = 1.0f, System.Action callback = null,bool loop = false)
		{
			PlaySound evt = Create();
			evt.audioName = audioName;
			evt.volum = volum;
			evt.callback = callback;
			evt.loop = loop;
			return evt;
		}
	}

	public class StopSound : ZGameEventBase<StopSound>
	{
		public string audioName;

		public static StopSound Create(string audioName)
		{
			StopSound evt = Create();
			evt.audioName = audioName;
			return evt;
		}
	}

	/// <summary>
	/// Used to play sound when the ball is stop.
	/// </summary>
	public class PlayBallStopSound : ZGameEventBase<PlayBallStopSound>
	{
		public int terrainId;
		public bool thisTimeEnterPuttingGreen;
		public bool beforeEnteredPuttingGreen;

		/// <summary>
		/// current and before become the two putting-green flags: whether this stop enters the
		/// green, and whether the green had been entered earlier.
		/// </summary>
		public static PlayBallStopSound Create(int terrainId, bool current, bool before)
		{
			PlayBallStopSound evt = Create();
			evt.terrainId = terrainId;
			evt.thisTimeEnterPuttingGreen = current;
			evt.beforeEnteredPuttingGreen = before;
			return evt;
		}
	}

	/// <summary>
	/// Used to play sound when the ball enters the hole.
	/// </summary>
	public class PlayBallEnterHoleSound : ZGameEventBase<PlayBallEnterHoleSound>
	{
		public int resultId;
		public bool isAce;

		public static PlayBallEnterHoleSound Create(int id, bool isAce)
		{
			PlayBallEnterHoleSound evt = Create();
			evt.resultId = id;
            evt.isAce = isAce;
			return evt;
		}
	}


	public class BallBounce : ZGameEventBase<BallBounce>
	{
		public int terrainId;

		public static BallBounce Create(int terrainId)
		{
			BallBounce evt = Create();
			evt.terrainId = terrainId;
			return evt;
		}
	}
}
