/*
 * Plays background music from child AudioSources cached by name, as a single instance that
 * survives scene loads. FadeIn, FadeOut and CrossFade, called directly or from level and revive
 * events, pick the channels and the duration and then switch state. Update then advances a timer,
 * turns it into fade factors for the current and previous channel, and multiplies those by the
 * music and pause rules to set the real volumes. Nothing plays until ReadFromProfile has loaded
 * the settings, after which the default track fades in.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {
	public enum State {
		INIT,
		IDLE,
		FADE_IN,
		CROSSFADE,
		FADE_OUT
	}

	private const float DEFAULT_CROSSFADE_DURATION	= 2.0f;
    private const float OUTRO_CROSSFADE_DURATION    = 0.1f;
    private const float CRASH_FADEOUT_DURATION      = 2.0f;

	private bool m_soundEnabled = true;
	private bool m_musicEnabled = true;
	/// <summary>
	/// Serves as the NGUI sound volume when sound is on and as the ceiling for music volume, since
	/// every fade factor is multiplied by it.
	/// </summary>
	public const float ENABLED_SOUND_VOLUME = 0.6f;

	public static AudioManager Instance;
	public string m_defaultTrack;
	private AudioSource m_channel1;
	private AudioSource m_channel2;
	/// <summary>
	/// Fade factors in [0, 1] for the current and previous channel; they become volumes only when
	/// Update scales them by the target volume.
	/// </summary>
	private float m_volume1;
	private float m_volume2;
	/// <summary>
	/// The factor the fading channel had when its fade began, so a fade-out starts from there
	/// instead of jumping to full.
	/// </summary>
	private float m_fadeOutStart;
	private float m_crossfadeLength;
	private State m_state;
	private float m_timer;
    private bool m_settingsLoaded;
	private Dictionary<string, AudioSource> m_musicTracks;

    public static bool SoundEnabled {
        get { return Instance ? Instance.m_soundEnabled : false; }
        set {
            if (Instance) {
                Instance.m_soundEnabled = value;
                NGUITools.soundVolume = value ? ENABLED_SOUND_VOLUME : 0.0f;
            }
        }
    }
    public static bool MusicEnabled {
        get { return Instance ? Instance.m_musicEnabled : false; }
        set {
            if (Instance) {
                Instance.m_musicEnabled = value;
            }
        }
    }
    #region MonoBehaviour lifecycle
    private void Awake() {
        m_musicTracks = new Dictionary<string, AudioSource>();
		if (Instance != null) {
			// Any later manager is destroyed at once, so only the first one keeps playing across
			// scene loads.
			GameObject.DestroyImmediate(gameObject);
			return;
		}
		GameObject.DontDestroyOnLoad(gameObject);
		Instance = this;
		CacheMusicTracks();
		SetState(State.INIT);
	}
    private void OnEnable() {
        EventManager.OnLevelInitialized += HandleLevelInitialized;
        EventManager.OnLevelOutroStarted += HandleLevelOutroStarted;
        EventManager.OnLevelEnded += HandleLevelEnded;
        EventManager.OnReviveSequenceStarted += HandleReviveSequenceStarted;
        EventManager.OnReviveConsumed += HandleReviveConsumed;
    }
    private void OnDisable() {
        EventManager.OnLevelInitialized -= HandleLevelInitialized;
        EventManager.OnLevelOutroStarted -= HandleLevelOutroStarted;
        EventManager.OnLevelEnded -= HandleLevelEnded;
        EventManager.OnReviveSequenceStarted -= HandleReviveSequenceStarted;
        EventManager.OnReviveConsumed -= HandleReviveConsumed;
    }
    private void Update() {
		// Update timer
		m_timer += Time.deltaTime;

		// State-specific logic
		switch (m_state) {
			case State.INIT: {
                if (m_settingsLoaded) {
				    FadeIn(m_defaultTrack);
                }
				break;
			}
			case State.FADE_IN: {
				float progress = m_timer / m_crossfadeLength;
				progress = Mathf.Clamp01(progress);

				// Update volume only
				m_volume1 = progress;

				// Exact comparison works because Clamp01 returns exactly 1 once the timer reaches
				// the duration.
				if (progress == 1.0f) {
					SetState(State.IDLE);
				}
				break;
			}
			case State.FADE_OUT: {
				// Update volume only
                float ease = (ENABLED_SOUND_VOLUME - m_fadeOutStart);
				float progress = m_timer / m_crossfadeLength;
				progress = Mathf.Clamp01(progress);
                // Simplifies to start × (1 − progress): with a start of 1 and progress 0.5, 0.6 −
                // (−0.4) − 0.5 gives 0.5, falling linearly to 0.
                m_volume1 = ENABLED_SOUND_VOLUME - ease - (progress * m_fadeOutStart);

				// Check for progress
				if (progress == 1.0f) {
					m_channel1.Stop();	
					SetState(State.IDLE);
				}
				break;
			}
			case State.CROSSFADE: {
				float progress = m_timer / m_crossfadeLength;
				progress = Mathf.Clamp01(progress);

                // Update volume on both channels
                float ease = (ENABLED_SOUND_VOLUME - m_fadeOutStart);
				// The new channel rises from 0 to 1 while the old one falls from its starting
				// factor to 0, using the same formula as the fade-out.
				m_volume1 = progress;
                m_volume2 = ENABLED_SOUND_VOLUME - ease - (progress * m_fadeOutStart);

				// Check for progress
				if (progress == 1.0f) {
					m_channel2.Stop();
					SetState(State.IDLE);
				}
				break;
			}
		}

        // Music volume is defaulted to off if player wants silence
		float targetVolume = m_musicEnabled ? ENABLED_SOUND_VOLUME : 0.0f;
        // Music volume is also defaulted to off during a game pause if not tutoring
        targetVolume = Game.paused && !Game.tutorial ? 0.0f : targetVolume;
		// Ensure channels are still valid
		if (m_channel1) {
			// For example, a factor of 0.5 with music on and no pause gives 0.5 × 0.6 = 0.3; music
			// off or a non-tutorial pause gives 0 but leaves the track playing.
			m_channel1.volume = m_volume1 * targetVolume;
		}
		if (m_channel2) {
			m_channel2.volume = m_volume2 * targetVolume;
		}
    }
    #endregion
    // Serialization
    #region Settings
    public void SaveToProfile(BinaryWriter writer) {
        // Writes sound and then music; ReadFromProfile must read them in this same order.
        writer.Write(SoundEnabled);
        writer.Write(MusicEnabled);
    }
    public void ReadFromProfile(BinaryReader reader) {
        SoundEnabled = reader.ReadBoolean();
        MusicEnabled = reader.ReadBoolean();
        m_settingsLoaded = true;
    }
    #endregion
    #region Public API
    public void FadeIn(string track) {
        FadeIn(track, DEFAULT_CROSSFADE_DURATION);
    }
    public void FadeIn(string track, float duration) {
        // The dictionary indexer throws if no child AudioSource has this name.
        m_channel1 = m_musicTracks[track];
        m_crossfadeLength = duration;
        m_channel1.Play();
        SetState(State.FADE_IN);
    }
    public void FadeOut() {
        FadeOut(DEFAULT_CROSSFADE_DURATION);
    }
    public void FadeOut(float duration) {
        m_crossfadeLength = duration;
        // Starts the fade from the channel's own factor; mute and pause stay applied through the
        // target volume.
        m_fadeOutStart = m_volume1;
        SetState(State.FADE_OUT);
    }
    public void CrossFade(string track) {
        CrossFade(track, DEFAULT_CROSSFADE_DURATION);
    }
    public void CrossFade(string track, float duration) {
        if (m_channel1 == null) {
            FadeIn(track, duration);
            return;
        }
        m_channel2 = m_channel1; // <--- Fade out previous track
        m_channel1 = m_musicTracks[track]; // <--- New track
        m_crossfadeLength = duration;
        // Silences the new track before it starts; Update then sets its volume from the factor,
        // which starts near 0 because SetState resets the timer.
        m_channel1.volume = 0.0f;
        m_channel1.Play();
        m_fadeOutStart = m_volume1;
        SetState(State.CROSSFADE);
    }
    #endregion
    #region Private API
    private void CacheMusicTracks() {
        AudioSource[] childSources = GetComponentsInChildren<AudioSource>();
        foreach (AudioSource track in childSources) {
            track.Stop();
            // Add throws if two child AudioSources share a name, so track names must be unique.
            m_musicTracks.Add(track.name, track);
        }
    }
	private void SetState(State state) {
		m_state = state;
		m_timer = 0.0f;
	}
    #endregion
    #region EventManager callbacks
    private void HandleReviveSequenceStarted(Level level) {
        FadeOut(OUTRO_CROSSFADE_DURATION);
    }
    private void HandleReviveConsumed() {
        // Brings the game music back over a quarter of the default duration, 0.5 seconds.
        FadeIn("BGM_Game", DEFAULT_CROSSFADE_DURATION / 4.0f);
    }
    private void HandleLevelInitialized(Level level) {
		CrossFade("BGM_Game");
    }
    private void HandleLevelOutroStarted(Level level) {
        // A crash fades out over 2 seconds; any other conclusion fades out over 0.1 seconds.
        switch (level.Conclusion) {
            case LevelConclusion.CRASH: {
                // Fade out in longer if the level crashed (BGM only; game continues playing in return)
                FadeOut(CRASH_FADEOUT_DURATION);
                break;
            }
            default: {
                FadeOut(OUTRO_CROSSFADE_DURATION);
                break;
            }
        }
    }
    private void HandleLevelEnded(Level level) {
		CrossFade("BGM_Menus");
    }
    #endregion
}
