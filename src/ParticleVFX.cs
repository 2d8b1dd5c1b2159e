/*
 * Game entity that plays its child particle system, when one exists, each time it is instantiated.
 */
using UnityEngine;

public class ParticleVFX : GameEntity 
{
    ParticleSystem m_particles;

    private void Awake()
    {
        m_particles = GetComponentInChildren<ParticleSystem>();
    }

    protected override void OnInstantiated()
    {
        base.OnInstantiated();

        if(m_particles)
        {
            m_particles.Play();
        }
    }
}
