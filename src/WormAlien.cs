/*
 * Alien that, once initialized, moves in a straight line from where it stands to its move target
 * at a fixed speed and then deactivates itself. ENTER is only a pass-through into MOVING, which
 * records the origin, offset and duration. Update then advances along that path with a timer
 * scaled by Game.localTimeScale, and reaching the end enters EXIT.
 */
using UnityEngine;

public class WormAlien : CollideableBase
{
	enum State
	{
		ENTER,
		MOVING,
		EXIT,

	}
	private float							m_speed;
	private Vector3							m_moveTarget;
	private Vector3							m_moveVector;
	private Vector3							m_moveOrigin;
	private float							m_moveDuration;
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
	

	public override CollideableType Type
	{
		get{ return CollideableType.ALIEN_WORM; }
	}
	

	protected override void OnInstantiated()
	{
		base.OnInstantiated();
	}

	public override void Initialize()
	{
		base.Initialize();
		
		// Initialize, not OnInstantiated, starts the movement, and SetState reads m_speed and
		// m_moveTarget at that moment, so Speed and MoveTarget need to be set before it runs.
		SetState( State.ENTER );
	}
	
	void Update()
	{
		if( !Alive ) return;
		
		// run timer
		m_timer += Time.deltaTime * Game.localTimeScale;
		
		switch(m_state){
			case State.MOVING:{
					// Linear interpolation: a target 4 units away at speed 2 takes 2 s, so after
					// 0.5 s the worm is a quarter of the way.
					float t = m_timer / m_moveDuration;
					t = t > 1f ? 1f : t;
					
					transform.localPosition = m_moveOrigin + (m_moveVector * t);
					if(t==1f){
						SetState(State.EXIT);
					}
				}break;
		}
	}
	
	private void SetState( State state )
	{
		m_state = state;
		m_timer = 0;

		switch( state ){
			
			case State.ENTER:{
				SetState( State.MOVING );
			} break;

			case State.MOVING:{
				if( m_speed == 0f ) return;
				m_moveOrigin = transform.localPosition;
				m_moveVector = m_moveTarget - transform.localPosition;
				m_moveDuration = m_moveVector.magnitude / m_speed;
			} break;
			
			case State.EXIT:{
				SetInactive();
			} break;
		}
	}
}
