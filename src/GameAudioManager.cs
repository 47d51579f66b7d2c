/*
 * Supplies per-id audio settings to the generic AudioManager base from audio table entries,
 * caching each entry in audioDatas once it is preloaded. PreloadAudioData fetches an entry from
 * ZTableManager and stores it. Every other override reads only that cache through GetAudioData, so
 * an id that has not been preloaded falls back to defaults (null name, no loop, AudioType.None,
 * WhereAudioPlay.Commom) and logs a warning.
 */
using UnityEngine;
using System;

public class GameAudioManager : AudioManager<GameAudioManager, ZTableAudio.Entry> {

	/// <summary>
	/// Returns false only when an entry was just fetched and cached. It returns true when the id
	/// was already cached or the table has no such id, so a missing id is not reported as a fresh
	/// load.
	/// </summary>
	protected override bool PreloadAudioData(int audioId) {
        ZTableAudio.Entry audioData = null;
		if(audioDatas.TryGetValue(audioId, out audioData)) {
			return true;
		}

        audioData = ZTableManager.Instance.GetAudioByID(audioId);

		if(audioData == null) {
			Debug.LogWarning("Preload audio error! Sound data not find. id==" + audioId);
			return true;
		}

		audioDatas.Add(audioId, audioData);
		return false;
	}

    ZTableAudio.Entry GetAudioData(int audioId) {
        ZTableAudio.Entry audioData = null;
		if (!audioDatas.TryGetValue(audioId, out audioData))
        {
            Debug.LogWarning("Can't get audio info name==" + audioId);
            return null;
        }

        return audioData;
	}


	protected override bool IsAudioLoad (int audioId){
		if (GetAudioData(audioId) != null) {
			return true;
		}
		return false;
	}


	protected override string GetAudioName (int audioId)
    {
        var audioData = GetAudioData(audioId);
        if (audioData == null)
        {
            return null;
        }

        return audioData.Resource;
	}

	protected override bool GetAudioIsLocalization (int audioId)
    {
        var audioData = GetAudioData(audioId);
        if (audioData == null)
        {
            return false;
        }

        return audioData.IsLocalization > 0;
	}

	/// <summary>
	/// Each cached id counts as one instance; an id that is not cached counts as zero.
	/// </summary>
	protected override int GetAudioCacheNum(int audioId) {

        var audioData = GetAudioData(audioId);
        if (audioData == null)
        {
            return 0;
        }

        return 1;

    }

	protected override AudioType GetAudioType (int audioId)
    {
        var audioData = GetAudioData(audioId);
        if (audioData == null)
        {
            return AudioType.None;
        }

        // The raw table Type value is cast straight to AudioType, so table values have to line up
        // with that enum.
        return (AudioType)audioData.Type;
	}

	protected override bool IsAudioLoop (int audioId) 
    {
        var audioData = GetAudioData(audioId);
        if (audioData == null)
        {
            return false;
        }

        // Table type 0 marks a looping clip; any other type plays once.
        return audioData.Type == 0;
	}

	protected override float GetAudioDelay (int audioId) 
    {
        var audioData = GetAudioData(audioId);
        if (audioData == null)
        {
            return 0;
        }

        return 0;
	}

    protected override WhereAudioPlay GetAutioScenes(int audioId)
    {
        var audioData = GetAudioData(audioId);
        if (audioData == null)
        {
            return WhereAudioPlay.Commom;
        }

        return (WhereAudioPlay)audioData.Scenes;
    }
}
