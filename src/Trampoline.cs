/*
 * Trampoline that launches a player who lands on it and plays a random launch clip. It switches
 * from CLOSE to OPEN once it is within the trigger radius ahead of the player along z.
 */
using UnityEngine;


public class Trampoline : CollideableBase
{
	enum State
	{
		CLOSE,
		OPEN
	}

	private const float					DEFAULT_IMPULSE = 4f;
	public AudioClip[]					m_launchSound;
	private float						m_impulse;
	private float						m_triggerRadius;
	private Animation					m_animation;
	private Player						m_player;
	private State						m_state;



	public override CollideableType Type
	{
		get{ return CollideableType.OBJECT_TRAMPOLINE; }
	}

	public float Impulse
	{
		get
		{
			return m_impulse;
		}

		set
		{
			// Non-positive values fall back to 4, so assigning 0 or -2 gives 4, while 6 stays 6.
			if( value > 0f )
				m_impulse = value;
			else
				m_impulse = DEFAULT_IMPULSE;
		}
	}

	public float TriggerRadius
	{
		get
		{
			return m_triggerRadius;
		}

		set
		{
			m_triggerRadius = value;
		}
	}


	void Awake()
	{
		m_animation = GetComponentInChildren<Animation>();
		m_player = Player.m_instance;
	}

	void Update()
	{
		switch( m_state ){
			case State.CLOSE:{
				// Only z is compared: with the player at z 100 and a radius of 20, the trampoline
				// opens once its z is below 120.
				if( transform.position.z < m_player.transform.position.z + m_triggerRadius ){
					SetState( State.OPEN );
				}
			}break;
		}
	}

	protected override void OnInstantiated()
	{
		base.OnInstantiated();

		audio.volume = AudioManager.SoundEnabled ? AudioManager.ENABLED_SOUND_VOLUME : 0f;

		SetState( State.CLOSE );
	}

	protected override void OnDestroyed()
	{
		base.OnDestroyed();
	}

	private void SetState( State state )
	{
		m_state = state;

		switch( m_state ){
			case State.CLOSE:{
			}break;

			case State.OPEN:{
			}break;
		}
	}

	public override void Landed( Player player )
	{
		if( audio && m_launchSound.Length > 0 ) {
			// PlayOneShot lets several launch sounds overlap instead of replacing the source's
			// current clip.
			audio.PlayOneShot( m_launchSound[Random.Range(0, m_launchSound.Length)] );
		}

		player.Launch( m_impulse );
	}
}
