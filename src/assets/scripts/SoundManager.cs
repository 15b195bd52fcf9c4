/*
 * Plays the game's audio from one object that lives across scene loads and is created on first use
 * of Instance. Short effects share a pool of up to eight sources, music loops on its own source,
 * and a voice source plays one clip at a time, optionally after a delay. Clips are loaded from
 * Resources once per path and cached, misses included. The mute flags live on the player and are
 * saved to file on each change, and ApplySettings pushes them and the dialog volume onto every
 * existing source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Звуки игры: эффекты (несколько источников одновременно), музыка, голос обучения.
/// Настройки "без звуков" и "без музыки" хранятся у игрока (Player.SfxEnabled / MusicEnabled)
/// и сохраняются вместе с ним.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private const float MUSIC_VOLUME = 0.6f;
    private const float LOWPASS_MUSIC_VOLUME = 0.25f;
    /// <summary>
    /// When all pooled sources are playing, GetFreeSfxSource takes one back instead of adding a
    /// ninth.
    /// </summary>
    private const int MAX_SFX_SOURCES = 8;

    private static SoundManager _instance;

    private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
    private readonly List<AudioSource> _sfxSources = new List<AudioSource>();
    private AudioSource _music;
    private AudioSource _voice;
    private string _musicPath;
    private bool _lowpass;
    private Coroutine _voiceCoroutine;

    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent runs Awake at once, so the music and voice sources exist before
                // Instance returns.
                _instance = new GameObject("SoundManager").AddComponent<SoundManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _music = gameObject.AddComponent<AudioSource>();
        _music.playOnAwake = false;
        _music.loop = true;

        _voice = gameObject.AddComponent<AudioSource>();
        _voice.playOnAwake = false;

        ApplySettings();
    }

    private void OnDestroy()
    {
        // Clears the static only when this is the live instance, so destroying a second copy
        // leaves the live one reachable.
        if (_instance == this)
            _instance = null;
    }

    #region Settings

    /// <summary>
    /// Звуковые эффекты (и голос) выключены
    /// </summary>
    public bool MuteSfx
    {
        get { return !Alpha.Player.RealPlayer.SfxEnabled; }
        set
        {
            Alpha.Player.RealPlayer.SfxEnabled = !value;
            // Each change writes the player file straight away, so the setting survives a restart.
            Alpha.Player.RealPlayer.SaveToFile();
            ApplySettings();
        }
    }

    /// <summary>
    /// Музыка выключена
    /// </summary>
    public bool MuteMusic
    {
        get { return !Alpha.Player.RealPlayer.MusicEnabled; }
        set
        {
            Alpha.Player.RealPlayer.MusicEnabled = !value;
            Alpha.Player.RealPlayer.SaveToFile();
            ApplySettings();
        }
    }

    /// <summary>
    /// Приглушает музыку, пока открыт диалог
    /// </summary>
    public void Lowpass(bool enabled)
    {
        _lowpass = enabled;
        ApplySettings();
    }

    private void ApplySettings()
    {
        // Covers only sources already in the pool; PlaySfx sets mute itself on a source it has
        // just taken.
        bool muteSfx = MuteSfx;
        for (int i = 0; i < _sfxSources.Count; i++)
            _sfxSources[i].mute = muteSfx;
        if (_voice != null)
            _voice.mute = muteSfx;
        if (_music != null)
        {
            _music.mute = MuteMusic;
            // Dialog mode only lowers the music volume, from 0.6 to 0.25, and does not touch
            // effects.
            _music.volume = _lowpass ? LOWPASS_MUSIC_VOLUME : MUSIC_VOLUME;
        }
    }

    #endregion

    #region Clips

    /// <summary>
    /// Загружает звук из ресурсов (один раз на путь)
    /// </summary>
    public AudioClip GetClip(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        AudioClip clip;
        if (!_clips.TryGetValue(path, out clip))
        {
            clip = Resources.Load<AudioClip>(path);
            if (clip == null)
                Debug.LogWarningFormat("Sound '{0}' is not found", path);
            // A failed load stores null, so a missing path warns once and later calls return null
            // without another Resources lookup.
            _clips[path] = clip;
        }
        return clip;
    }

    #endregion

    #region Sfx

    public void PlaySfx(string path, bool restart = true)
    {
        PlaySfx(GetClip(path), restart);
    }

    /// <summary>
    /// Играет эффект. Если этот же эффект уже звучит: restart = true - начинает его заново, иначе не играет второй раз.
    /// </summary>
    public void PlaySfx(AudioClip clip, bool restart = true)
    {
        if (clip == null)
            return;

        // If the same clip is already playing, restart replays it on that same source, so one clip
        // never sounds twice at once; without restart the call does nothing.
        AudioSource source = FindSfxSource(clip);
        if (source != null)
        {
            if (!restart)
                return;
            source.Stop();
        }
        else
        {
            source = GetFreeSfxSource();
        }

        source.clip = clip;
        // Set here because ApplySettings may have run before this source joined the pool.
        source.mute = MuteSfx;
        source.Play();
    }

    private AudioSource FindSfxSource(AudioClip clip)
    {
        for (int i = 0; i < _sfxSources.Count; i++)
        {
            if (_sfxSources[i].clip == clip && _sfxSources[i].isPlaying)
                return _sfxSources[i];
        }
        return null;
    }

    private AudioSource GetFreeSfxSource()
    {
        for (int i = 0; i < _sfxSources.Count; i++)
        {
            if (!_sfxSources[i].isPlaying)
                return _sfxSources[i];
        }

        // Example: all eight sources are playing, so the first in the list is moved to the end,
        // stopped and reused; repeated overflows therefore cycle through the pool.
        if (_sfxSources.Count >= MAX_SFX_SOURCES)
        {
            // все заняты: заменяем самый старый
            AudioSource oldest = _sfxSources[0];
            _sfxSources.RemoveAt(0);
            _sfxSources.Add(oldest);
            oldest.Stop();
            return oldest;
        }

        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = false;
        _sfxSources.Add(source);
        return source;
    }

    #endregion

    #region Music

    /// <summary>
    /// Играет музыку по кругу; та же музыка не начинается заново
    /// </summary>
    public void PlayMusic(string path)
    {
        // A track with the same path that has stopped is started again; only one that is still
        // playing is left alone.
        if (_musicPath == path && _music.isPlaying)
            return;

        AudioClip clip = GetClip(path);
        _music.Stop();
        // The path is cleared before the new clip is checked, so a failed load leaves music
        // stopped and no path remembered.
        _musicPath = null;
        if (clip == null)
            return;

        _musicPath = path;
        _music.clip = clip;
        _music.loop = true;
        ApplySettings();
        _music.Play();
    }

    public void StopMusic()
    {
        _music.Stop();
        _musicPath = null;
    }

    #endregion

    #region Voice

    /// <summary>
    /// Голос (обучение, комикс) через delay секунд; предыдущий голос останавливается
    /// </summary>
    public void PlayVoice(AudioClip clip, float delay)
    {
        // Also cancels a pending delayed start, so only the clip from the latest call is heard.
        StopVoice();
        if (clip == null)
            return;

        _voice.clip = clip;
        _voice.mute = MuteSfx;
        if (delay <= 0f)
            _voice.Play();
        else
            _voiceCoroutine = StartCoroutine(PlayVoiceDelayed(delay));
    }

    private IEnumerator PlayVoiceDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The handle is cleared once the wait ends, so a later StopVoice does not try to stop a
        // finished coroutine.
        _voiceCoroutine = null;
        _voice.Play();
    }

    public void StopVoice()
    {
        if (_voiceCoroutine != null)
        {
            StopCoroutine(_voiceCoroutine);
            _voiceCoroutine = null;
        }
        _voice.Stop();
    }

    #endregion
}
