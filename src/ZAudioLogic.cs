/*
 * Routes game events to the audio manager by sound name. registerEvents runs Init first, so the
 * name-to-id map is filled before any PlaySound or StopSound event is handled. Init also preloads
 * lobby audio and subscribes to language changes. The sound and music setting events switch the
 * manager's settings. Returning home stops game audio and starts the lobby sounds. PlayOrStopSound
 * looks each name up in the map, and it logs an error for unknown names instead of playing or
 * stopping anything.
 */
using UnityEngine;

using System.Collections.Generic;

public class ZAudioLogic : ZLogicBase
{
	// 缓存名称为key，软件ID索引为值的字典
	private Dictionary<string, int> audioNameToId = new Dictionary<string, int>();
	protected override void registerEvents()
	{
		Init();

		ZGameEventComponent ec = GetEventComp ();
		ec.Listen<ZSettingEvents.SoundEnabled> ((evt) => 
			{
				AudioManager<GameAudioManager, ZTableAudio.Entry>.Instance.SoundSetting(evt.enabled);
			});

		ec.Listen<ZSettingEvents.MusicEnabled> ((evt) => 
			{
				AudioManager<GameAudioManager, ZTableAudio.Entry>.Instance.MusicSetting(evt.enabled);
			});

		// 进home场景播放大厅背景音效
		ec.Listen<GameEvents.GameToHome>((evt) => 
			{
                AudioManager<GameAudioManager,ZTableAudio.Entry>.Instance.StopAudios(WhereAudioPlay.Game);
                AudioManager<GameAudioManager,ZTableAudio.Entry>.Instance.PreloadAudio (WhereAudioPlay.Lobby);
                PlayOrStopSound("lobbyBg");
                // A null or empty page name counts as the home page, so "home" plays as well. Any
                // other page gets only the lobby background.
                if (string.IsNullOrEmpty (evt.pageName) || evt.pageName == "Main_Dialog_Home_Page")
                {
                    PlayOrStopSound("home");
                }
			});

		// 通过音效表名字播放音效
		ec.Listen<GameEvents.PlaySound> ((evt) => 
			{
				PlayOrStopSound(evt.audioName, true, evt.volum, evt.callback, evt.loop);
			});
		
		// 通过音效表名字停止音效
		ec.Listen<GameEvents.StopSound> ((evt) => 
			{
				PlayOrStopSound(evt.audioName, false);
			});

	}

	private void Init()
	{
        foreach (var entry in ZTableManager.Instance.GetAudio().entries)
        {
            // Because this uses indexer assignment, a duplicate Name keeps the Id of the last
            // entry instead of throwing.
            audioNameToId[entry.Name] = entry.Id;
        }
        AudioManager<GameAudioManager, ZTableAudio.Entry>.Instance.PreloadAudio(WhereAudioPlay.Lobby);

        Singleton<ZLocalizationManager>.Instance.LanguangeChangeEvent += OnLanguageChange;

	}

    void PlayOrStopSound(string name, bool isPlay = true, float volume = 1f, System.Action callback = null,bool loop = false)
	{
		int audioId;
		// Names come straight from event payloads, so a name missing from the table only logs an
		// error and plays or stops nothing.
		if(audioNameToId.TryGetValue(name, out audioId))
		{
			if(isPlay)
			{
				AudioManager<GameAudioManager, ZTableAudio.Entry>.Instance.PlayAudio(audioId, volume, callback, loop);
			}
			else
			{
				AudioManager<GameAudioManager, ZTableAudio.Entry>.Instance.StopAudio(audioId);
			}
		}
		else
		{
			Debug.LogError("sound named " + name + " is not in audio table");
		}
	}

    void OnLanguageChange(string lang)
	{
        // Language changes trigger a preload through the manager, which lets it reload audio for
        // the new language.
        AudioManager<GameAudioManager, ZTableAudio.Entry>.Instance.PreloadAudioWhenLanguageChange();
	}
}
