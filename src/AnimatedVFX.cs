/*
 * Plays the named animation clip, and the child particle system if one exists, each time it is
 * instantiated, then detaches from its parent and deactivates itself once the animation stops
 * playing.
 */
using UnityEngine;

public class AnimatedVFX : GameEntity
{
    public string m_clipName;
    private Animation m_animation;
    private ParticleSystem m_particles;

    private void Awake()
    {
        m_animation = GetComponentInChildren<Animation>();
        m_particles = GetComponentInChildren<ParticleSystem>();
    }

    protected override void OnInstantiated()
    {
        base.OnInstantiated();

        m_animation.Play(m_clipName);
        if (m_particles)
        {
            m_particles.Play();
        }
    }

    private void Update()
    {
        // This is checked every frame, so the effect lasts as long as the clip keeps playing.
        if (!m_animation.isPlaying)
        {
            transform.parent = null;
            SetInactive();
        }
    }
}
