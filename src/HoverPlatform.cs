using UnityEngine;


/// <summary>
/// Platform that can glide from where it spawns to MoveTarget at Speed, waiting Interval seconds
/// before each leg.
/// </summary>
public class HoverPlatform : CollideableBase
{
	enum State
	{
		STATIC,
		INTERVAL,
		MOVING,
		IDLE
	}

	public AudioClip						m_idleSound;
	private float							m_speed;
	private float							m_interval;
	private bool							m_looping;
	private Vector3							m_moveTarget;
	private float							m_moveDuration;
	private Vector3							m_moveVector;
	private Vector3							m_moveOrigin;
	private Player							m_player;

	private State							m_state;
	private float							m_timer;

	public float Speed
	{
		get{ return m_speed; }
		set{ m_speed = value; }
	}

	public Vector3 MoveTarget
	{
		get{ return m_moveTarget; }
		set{ m_moveTarget = value; }
	}

	public float Interval
	{
		get{ return m_interval; }
		set{ m_interval = value; }
	}

	public bool Looping
	{
		get{ return m_looping; }
		set{ m_looping = value; }
	}


	public override CollideableType Type
	{
		get { return CollideableType.OBJECT_HOVERING_PLATFORM; }
	}


	protected override void OnInstantiated()
	{
		base.OnInstantiated();

		// Volume is fixed when the object spawns, so toggling sound later does not change this
		// clip until the next spawn.
		audio.volume = AudioManager.SoundEnabled ? AudioManager.ENABLED_SOUND_VOLUME : 0f;
		audio.clip = m_idleSound;
		audio.loop = true;
		audio.Play();

		// Movement only starts when a target differs from the spawn position; with equal vectors
		// the platform just plays its idle sound and stays put.
		if( m_moveTarget != transform.localPosition ){
			// set state to interval which has some logic to start
			// the movement process to the designated target position
			SetState( State.INTERVAL );
		}
	}

	protected override void OnDestroyed()
	{
		audio.Stop();

		base.OnDestroyed();
	}
		
	void Update()
	{
		if( !Alive ) return;
		
		// run timer
		m_timer += Time.deltaTime * Game.localTimeScale;
		
		switch( m_state ){
			case State.INTERVAL:{
				if( m_timer >= m_interval ){
					SetState( State.MOVING );
				}
			} break;

			case State.MOVING:{
				// Guards the division below; duration stays 0 when Speed is 0, so the platform
				// then never leaves MOVING.
				if( m_moveDuration == 0f ) return;
				float t = m_timer / m_moveDuration;
				// Clamping makes the last frame land exactly on the target, which the t == 1f
				// check below relies on.
				t = t > 1f ? 1f : t;

				transform.localPosition = m_moveOrigin + (m_moveVector * t);

				// movement is complete, check if should loop again or idle
				if( t == 1f ){
					if( m_looping ){
						// The next leg heads back to where this leg began, so a looping platform
						// shuttles between the two points.
						m_moveTarget = m_moveOrigin;
						SetState( State.INTERVAL );
					}else{
						SetState( State.IDLE );
					}
				}

			} break;
		}
	}
	
	private void SetState( State state )
	{
		m_state = state;
		m_timer = 0f;
		
		switch( state ){
			
			case State.MOVING:{
				// With zero speed the origin, vector and duration are left untouched.
				if( m_speed == 0f ) return;
				
				m_moveOrigin = transform.localPosition;
				m_moveVector = m_moveTarget - transform.localPosition;
				// Example: a 6-unit move at speed 3 takes 2 seconds.
				m_moveDuration = m_moveVector.magnitude / m_speed;
				
			} break;
		}
	}
}
