/*
 * Alien that sleeps until the player comes within a trigger radius, then plays a wakeup animation,
 * slides in a straight line to its move target, plays a sleep animation and idles. Update drives
 * the states with a timer scaled by Game.localTimeScale, and SetState resets that timer and starts
 * each state's sound and animation. A player crash stops its audio and cuts a wakeup or move short
 * into the sleep step.
 */
using UnityEngine;

public class RockAlien : CollideableBase
{
	enum State
	{
		WAITING,
		MOVE_START,
		MOVING,
		MOVE_END,
		IDLE
	}

	public AudioClip						m_wakeupSound;
	public AudioClip						m_moveSound;
	private float							m_triggerRadius;
	private float							m_speed;
	private Vector3							m_moveTarget;
	private float							m_moveDuration;
	private Vector3							m_moveVector;
	private Vector3							m_moveOrigin;
	private Animation						m_animation;
	private Player							m_player;

	private State							m_state;
	private float							m_timer;


	public float TriggerRadius
	{
		get{ return m_triggerRadius; }
		set{ m_triggerRadius = value; }
	}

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

	
	public override CollideableType Type
	{
		get{ return CollideableType.ALIEN_ROCK; }
	}
	

	protected override void Awake()
	{
		m_animation = GetComponentInChildren<Animation>();
		// Caches the player singleton that WAITING measures distance against.
		m_player = Player.m_instance;
	}

	private void OnEnable()
	{
		EventManager.OnPlayerCrashed += HandlePlayerCrashed;
	}

	private void OnDisable()
	{
		EventManager.OnPlayerCrashed -= HandlePlayerCrashed;
	}

	protected override void OnInstantiated()
	{
		base.OnInstantiated();

		audio.volume = AudioManager.SoundEnabled ? AudioManager.ENABLED_SOUND_VOLUME : 0f;

		SetState( State.WAITING );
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
			
			case State.WAITING:{
				// wait for player to get close
				float distance = ( transform.position - m_player.transform.position ).magnitude;
				// Uses the full 3D distance, so height differences count toward the radius too.
				if( distance <= m_triggerRadius ){
					SetState( State.MOVE_START );
				}
					
			} break;
			
			case State.MOVE_START:{
				// Movement begins only once the wakeup animation has finished playing.
				if( !m_animation.isPlaying ){
					SetState( State.MOVING );
				}

			} break;

			case State.MOVING:{
				// Linear interpolation: a target 6 units away at speed 3 gives a 2 s move, so
				// after 1 s the alien is halfway.
				float t = m_timer / m_moveDuration;
				t = t > 1f ? 1f : t;
				
				transform.localPosition = m_moveOrigin + (m_moveVector * t);
				
				// t is clamped to exactly 1, so this comparison reliably detects arrival.
				if( t == 1f ){
					SetState( State.MOVE_END );
				}	

			} break;

			case State.MOVE_END:{
				if( !m_animation.isPlaying ){
					SetState( State.IDLE );
				}

			} break;
				
		}
	}
	
	private void SetState( State state )
	{
		m_state = state;
		m_timer = 0f;
		
		switch( state ){

			case State.IDLE:{
				m_animation.Play( "idle" );

			} break;
			
			case State.WAITING:{
				m_animation.Play( "idle" );

			} break;
			
			case State.MOVE_START:{
				audio.clip = m_wakeupSound;
				audio.loop = false;
				audio.Play();
				m_animation.Play( "wakeup" );

			} break;
			
			case State.MOVING:{
				// Zero speed skips the sound, animation and movement: the alien idles where it is.
				if( m_speed == 0f ){ SetState( State.IDLE ); return; }
				
				audio.clip = m_moveSound;
				audio.loop = true;
				audio.Play();
				m_animation.Play( "move" );

				m_moveOrigin = transform.localPosition;
				m_moveVector = m_moveTarget - transform.localPosition;
				// Duration is distance over speed; the zero-speed check above keeps this from
				// dividing by zero.
				m_moveDuration = m_moveVector.magnitude / m_speed;
				
			} break;

			case State.MOVE_END:{
				audio.Stop();
				m_animation.Play( "sleep" );

			} break;
			
		}
	}
	
	private void HandlePlayerCrashed( Player player, CollideableBase obstacle )
	{
		if( audio ){
			audio.Stop();
		}

		// A crash while WAITING or IDLE only silences the audio and leaves the state unchanged.
		if( m_state == State.MOVING || m_state == State.MOVE_START){
			SetState( State.MOVE_END );
		}
	}
}
