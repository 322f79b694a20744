/*
 * Plays sound effects and a music playlist through AudioSource components that are pooled on this
 * object, routing each to a mixer group whose volumes come from saved preferences. GetSource takes
 * a source from audioSourcePool and files SFX sources in playingSources or loopingSources.
 * PlayClipAndReturn hands each one back through ReturnSourceToPool once it has stopped. The
 * playlist runs as a coroutine on its own source, which StopPlayList fades out before a new
 * playlist starts or a stop callback runs. isBusyStoppingAudioSources keeps these stops in order,
 * and pausedStateList stops paused sources from being treated as finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class AudioManager : VELTEREL_WB_Singleton<AudioManager>, IInitCallBack
{
	/// <summary>
	/// The type picks the mixer group in ConnectSourceToGroup, and only SFX sources are added to
	/// the tracking lists.
	/// </summary>
	public enum SourceType
	{
		Music = 0,
		SFX
	}

    /// <summary>
    /// Number of sources LoadAudioSourcePool creates up front; zero or less leaves the pool empty,
    /// and GetSource then adds components on demand.
    /// </summary>
    public int InitialPoolSize;

	public AudioMixer masterMixer;
	public AudioMixerGroup musicGroup;
	public AudioMixerGroup soundEffectsGroup;

    /// <summary>
    /// Idle sources ready for reuse; GetSource moves a source out of here, and ReturnSourceToPool
    /// moves it back and out of the tracking lists.
    /// </summary>
    public List<AudioSource> audioSourcePool = new List<AudioSource>();
    public List<AudioSource> playingSources = new List<AudioSource>();
    public List<AudioSource> loopingSources = new List<AudioSource>();

    /// <summary>
    /// While a source is paused its isPlaying is false, so the wait loops check this set to avoid
    /// pooling it or skipping to the next playlist clip.
    /// </summary>
    private HashSet<AudioSource> pausedStateList = new HashSet<AudioSource>();

    private float fadeOutDuration = 0.25f;
    private float fadeInDuration = 1.0f;

    /// <summary>
    /// While set, a playlist coroutine waits before playing, and StopAllAudio or StopMusic run
    /// their callback at once without stopping anything.
    /// </summary>
    private bool isBusyStoppingAudioSources = false;
    private bool isPlayingMusic = false;
    private bool didTouchUI;

    private string audioPath = "Audio/";

    /// <summary>
    /// Clips by name as loaded from Resources under audioPath; a failed load is stored as null, so
    /// later calls with that name return null from the cache.
    /// </summary>
    private Dictionary<string, AudioClip> soundCache = new Dictionary<string, AudioClip>();

    private Coroutine playlistCoroutine = null;
    private AudioSource playListSource = null;
    private int playListRequests = 0;

    /// <summary>
    /// The pool is built first so sources exist before any play call, volumes are applied now and
    /// again on every scene load, and callBack runs before InitComplete.
    /// </summary>
    public void Init(System.Action callBack)
    {
        LoadAudioSourcePool();
        InitSoundVolumes();

        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        
        callBack();
        InitComplete();
    }
    private void SceneManager_sceneLoaded(Scene level, LoadSceneMode arg1)
    {
        InitSoundVolumes();
    }

    private void GameManager_resumeGame()
    {
        InitSoundVolumes();
    }

    private void GameManager_pauseGame()
    {
        masterMixer.SetFloat("sfxVol", -80f);
    }

    private void InitComplete()
    {
        UISplashScreen.UnRegisterSingleton(this.gameObject);
    }

    private void InitSoundVolumes()
    {
        // Missing prefs default to 0; a saved -12 is applied as -12, while a saved -40 is applied
        // as -80.
        float musicVol = PlayerPrefs.GetFloat("MusicVolume", 0f);
        float sfxVol = PlayerPrefs.GetFloat("SFXVolume", 0f);
        // A saved -40, the sliders' bottom, is silence (-80), as UISettings applies it.
        masterMixer.SetFloat("musicVol", musicVol == -40 ? -80 : musicVol);
        masterMixer.SetFloat("sfxVol", sfxVol == -40 ? -80 : sfxVol);

        int mutePref = PlayerPrefs.GetInt("MuteToggle", 0);
        // A MuteToggle of 1 sets masterVol to -80; any other value, including the default 0, sets
        // it to 0.
        masterMixer.SetFloat("masterVol", mutePref == 1? -80:0);
    }


	void Update ()
    {
	}
    /// <summary>
    /// Returns null for a null clip. With isFadeIn and volume 0.8 the source starts at 0 and tweens
    /// to 0.8 over fadeInDuration (1 s) using fadeType. PlayClipAndReturn starts it after delay and
    /// pools it once it stops, so the returned reference is only good until then.
    /// </summary>
    public AudioSource PlayAudioClip(AudioClip clip, float volume = 1, float pitch = 1, bool isLoop = false, bool isFadeIn = false, LeanTweenType fadeType = LeanTweenType.linear, float delay = 0)
    {
        AudioSource s = null;

        if (clip != null)
        {
            s = GetSource(SourceType.SFX, isLoop);
            s.loop = isLoop;
            s.clip = clip;
            s.pitch = pitch;

            if (!isFadeIn)
            {
                s.volume = volume;
            }
            else
            {
                s.volume = 0;
                LeanTween.value(gameObject, val =>
                {
                    s.volume = val;
                }, s.volume, volume, fadeInDuration).setEase(fadeType);
            }

            StartCoroutine(PlayClipAndReturn(s, delay));
        }

        return s;
    }

	/// <summary>
	/// The flag stays set until the old playlist has faded out, so the new playlist coroutine waits
	/// rather than playing over it. A second call during that fade replaces the first.
	/// </summary>
	public void PlayPlayList(List<AudioClip> clips, float volume = musicSourceVolume, bool isLoop = true, bool isRandom = false)
	{
		if (clips != null)
		{
			isBusyStoppingAudioSources = true;
			// The callback compares the number it captured here with the counter, so a callback
			// from an earlier call returns without clearing the flag or starting anything.
			int request = ++playListRequests;

			StopPlayList(() =>
			{
				if (request != playListRequests)
					return;
				isBusyStoppingAudioSources = false;
				// The playlist source is taken as Music, so it outputs to musicGroup and goes into
				// neither tracking list; playListSource is the only reference kept.
				playlistCoroutine = StartCoroutine (PlayListOfAudioClips(clips, playListSource = GetSource(SourceType.Music, false), volume, isLoop, isRandom));
			});
		}
	}

    public AudioSource PlayAudioClip(string clipName, float volume = 1, float pitch = 1, bool isLoop = false, bool isFadeIn = false, LeanTweenType fadeType = LeanTweenType.linear, float delay = 0)
    {
        AudioClip clip;

        if (!soundCache.ContainsKey(clipName))
        {
            clip = Resources.Load<AudioClip>(audioPath + clipName);
            soundCache.Add(clipName, clip);
        }
        else
{
            clip = soundCache[clipName];
        }

        if (clip != null)
        {
            return PlayAudioClip(clip, volume, pitch, isLoop, isFadeIn, fadeType, delay);
        }
        return null;
    }

    /// <summary>
    /// Routes the source to the SFX group, plays it and starts the coroutine that pools it when it
    /// stops, so a source that did not come from the pool also ends up in it.
    /// </summary>
    public void PlayAudioSource(AudioSource s)
    {
        if (s != null && s.clip != null)
        {
            ConnectSourceToGroup(s, SourceType.SFX);
            s.Play();
            StartCoroutine(PlayClipAndReturn(s));
        }
    }

    /// <summary>
    /// The source comes back tracked, with its clip set and volume 1, but not playing; it is pooled
    /// again only after it has been passed to PlayAudioSource and has stopped.
    /// </summary>
    public AudioSource GetNewAudioSourceWithClip(string clipName, bool isLoop = false)
    {
        AudioClip clip;

        if (!soundCache.ContainsKey(clipName))
        {
            clip = Resources.Load<AudioClip>(audioPath + clipName);
            soundCache.Add(clipName, clip);
        }
        else
{
            clip = soundCache[clipName];
        }

        if (clip == null)
        {
            return null;
        }
        
        AudioSource s = GetSource(SourceType.SFX, isLoop);
        s.loop = isLoop;
        s.clip = clip;
        s.volume = 1;
        return s;
    }

    public void SetMusicVolume(float percent)
    {
        // A share of the music source's full volume, so two calls with 0.5 leave it at 0.375.
        if (playListSource != null)
            playListSource.volume = percent * musicSourceVolume;
    }

    /// <summary>
    /// Only tracked SFX sources are faded; the source is stopped but not pooled here, and the
    /// PlayClipAndReturn coroutine watching it pools it once it sees it stopped.
    /// </summary>
    public void StopAudioSource(AudioSource s, float fadeDuration = 0.5f)
    {
        if (s != null && playingSources.Contains(s))
        {
            FadeOutSourceAndStop(s, fadeDuration);
        }
        else if (s != null && loopingSources.Contains(s))
        {
            FadeOutSourceAndStop(s, fadeDuration);
        }
    }

    /// <summary>
    /// The playlist fades first, then every tracked source fades over fadeOutDuration, and the
    /// callback runs after a further fadeOutDuration + 1 s (1.25 s), which is also when the flag is
    /// cleared.
    /// </summary>
    public void StopAllAudio(System.Action callback)
    {
        if (!isBusyStoppingAudioSources)
        {
            isBusyStoppingAudioSources = true;

            StopPlayList(() =>
            {
                for (int i = 0; i < playingSources.Count; i++)
                {
                    FadeOutSourceAndStop(playingSources[i], fadeOutDuration);
                }

                for (int i = 0; i < loopingSources.Count; i++)
                {
                    FadeOutSourceAndStop(loopingSources[i], fadeOutDuration);
                }

                StartCoroutine(WaitForAllAudioToBeStopped(callback));
            });
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// The flag is cleared as soon as the playlist source has faded and been pooled, just before
    /// the callback.
    /// </summary>
    public void StopMusic(System.Action callback)
    {
        if (!isBusyStoppingAudioSources)
        {
            isBusyStoppingAudioSources = true;

            StopPlayList(() =>
            {
                isBusyStoppingAudioSources = false;
                callback();

            });
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// Tracked sources are paused whether or not they are playing, so a finished source that is
    /// waiting for its next poll is also held until resume; the playlist source is paused only if
    /// it is playing.
    /// </summary>
    public void PauseAllAudio()
    {
        for (int i = 0; i < playingSources.Count; i++)
        {
            playingSources[i].Pause();
            pausedStateList.Add(playingSources[i]);
        }

        for (int i = 0; i < loopingSources.Count; i++)
        {
            loopingSources[i].Pause();
            pausedStateList.Add(loopingSources[i]);
        }

        if (playListSource != null && playListSource.isPlaying)
        {
            playListSource.Pause();
            pausedStateList.Add(playListSource);
        }
    }

    /// <summary>
    /// Removing each source from the paused set lets the wait loops treat it as finished once it
    /// stops.
    /// </summary>
    public void ResumeAllAudio()
    {
        for (int i = 0; i < playingSources.Count; i++)
        {
            playingSources[i].UnPause();
            if(pausedStateList.Contains(playingSources[i]))
            {
                pausedStateList.Remove(playingSources[i]);
            }
        }

        for (int i = 0; i < loopingSources.Count; i++)
        {
            loopingSources[i].UnPause();

            if (pausedStateList.Contains(loopingSources[i]))
            {
                pausedStateList.Remove(loopingSources[i]);
            }
        }

        if (playListSource != null)
        {
            playListSource.UnPause();
            if(pausedStateList.Contains(playListSource))
            {
                pausedStateList.Remove(playListSource);
            }
        }
    }

    public bool IsMusicPlaying()
    {
        if (playListSource != null && playListSource.isPlaying)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The coroutine is stopped first so it cannot start the next clip during the fade. The source
    /// then fades to 0 over fadeOutDuration, is stopped and pooled, the field is cleared, and the
    /// callback runs; with no playlist source the callback runs at once.
    /// </summary>
    private void StopPlayList(System.Action callback)
    {
		try 
		{
			if(playlistCoroutine != null) 
				StopCoroutine (playlistCoroutine);
		} 
		catch{}
		playlistCoroutine = null;

		if (playListSource != null) 
		{
            // The fading source is held here, since a second stop started during this fade clears
            // the field first.
            AudioSource s = playListSource;
            LeanTween.value(gameObject, val =>
            {
                s.volume = val;
            }, s.volume, 0f, fadeOutDuration).setOnComplete(() =>
            {
                s.Stop();
                ReturnSourceToPool(s);
                playListSource = null;
                callback();
            });
		}
		else 
		{
			callback ();
		}
    }

    private bool GetPauseStateOf(AudioSource s)
    {
        if(pausedStateList.Contains(s))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An empty list ends at once. The wait on the flag keeps the new playlist silent until a stop
    /// in progress has finished. s.loop is false so each clip ends and the loop moves on.
    /// </summary>
    IEnumerator PlayListOfAudioClips(List<AudioClip> clips, AudioSource s, float volume, bool loop, bool isRandom)
    {
		if (clips.Count > 0) 
		{
			while (isBusyStoppingAudioSources)
			{
				yield return null;
			}

			s.loop = false;
			s.volume = volume;

			if (isRandom)
			{
				RandomizePlaylist(clips);
			}

			// Plays the list once; when loop is true it cycles through the list until the coroutine
			// is stopped.
			do 
			{
				for (int i = 0; i < clips.Count; i++) 
				{
					s.clip = clips [i];
					s.Play ();

                    // Polled once a second, so the next clip can start up to a second after the
                    // previous one ends; a paused source counts as still playing.
                    while (s.isPlaying || GetPauseStateOf(s))
                    {
                        yield return new WaitForSeconds(1f);
                    }
				}
			} while (loop);
		}
		yield return null;
    }

    IEnumerator WaitForAllAudioToBeStopped(System.Action callback)
    {
        yield return new WaitForSeconds(fadeOutDuration + 1f);
        isBusyStoppingAudioSources = false;
        callback();
    }

    /// <summary>
    /// Stops the source without pooling it or restoring its volume; PlayClipAndReturn pools it, and
    /// the next user of the source sets the volume.
    /// </summary>
    void FadeOutSourceAndStop(AudioSource s, float fadeDuration)
    {
        LeanTween.value(gameObject, val =>
        {
            s.volume = val;
        }, s.volume, 0, fadeDuration).setOnComplete(() =>
        {
            s.Stop();
        });
    }

    void RandomizePlaylist(List<AudioClip> clips)
    {
		clips = VELTEREL_Utilities.ShuffleList<AudioClip>(clips);
    }

    /// <summary>
    /// Reuses the last pooled source, or adds a new component when the pool is empty. SFX sources
    /// are put in the tracking lists either way.
    /// </summary>
    AudioSource GetSource(SourceType type, bool isLoop)
    {
        AudioSource s = null;

        if (audioSourcePool.Count > 0)
        {
            // Taking from the end makes the pool last in, first out: the most recently returned
            // source is reused first.
            s = audioSourcePool[audioSourcePool.Count - 1];
            audioSourcePool.RemoveAt(audioSourcePool.Count - 1);
        }
        else
        {
            s = gameObject.AddComponent<AudioSource>();
        }

        if (type == SourceType.SFX)
        {
            if (isLoop)
            {
                loopingSources.Add(s);
            }
            else
            {
                playingSources.Add(s);
            }
        }

        // Every fetched source is routed again, because a pooled source may last have been used
        // for the other type.
        ConnectSourceToGroup(s, type);

        return s;
    }

    void ConnectSourceToGroup(AudioSource source, SourceType type)
    {
        switch(type)
        {
            case SourceType.Music:
                source.outputAudioMixerGroup = musicGroup;
                break;
            case SourceType.SFX:
                source.outputAudioMixerGroup = soundEffectsGroup;
                break;
        }
    }

	private const float musicSourceVolume = 0.75f;

    /// <summary>
    /// Every pooled source is a component on this manager's game object.
    /// </summary>
    void LoadAudioSourcePool ()
    {
        for (int i = 0; i < InitialPoolSize; i++)
        {
            audioSourcePool.Add(gameObject.AddComponent<AudioSource>());
        }
    } 

    void ReturnSourceToPool(AudioSource s)
    {
        // The Contains check keeps a source from being pooled twice when more than one path
        // returns it. Volume is not reset here.
        if (s != null && !audioSourcePool.Contains(s))
        {
            s.clip = null;
            s.pitch = 1.0f;
            s.loop = false;
            s.Stop();

            audioSourcePool.Add(s);

            // GetSource adds a source to only one tracking list, so checking the second list only
            // when the first misses is enough.
            if (playingSources.Contains(s))
            {
                playingSources.Remove(s);
            }
            else if (loopingSources.Contains(s))
            {
                loopingSources.Remove(s);
            }
        }
    }

    /// <summary>
    /// Polls every 0.5 s after the optional delay; a source held in the paused set is not pooled
    /// until it is resumed and has stopped.
    /// </summary>
    IEnumerator PlayClipAndReturn(AudioSource s, float delay = 0)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        s.Play();

        while (s.isPlaying || GetPauseStateOf(s))
        {
            yield return new WaitForSeconds(0.5f);
        }

        ReturnSourceToPool(s);
    }
}
