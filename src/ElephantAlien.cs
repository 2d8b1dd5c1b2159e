/*
 * Drives a multi-segment elephant obstacle that waits until the player is within Radius, then
 * walks toward negative z while looping its move sound. Segments and coins are attached through
 * AddSegment and AddCoin, and RecalcCollider sizes the box from whatever segments are present when
 * it is called. OnInstantiated picks IDLE or IMMOBILE from the speed set at that moment, and
 * OnDestroyed detaches and deactivates the attached pieces and clears both lists. Crash and pause
 * events stop or pause the sound and the animations.
 */
using System.Collections.Generic;
using UnityEngine;

///
/// ElephantAlien
/// 
/// A single large alien elephant consisting of a head and one body segment per Z-axis unit.
/// 
public class ElephantAlien : CollideableBase
{
    /////////////////////////////////////////////////////////////////////////////////////////////////////

    private enum State
    {
        /// <summary>
        /// This state is chosen when Speed is zero or less at instantiation, and no transition ever
        /// leaves it.
        /// </summary>
        IMMOBILE = 0,
        IDLE,
        MOVING,
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    public AudioClip m_moveSound;
    private List<AnimatedEntity> m_segments;
    private List<PickupCoin> m_coins;
    private float m_speed;
    private float m_radius;
    private Player m_player;
    private AudioSource m_audio;
    private bool m_audioPaused;
    private State m_state;

    /////////////////////////////////////////////////////////////////////////////////////////////////////
    
	public ElephantAlien ()
    {
	}

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    public float Speed
    {
        get
        {
            return m_speed;
        }
        set
        {
            m_speed = value;
        }
    }

    public float Radius
    {
        get
        {
            return m_radius;
        }
        set
        {
            m_radius = value;
        }
    }

    public override CollideableType Type
    {
        get
        {
            return CollideableType.ALIEN_ELEPHANT;
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    ///
    /// Awake callback method
    /// 
    protected override void Awake()
    {
        m_player = Player.m_instance;
        m_segments = new List<AnimatedEntity>();
        m_coins = new List<PickupCoin>();
        m_audio = audio;
    }

    ///
    /// OnEnable callback method
    /// 
    private void OnEnable()
    {
        EventManager.OnPlayerCrashed += HandlePlayerCrashed;
        EventManager.OnGamePaused += OnGamePaused;
    }

    ///
    /// OnDisable callback method
    /// 
    private void OnDisable()
    {
        EventManager.OnPlayerCrashed -= HandlePlayerCrashed;
        EventManager.OnGamePaused -= OnGamePaused;
    }

    /// OnInstantiated callback method
    /// 
    protected override void OnInstantiated()
    {
        base.OnInstantiated();

        if(m_audio)
        {
            // The volume follows the global sound setting as it stands at instantiation.
            m_audio.volume = AudioManager.SoundEnabled ? AudioManager.ENABLED_SOUND_VOLUME : 0.0f;
        }

        // Speed must be assigned before OnInstantiated runs for the elephant to move; otherwise it
        // stays IMMOBILE.
        if (m_speed > 0.0f)
        {
            SetState(State.IDLE);
        }
        else
        {
            SetState(State.IMMOBILE);
        }
    }

    /// OnDestroyed callback method
    /// 
    protected override void OnDestroyed()
    {
        base.OnDestroyed();

        if(m_audio)
        {
            m_audio.Stop();
        }

        foreach (AnimatedEntity e in m_segments)
        {
            e.transform.parent = null;
            e.SetInactive();
        }

        foreach (PickupCoin c in m_coins)
        {
            //Only deactivates the coin if it's been parented. Oftentimes these would otherwise been destroyed when placed together with fixed (duplicate) coin anyways.
            if (c.transform.parent == transform)
            {
                c.transform.parent = null;
                c.SetInactive();
            }
        }
        // Emptying the lists lets the next instantiation add a fresh set of segments and coins.
        m_coins.Clear();
        m_segments.Clear();
    }

    ///
    /// LateUpdate callback method
    /// 
    private void LateUpdate()
    {
        switch (m_state)
        {
            case State.IMMOBILE: break;
            case State.IDLE:
                {
                    // The distance is positive while the elephant is ahead of the player: with the
                    // elephant at z=80, the player at z=60 and a radius of 25, it is 20, which
                    // starts the elephant moving.
                    float playerDistance = transform.position.z - m_player.transform.position.z;
                    if (playerDistance <= m_radius)
                    {
                        SetState(State.MOVING);
                    }
                }
                break;

            case State.MOVING:
                {
                    // After Collided the speed is zero, so the elephant stays in MOVING but no
                    // longer advances.
                    transform.Translate(-Vector3.forward * m_speed * Time.deltaTime * Game.localTimeScale);
                }
                break;
        }
    }

    ///
    /// AddSegment method
    /// 
    public void AddSegment(AnimatedEntity segment, int index)
    {
        m_segments.Add(segment);
        // Segment i is placed i units along world +z from this object, so segments 0 to 3 sit at
        // offsets 0 to 3.
        segment.transform.position = transform.position + Vector3.forward * index;
        segment.transform.parent = transform;
    }

    public void AddCoin(PickupCoin coin)
    {
        coin.transform.parent = transform;
        m_coins.Add(coin);
    }

    ///
    /// RecalcCollider method
    /// Resizes the box collider along Z to cover all segments.
    /// 
    public void RecalcCollider()
    {
        BoxCollider collider = (BoxCollider)this.collider;

        Vector3 center = collider.center;
        Vector3 size = collider.size;
        int numSegments = m_segments.Count;

        // The box covers local z from 0 up to the segment count: for 4 segments, size.z is 4 and
        // center.z is 2. Only z changes, so x and y keep their authored values.
        center.z = numSegments / 2.0f;
        size.z = numSegments;

        collider.size = size;
        collider.center = center;
    }

    ///
    /// SetState method
    /// 
    /// 
    private void SetState(State state)
    {
        m_state = state;

        switch (m_state)
        {
            case State.IDLE:
                {
                    foreach (AnimatedEntity e in m_segments)
                    {
                        // Segments without an Animation are skipped.
                        if (e.m_animation)
                        {
                            e.m_animation.Play("idle");
                        }
                    }
                }
                break;

            case State.MOVING:
                {
                    if (m_audio)
                    {
                        m_audio.clip = m_moveSound;
                        m_audio.loop = true;
                        m_audio.Play();
                    }

                    foreach (AnimatedEntity e in m_segments)
                    {
                        if (e.m_animation)
                        {
                            e.m_animation.Play("walk");
                        }
                    }
                }
                break;
        }
    }

    public override void Collided(Player player)
    {
        // The elephant is stopped by zeroing the speed only, so its state and animations are left
        // as they are.
        m_speed = 0.0f;
    }

    ///
    /// PlayerCrashed method
    /// 
    private void HandlePlayerCrashed(Player player, CollideableBase obstacle)
    {
        if (m_audio)
        {
            m_audio.Stop();
        }

        // Immobile elephants started no animation in SetState, so only the other states need their
        // animations stopped.
        if (m_state != State.IMMOBILE)
        {
            foreach (AnimatedEntity e in m_segments)
            {
                if (e.m_animation)
                {
                    e.m_animation.Stop();
                }
            }
        }
    }

    ///
    /// Handles the game being paused including the sound getting paused.
    ///
    private void OnGamePaused(bool paused)
    {
        // The null checks guard against events arriving after destruction. Unpausing resumes only
        // a sound that the pause stopped.
        if (this != null && audio != null)
        {
            if (paused && audio.isPlaying)
            {
                audio.Pause();
                m_audioPaused = true;
            }
            else if (!paused && m_audioPaused)
            {
                audio.Play();
                m_audioPaused = false;
            }
        }
    }
}
