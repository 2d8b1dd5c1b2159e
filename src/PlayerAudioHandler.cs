/*
 * Plays player sounds through two AudioSources: a looping one for the ground-dependent run sound
 * and a one-shot one for clip, pickup, revive and outro sounds. One-shot clip sounds are found by
 * matching the clip names that PlayerAnimationController announces against the inspector table
 * m_animationSounds. A small state machine starts the run loop on landing or ground change and
 * stops it when sliding, leaving the ground or starting an outro. Update sets both sources' volume
 * every frame, so muting and pausing take effect at once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PlayerAudioHandler : MonoBehaviour
{
    /// <summary>
    /// Inspector table of clip names and candidate sounds. Names must be unique because Awake adds
    /// them to a dictionary.
    /// </summary>
    public AudioAnimationEvent[] m_animationSounds;

    public AudioClip m_soundWin;
    public AudioClip m_soundLose;
    public AudioClip m_soundRevive;

    /// <summary>
    /// The looping source carries only the run sound, and Awake forces looping on.
    /// </summary>
    public AudioSource m_loopingAudio;
    public AudioSource m_singleAudio;

    private Dictionary<string, AudioAnimationEvent> m_animationEventSounds;

    private Player m_player;
    private PlayerJumpHandler m_playerJumpHandler;
    private State m_state;

    [Serializable]
    public class AudioAnimationEvent
    {
        public string animationName;
        public AudioClip[] animationSounds;
    }

    private enum State
    {
        IDLE,
        RUNNING,
        ROLLING
    }

    void Awake()
    {
        m_loopingAudio.loop = true;

        m_player = GetComponent<Player>();
        m_playerJumpHandler = GetComponent<PlayerJumpHandler>();

        m_animationEventSounds = new Dictionary<string, AudioAnimationEvent>();

        foreach (var animationEvent in m_animationSounds)
        {
            // Dictionary.Add throws on a repeated animationName, so a duplicate entry stops Awake.
            m_animationEventSounds.Add(animationEvent.animationName, animationEvent);
        }

        // Starts silent; the run loop waits for a landing or ground-change event.
        SetState(State.IDLE);
    }

    void OnEnable()
    {
        EventManager.OnPlayerAnimationStarted += HandlePlayerAnimationStarted;

        EventManager.OnReviveConsumed += HandleReviveConsumed;
        EventManager.OnPickupCollected += HandlePickupCollected;

        EventManager.OnPlayerPerformedAction += HandlePlayerPerformedAction;

        EventManager.OnPlayerLanded += HandlePlayerLanded;
        EventManager.OnPlayerGroundChanged += HandlePlayerGroundChanged;

        EventManager.OnLevelOutroStarted += HandleLevelOutroStarted;
        EventManager.OnLevelOutroEnded += HandleLevelOutroEnded;
    }

    void OnDisable()
    {
        EventManager.OnPlayerAnimationStarted -= HandlePlayerAnimationStarted;

        EventManager.OnReviveConsumed -= HandleReviveConsumed;
        EventManager.OnPickupCollected -= HandlePickupCollected;

        EventManager.OnPlayerPerformedAction -= HandlePlayerPerformedAction;

        EventManager.OnPlayerLanded -= HandlePlayerLanded;
        EventManager.OnPlayerGroundChanged -= HandlePlayerGroundChanged;

        EventManager.OnLevelOutroStarted -= HandleLevelOutroStarted;
        EventManager.OnLevelOutroEnded -= HandleLevelOutroEnded;
    }

    void Update()
    {
        // Volume is zero when sound is disabled or the game is paused, and ENABLED_SOUND_VOLUME
        // otherwise.
        var volume = AudioManager.SoundEnabled ? AudioManager.ENABLED_SOUND_VOLUME : 0.0f;
        volume = Game.paused ? 0.0f : volume;

        m_loopingAudio.volume = volume;
        m_singleAudio.volume = volume;

        switch (m_state)
        {
            case State.RUNNING:
                // Leaving the ground stops the run loop, and HandlePlayerLanded restarts it.
                if ((m_playerJumpHandler.Airborne == true) || (m_playerJumpHandler.Jumping == true))
                {
                    SetState(State.IDLE);
                }
                break;
        }
    }

    private void SetState(State state)
    {
        m_state = state;

        switch (m_state)
        {
            case State.IDLE:
                m_loopingAudio.Stop();
                break;

            case State.RUNNING:
                // The clip comes from the current ground object, so surfaces can sound different.
                // A ground with no run sound silences the loop, and a null ground object leaves
                // the source as it was.
                var groundObject = m_player.GroundObject;
                if (groundObject != null)
                {
                    if (groundObject.m_runSound != null)
                    {
                        m_loopingAudio.clip = groundObject.m_runSound;
                        // Play restarts from the beginning even when the clip is unchanged.
                        m_loopingAudio.Play();
                    }
                    else
                    {
                        m_loopingAudio.Stop();
                    }
                }
                break;

            case State.ROLLING:
                    m_loopingAudio.Stop();
                break;
        }
    }

    private void PlayOneShot(AudioClip clip)
    {
        m_singleAudio.PlayOneShot(clip);
    }

    private void HandlePlayerAnimationStarted(string clipName)
    {
        if (m_animationEventSounds.ContainsKey(clipName))
        {
            var animationEvent = m_animationEventSounds[clipName];
            if (animationEvent.animationSounds.Length > 0)
            {
                // Names not in the table, or with an empty sound list, play nothing; otherwise any
                // of the listed sounds can be picked.
                PlayOneShot(animationEvent.animationSounds[UnityEngine.Random.Range(0, animationEvent.animationSounds.Length)]);
            }
        }
    }

    private void HandleReviveConsumed()
    {
        PlayOneShot(m_soundRevive);
    }

    private void HandlePickupCollected(PickupBase pickup)
    {
        // Pickups with a null or empty sound list are skipped.
        if (pickup.m_pickupSound != null && pickup.m_pickupSound.Length > 0)
        {
            PlayOneShot(pickup.m_pickupSound[UnityEngine.Random.Range(0, pickup.m_pickupSound.Length)]);
        }
    }

    private void HandleLevelOutroStarted(Level level)
    {
        if (level.Conclusion == LevelConclusion.WIN)
        {
            PlayOneShot(m_soundWin);
        }

        if (level.Conclusion == LevelConclusion.LOSE)
        {
            PlayOneShot(m_soundLose);
        }

        // Every outro ends the run loop, whatever the conclusion.
        SetState(State.IDLE);
    }

    private void HandleLevelOutroEnded(Level level)
    {
        // A crash gets its lose sound when the outro ends rather than when it starts.
        if (level.Conclusion == LevelConclusion.CRASH)
        {
            PlayOneShot(m_soundLose);
        }
    }

    private void HandlePlayerLanded(Player player, CollideableBase groundObject)
    {
        SetState(State.RUNNING);
    }

    private void HandlePlayerGroundChanged(Player player, CollideableBase groundObject)
    {
        // Both landing and ground changes reselect the run sound for the new ground.
        SetState(State.RUNNING);
    }

    private void HandlePlayerPerformedAction(Player player, PlayerCharacterActions action)
    {
        switch (action)
        {
            case PlayerCharacterActions.SLIDE:
                // Sliding stops the loop until the next landing or ground-change event.
                SetState(State.ROLLING);
                break;
        }
    }
}
