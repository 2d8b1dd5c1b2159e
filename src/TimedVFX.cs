/*
 * Plays its child particle system on instantiation and deactivates itself after m_duration seconds
 * of unscaled frame time, restarting the count at each instantiation.
 */
using UnityEngine;

public class TimedVFX : GameEntity
{
    public float m_duration;
    private float m_timer;
    private ParticleSystem m_particles;

    ///
    /// Awake callback override
    /// 
    private void Awake()
    {
        m_particles = GetComponentInChildren<ParticleSystem>();
    }

    ///
    /// OnInstantiated callback override
    /// 
    protected override void OnInstantiated()
    {
        base.OnInstantiated();
        m_timer = 0.0f;
        m_particles.Play();
    }

    ///
    /// Update callback override
    /// 
    private void Update()
    {
        if (!Alive)
            return;

        m_timer += Time.deltaTime;
        // The comparison is strict, but the first Update already adds a positive deltaTime, so a
        // duration of zero deactivates the effect on that first Update.
        if (m_timer > m_duration)
        {
            SetInactive();
        }
    }
}
