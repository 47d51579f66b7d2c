using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene group of a sound (audio table column "scenes").
/// </summary>
public enum WhereAudioPlay
{
    Commom = 0,
    Game = 1,
    Lobby = 2,
}

/// <summary>
/// Audio table column "type": music follows the music setting, sounds the sound setting.
/// </summary>
public enum AudioType
{
    None = -1,
    Music = 0,
    Sound = 1,
}

/// <summary>
/// Plays sounds by table id on AudioSources of its own object. The subclass says, through the
/// hooks, what the table holds for an id; clips load from Resources by name, a localized one from
/// the language folder beside it.
/// </summary>
public abstract class AudioManager<TSelf, TEntry> : Singleton<TSelf>
    where TSelf : AudioManager<TSelf, TEntry>
{
    protected Dictionary<int, TEntry> audioDatas = new Dictionary<int, TEntry>();

    private Dictionary<int, AudioClip> _clips = new Dictionary<int, AudioClip>();
    private Dictionary<int, List<AudioSource>> _sources = new Dictionary<int, List<AudioSource>>();
    private bool _soundOn = true;
    private bool _musicOn = true;

    /// <summary>
    /// Caches the table data of an id; true when nothing new was cached.
    /// </summary>
    protected abstract bool PreloadAudioData(int audioId);
    protected abstract bool IsAudioLoad(int audioId);
    protected abstract string GetAudioName(int audioId);
    protected abstract bool GetAudioIsLocalization(int audioId);
    /// <summary>
    /// How many of the sound may play at once.
    /// </summary>
    protected abstract int GetAudioCacheNum(int audioId);
    protected abstract AudioType GetAudioType(int audioId);
    protected abstract bool IsAudioLoop(int audioId);
    protected abstract float GetAudioDelay(int audioId);
    protected abstract WhereAudioPlay GetAutioScenes(int audioId);

    /// <summary>
    /// callback runs when a sound that does not loop has played to its end.
    /// </summary>
    public void PlayAudio(int audioId, float volume, Action callback, bool loop)
    {
        PreloadAudioData(audioId);
        AudioClip clip = LoadClip(audioId);
        if (clip == null)
        {
            return;
        }
        AudioSource source = GetFreeSource(audioId);
        source.clip = clip;
        source.volume = volume;
        source.loop = loop || IsAudioLoop(audioId);
        source.mute = !IsOn(GetAudioType(audioId));
        StartCoroutine(PlayAfterDelay(source, GetAudioDelay(audioId), callback));
    }

    private IEnumerator PlayAfterDelay(AudioSource source, float delay, Action callback)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        source.Play();
        if (source.loop || callback == null)
        {
            yield break;
        }
        yield return new WaitForSeconds(source.clip.length);
        callback();
    }

    public void StopAudio(int audioId)
    {
        List<AudioSource> sources;
        if (_sources.TryGetValue(audioId, out sources))
        {
            foreach (var source in sources)
            {
                source.Stop();
            }
        }
    }

    public void StopAudios(WhereAudioPlay where)
    {
        foreach (var kv in _sources)
        {
            if (GetAutioScenes(kv.Key) == where)
            {
                StopAudio(kv.Key);
            }
        }
    }

    /// <summary>
    /// Loads the clips of the known sounds of that scene group and of the common one.
    /// </summary>
    public void PreloadAudio(WhereAudioPlay where)
    {
        foreach (var audioId in new List<int>(audioDatas.Keys))
        {
            WhereAudioPlay scene = GetAutioScenes(audioId);
            if (scene == where || scene == WhereAudioPlay.Commom)
            {
                LoadClip(audioId);
            }
        }
    }

    /// <summary>
    /// Drops the localized clips, so the next play loads the new language's.
    /// </summary>
    public void PreloadAudioWhenLanguageChange()
    {
        foreach (var audioId in new List<int>(_clips.Keys))
        {
            if (GetAudioIsLocalization(audioId))
            {
                _clips.Remove(audioId);
                LoadClip(audioId);
            }
        }
    }

    public void SoundSetting(bool on)
    {
        _soundOn = on;
        UpdateMute();
    }

    public void MusicSetting(bool on)
    {
        _musicOn = on;
        UpdateMute();
    }

    private bool IsOn(AudioType type)
    {
        return type == AudioType.Music ? _musicOn : _soundOn;
    }

    private void UpdateMute()
    {
        foreach (var kv in _sources)
        {
            bool mute = !IsOn(GetAudioType(kv.Key));
            foreach (var source in kv.Value)
            {
                source.mute = mute;
            }
        }
    }

    private AudioClip LoadClip(int audioId)
    {
        AudioClip clip;
        if (_clips.TryGetValue(audioId, out clip))
        {
            return clip;
        }
        if (!IsAudioLoad(audioId))
        {
            return null;
        }
        string path = GetAudioName(audioId);
        if (GetAudioIsLocalization(audioId))
        {
            string lang = Singleton<ZLocalizationManager>.Instance.CurrentLang.ToLower();
            path = System.IO.Path.GetDirectoryName(path) + "/" + lang + "/" + System.IO.Path.GetFileName(path);
        }
        clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            Debug.LogWarning("Audio clip not found: " + path);
            return null;
        }
        _clips[audioId] = clip;
        return clip;
    }

    /// <summary>
    /// An idle source of the sound, a new one below its cache number, else the first one.
    /// </summary>
    private AudioSource GetFreeSource(int audioId)
    {
        List<AudioSource> sources;
        if (!_sources.TryGetValue(audioId, out sources))
        {
            sources = new List<AudioSource>();
            _sources[audioId] = sources;
        }
        foreach (var source in sources)
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }
        if (sources.Count < Math.Max(1, GetAudioCacheNum(audioId)))
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            sources.Add(source);
            return source;
        }
        return sources[0];
    }
}
