/*
 * Hazard that alternates between a resting phase of Cooldown seconds and an eruption of Duration
 * seconds, both measured in game time scaled by Game.localTimeScale. Each SetState resets the
 * timer, so the cycle repeats indefinitely. During an eruption the box collider is three units
 * tall and the particle object is shown. For example, with a cooldown of 2 and a duration of 0.5,
 * it erupts for about half a second after each two-second rest.
 */
using UnityEngine;

///
/// EruptingZit
/// 
/// 
public class EruptingZit : CollideableBase
{
    /////////////////////////////////////////////////////////////////////////////////////////////////////

    private float m_cooldown;
    private float m_duration;
    private State m_state;
    private float m_timer;

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    private enum State
    {
        /// <summary>
        /// ERUPTING is the default value, but OnInstantiated switches to IDLE before the first
        /// cycle begins.
        /// </summary>
        ERUPTING = 0,
        IDLE,
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    public GameObject m_testParticles;

	public EruptingZit()
    {
	}



    /////////////////////////////////////////////////////////////////////////////////////////////////////

    public float Cooldown
    {
        get
        {
            return m_cooldown;
        }
        set
        {
            m_cooldown = value;
        }
    }

    public float Duration
    {
        get
        {
            return m_duration;
        }
        set
        {
            m_duration = value;
        }
    }

    public override CollideableType Type
    {
        get
        {
            return CollideableType.OBJECT_ZIT;
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    ///
    /// OnInstantiated callback override
    /// 
    protected override void OnInstantiated()
    {
        base.OnInstantiated();

        SetState(State.IDLE);
    }

    void Update()
    {
        if (!Alive)
            return;

        // Time here is scaled, so slowing Game.localTimeScale also stretches the cycle.
        m_timer += Time.deltaTime * Game.localTimeScale;
        switch (m_state)
        {
            case State.IDLE:
                {
                    if (m_timer > m_cooldown)
                    {
                        SetState(State.ERUPTING);
                    }
                }
                break;

            case State.ERUPTING:
                {
                    if (m_timer > m_duration)
                    {
                        SetState(State.IDLE);
                    }
                }
                break;
        }
    }

    private void SetState(State state)
    {
        m_timer = 0.0f;
        m_state = state;

        switch (state)
        {
            case State.IDLE:
                {
                    ((BoxCollider)collider).size = Vector3.one;
                    m_testParticles.SetActive(false);
                }
                break;

            case State.ERUPTING:
                {
                    ((BoxCollider)collider).size = new Vector3(1.0f, 3.0f, 1.0f);
                    m_testParticles.SetActive(true);
                }
                break;
        }
    }
}
