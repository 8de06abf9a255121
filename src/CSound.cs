/*
 * Plays sound effects and background music through a pool of AudioSource components on one
 * persistent object. Clips are looked up by string key from the inspector map, which Awake copies
 * into a dictionary before anything can play. A pool source counts as busy while enabled and free
 * while disabled. One-shot sounds schedule a coroutine that disables their source after the clip
 * length plus delay. Fades and lookups address sources by their index in the pool list, and SFX
 * and BGM volumes persist through PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One inspector entry binding a lookup key to a clip; clipType 1 marks the clips that PauseAllBgm
/// and setVolumeBgm treat as background music.
/// </summary>
[Serializable]
public class AudioClipMap
{
    public string key;
    public int clipType;
    public AudioClip audioClip;
}

public class CSound : MonoBehaviour
{
    public static CSound instance = null;    
    private delegate void AudioCallback(int sourceIndex);

    /// <summary>
    /// Each source's position in this list is the sourceIndex that callbacks and fades use. Nothing
    /// here removes sources, so indices stay stable.
    /// </summary>
    public List<AudioSource> audioSource = new List<AudioSource>();
    private Dictionary<string, AudioClip> audioClipDict = new Dictionary<string, AudioClip>();
    public AudioClipMap[] map;
    public float sfxVolume;
    public float bgmVolume;
    /// <summary>
    /// Length in seconds of every fade run by CrossFadeAudioSource.
    /// </summary>
    private float crossFadeDuration = 2f;

    /// <summary>
    /// Only the latest fade-out is kept, so a new FadeOutSoundByClip call can stop it.
    /// </summary>
    private Coroutine fadeOutCoroutine;
    /// <summary>
    /// The pending end-of-clip callback for each pool index, kept so GetAudioSource can cancel it
    /// when it reuses that source.
    /// </summary>
    private Dictionary<int, Coroutine> callbackCoroutines = new Dictionary<int, Coroutine>();

    /// <summary>
    /// Reused by every fade step instead of creating a new one each frame.
    /// </summary>
    private WaitForEndOfFrame waitEndFrame = new WaitForEndOfFrame();

    /// <summary>
    /// Keeps the first instance as a scene-surviving singleton and destroys later copies. The
    /// volumes fall back to 0.5, and that default is saved right away.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(gameObject);

            // The clip dictionary must be filled before any Play call; a duplicate key in map
            // makes Add throw.
            MapToDict();

            if (PlayerPrefs.HasKey("SFXVolume"))
            {
                sfxVolume = PlayerPrefs.GetFloat("SFXVolume");
            }
            else
            {
                PlayerPrefs.SetFloat("SFXVolume", 0.5f);
                PlayerPrefs.Save();

                sfxVolume = 0.5f;
            }

            if (PlayerPrefs.HasKey("BGMVolume"))
            {

                bgmVolume = PlayerPrefs.GetFloat("BGMVolume");
            }
            else
            {
                PlayerPrefs.SetFloat("BGMVolume", 0.5f);
                PlayerPrefs.Save();

                bgmVolume = 0.5f;
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Setting bgmVolume or sfxVolume does not persist it; callers need these Save methods for
    /// that.
    /// </summary>
    public void SaveBGMVolume()
    {
        PlayerPrefs.SetFloat("BGMVolume", bgmVolume);
        PlayerPrefs.Save();
    }

    public void SaveSFXVolume()
    {
        PlayerPrefs.SetFloat("SFXVolume", sfxVolume);
        PlayerPrefs.Save();
    }

    private void MapToDict()
    {
        for (int i = 0; i < map.Length; i++)
        {
            audioClipDict.Add(map[i].key, map[i].audioClip);
        }
    }

    /// <summary>
    /// Takes a free pool source and plays the clip once at sfxVolume. It then schedules callback to
    /// run when the clip should be finished.
    /// </summary>
    private void PlaySoundWithCallback(string clipName, float delay, AudioCallback callback)
    {
        int sourceIndex;
        AudioSource source = GetAudioSource(out sourceIndex);

        source.clip = audioClipDict[clipName];
        source.loop = false;
        source.volume = sfxVolume;
        if (delay == 0)
        {
            source.Play();
        }
        else
        {
            // The delay is converted to samples at the clip's own rate, e.g. 0.5 s at 44100 Hz
            // gives 22050.
            ulong delaySample = (ulong)(source.clip.frequency * delay);
            source.Play(delaySample);
        }

        // Waits for the clip length plus the delay, so a 2 s clip with a 0.5 s delay fires its
        // callback after 2.5 s.
        callbackCoroutines[sourceIndex] = StartCoroutine(DelayedCallback(source.clip.length + delay, sourceIndex, callback));
    }

    /// <summary>
    /// Same as PlaySoundWithCallback, but uses the caller's volume instead of sfxVolume.
    /// </summary>
    private void PlaySoundWithCustomVolumeCallback(string clipName, float delay, float volume, AudioCallback callback)
    {
        int sourceIndex;
        AudioSource source = GetAudioSource(out sourceIndex);

        source.clip = audioClipDict[clipName];
        source.loop = false;
        source.volume = volume;
        if (delay == 0)
        {
            source.Play();
        }
        else
        {
            ulong delaySample = (ulong)(source.clip.frequency * delay);
            source.Play(delaySample);
        }

        callbackCoroutines[sourceIndex] = StartCoroutine(DelayedCallback(source.clip.length + delay, sourceIndex, callback));
    }

    IEnumerator DelayedCallback(float time, int sourceIndex, AudioCallback callback)
    {
        yield return new WaitForSeconds(time);
        callback(sourceIndex);
    }

    /// <summary>
    /// The usual end-of-clip callback: it stops the source and disables it, which returns it to the
    /// free pool.
    /// </summary>
    private void DisableAudioSouce(int sourceIndex)
    {
        audioSource[sourceIndex].Stop();
        audioSource[sourceIndex].enabled = false;
    }

    private void DisableAudioSource(AudioSource source)
    {
        source.Stop();
        source.enabled = false;
    }

    /// <summary>
    /// Unless ignorePlayingClip is set, it skips the call when an enabled source already holds this
    /// clip, paused ones included.
    /// </summary>
    public void PlaySfx(string clipName, float delay = 0, bool ignorePlayingClip = false)
    {
        if (!ignorePlayingClip && ClipIsPlaying(clipName))
            return;

        PlaySoundWithCallback(clipName, delay, DisableAudioSouce);
    }

    public void PlaySfxWithCustomVolume(string clipName, float volume, bool ignorePlayingClip = false)
    {
        if (!ignorePlayingClip && ClipIsPlaying(clipName))
            return;

        PlaySoundWithCustomVolumeCallback(clipName, 0f, volume, DisableAudioSouce);
    }

    /// <summary>
    /// A looping source gets no callback, so it stays enabled until StopSound disables it.
    /// </summary>
    public void PlaySfxLoop(string clipName, float delay = 0)
    {
        int sourceIndex;
        AudioSource source = GetAudioSource(out sourceIndex);

        source.clip = audioClipDict[clipName];
        source.volume = sfxVolume;
        source.loop = true;
        if (delay == 0)
        {
            source.Play();
        }
        else
        {
            ulong delaySample = (ulong)(source.clip.frequency * delay);
            source.Play(delaySample);
        }
    }

    /// <summary>
    /// Moves the volume linearly over crossFadeDuration, once per frame. For example, going from 0
    /// to 0.5 gives 0.25 at 1 s. The last line sets the exact target, since the loop stops before
    /// reaching it.
    /// </summary>
    private IEnumerator CrossFadeAudioSource(int sourceIndex, float startVolume, float targetVolume)
    {
        float currentTick = 0;
        float diff = targetVolume - startVolume;

        while (currentTick < crossFadeDuration)
        {
            audioSource[sourceIndex].volume = (startVolume + diff * currentTick / crossFadeDuration);
            currentTick += Time.deltaTime;

            yield return waitEndFrame;
        }

        audioSource[sourceIndex].volume = targetVolume;
    }

    /// <summary>
    /// Fades the first enabled source holding the clip from bgmVolume down to 0. The source stays
    /// enabled at volume 0.
    /// </summary>
    public void FadeOutSoundByClip(string clipName)
    {
        int sourceIndex = GetAudioSourceIndexByClip(clipName);
        if (sourceIndex >= 0)
        {
            if (fadeOutCoroutine != null)
            {
                StopCoroutine(fadeOutCoroutine);
            }

            fadeOutCoroutine = StartCoroutine(CrossFadeAudioSource(sourceIndex, bgmVolume, 0f));
        }
    }

    /// <summary>
    /// Looping music plays on a fresh source and may fade in from 0. The isCrossFade=false branch
    /// sets the volume that was already set.
    /// </summary>
    public void PlayBgm(string clipName, bool isCrossFade = true, bool loop = true)
    {
        int sourceIndex;
        AudioSource source = GetAudioSource(out sourceIndex);

        if (loop)
        {
            source.clip = audioClipDict[clipName];
            source.volume = bgmVolume;
            source.loop = true;
            source.Play();

            if (isCrossFade)
            {
                StartCoroutine(CrossFadeAudioSource(sourceIndex, 0, bgmVolume));
            }
            else
            {
                source.volume = bgmVolume;
            }
        }
        else
        {
            // Freeing the just-taken source makes it the lowest disabled index again.
            // PlaySoundWithCallback therefore reuses it, and the fade below targets the same
            // sourceIndex.
            source.enabled = false;
            PlaySoundWithCallback(clipName, 0, DisableAudioSouce);
            if (isCrossFade)
            {
                StartCoroutine(CrossFadeAudioSource(sourceIndex, 0, bgmVolume));
            }
        }
    }

    /// <summary>
    /// Pauses the first enabled source found for each clip whose map entry has clipType 1.
    /// </summary>
    public void PauseAllBgm()
    {
        for (int i = 0; i < map.Length; i++)
        {
            if (map[i].clipType == 1)
            {
                AudioSource source = GetAudioSourceByClip(map[i].key);
                if (source != null)
                {
                    source.Pause();
                }
            }
        }
    }

    public void PauseSound(string clipName)
    {
        AudioSource source = GetAudioSourceByClip(clipName);
        if (source != null)
        {
            source.Pause();
        }
    }

    /// <summary>
    /// If no enabled source holds the clip, it starts the clip again as looping BGM. Otherwise it
    /// unpauses it, optionally fading up from 0 to bgmVolume.
    /// </summary>
    public void ResumeSound(string clipName, bool isCrossFade = true)
    {
        AudioSource source = GetAudioSourceByClip(clipName);
        if (source == null)
        {
            PlayBgm(clipName, isCrossFade);
        }
        else
        {
            if (isCrossFade)
            {
                int sourceIndex = GetAudioSourceIndexByClip(clipName);
                if (sourceIndex > -1)
                {
                    StartCoroutine(CrossFadeAudioSource(sourceIndex, 0, bgmVolume));
                }
            }

            source.UnPause();
        }
    }

    public void StopSound(string clipName)
    {
        AudioSource source = GetAudioSourceByClip(clipName);
        if(source != null)
        {
            DisableAudioSource(source);
        }
    }

    /// <summary>
    /// Applies the current bgmVolume to the playing sources of every clipType 1 clip.
    /// </summary>
    public void setVolumeBgm()
    {
        for (int i = 0; i < map.Length; i++)
        {
            if (map[i].clipType == 1)
            {
                AudioSource source = GetAudioSourceByClip(map[i].key);
                if (source != null)
                {
                    source.volume = bgmVolume;
                }
            }
        }
    }

    /// <summary>
    /// Treats "playing" as "held by an enabled source", so paused and faded-out sources also count.
    /// An unknown clipName throws KeyNotFoundException.
    /// </summary>
    private bool ClipIsPlaying(string clipName)
    {
        AudioClip clip = audioClipDict[clipName];
        for (int i = 0; i < audioSource.Count; i++)
        {
            if (audioSource[i].enabled && audioSource[i].clip == clip)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first disabled source, or adds a new component when all are busy.
    /// </summary>
    private AudioSource GetAudioSource(out int sourceIndex)
    {
        for (int i = 0; i < audioSource.Count; i++)
        {
            if (!audioSource[i].enabled)
            {
                // Cancels the reused source's old callback so it cannot stop the sound about to
                // start there.
                if (callbackCoroutines.ContainsKey(i))
                {
                    StopCoroutine(callbackCoroutines[i]);
                }
                audioSource[i].enabled = true;
                sourceIndex = i;

                return audioSource[i];
            }
        }

        AudioSource source = gameObject.AddComponent<AudioSource>();
        audioSource.Add(source);
        sourceIndex = audioSource.Count - 1;

        return source;
    }

    /// <summary>
    /// Only the first match is returned when several enabled sources share a clip.
    /// </summary>
    private AudioSource GetAudioSourceByClip(string clipName)
    {
        AudioClip clip = audioClipDict[clipName];
        for (int i = 0; i < audioSource.Count; i++)
        {
            if (audioSource[i].enabled && audioSource[i].clip == clip)
            {
                return audioSource[i];
            }
        }

        return null;
    }

    private int GetAudioSourceIndexByClip(string clipName)
    {
        AudioClip clip = audioClipDict[clipName];
        for (int i = 0; i < audioSource.Count; i++)
        {
            if (audioSource[i].enabled && audioSource[i].clip == clip)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Unlike the other lookups, an unknown key gives null instead of an exception.
    /// </summary>
    public AudioClip GetAudioClipByKey(string key)
    {
        if (audioClipDict.ContainsKey(key))
        {
            return audioClipDict[key];
        }

        return null;
    }
}
