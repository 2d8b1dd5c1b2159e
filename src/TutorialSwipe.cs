/*
 * Plays a looping swipe hint with a hand sprite: it fades in, moves from the start position to the
 * end position with the chosen easing, fades out, waits, then repeats. Each state measures its own
 * time from Time.realtimeSinceStartup, so the hint keeps moving when Time.timeScale is zero.
 */
using UnityEngine;

public class TutorialSwipe : MonoBehaviour
{
	public float m_fadeinDuration;
	public float m_fadeoutDuration;
	public float m_moveDuration;
	public float m_idleDuration;
	
	public EasingType m_easeType;
	public Vector3 m_moveStartPosition;
	public Vector3 m_moveEndPosition;
	
	
	/// <summary>
	/// Update and SetState use this without a null check, so it must be found in Awake.
	/// </summary>
	private UISprite m_handSprite;
	
	float m_timer;
	float m_timerSample;
	
	enum State
	{
		FADE_IN,
		MOVE,
		FADE_OUT,
		IDLE	
	}
	
	State m_state;
		
	void Awake()
	{
		m_handSprite = UnityEx.FindComponentInChild<UISprite>(gameObject, "SpriteHand");
	}	
	
	// Use this for initialization
	void Start()
	{
		SetState(State.FADE_IN);
	}
	
	// Update is called once per frame
	void Update()
	{
		// The difference between real-time samples is added each frame; SetState resets both
		// values so every state starts its timer at zero.
		m_timer += Time.realtimeSinceStartup - m_timerSample;
		m_timerSample = Time.realtimeSinceStartup;
		
		
		
		switch (m_state)
		{
		case State.FADE_IN:
				m_handSprite.alpha = Easing.Apply(0.0f, 1.0f, m_timer, m_fadeinDuration);
			
			// Exact equality works because Easing.Apply returns the end value itself once the
			// timer reaches the duration.
			if (m_handSprite.alpha == 1.0f)
			{
				SetState(State.MOVE);
			}
		
			break;
		
		case State.MOVE:
				m_handSprite.transform.localPosition = Easing.Apply(m_moveStartPosition, m_moveEndPosition, m_timer, m_moveDuration, m_easeType);
			
			// Vector3 equality holds at the end because each axis returns the end value exactly
			// once the timer passes m_moveDuration.
			if (m_handSprite.transform.localPosition == m_moveEndPosition)
			{
				SetState(State.FADE_OUT);
			}
		
			break;
		
		case State.FADE_OUT:
				m_handSprite.alpha = Easing.Apply(1.0f, 0.0f, m_timer, m_fadeoutDuration);
			
			if (m_handSprite.alpha == 0.0f)
			{
				SetState(State.IDLE);
			}
		
			break;
		
		case State.IDLE:
			// The timer has restarted at zero on entering IDLE, so this waits m_idleDuration
			// seconds after the fade-out ends.
			if (m_timer > m_idleDuration)
			{
				SetState(State.FADE_IN);
			}
			break;
			
		
		}
	}


	void SetState(State state)
	{
		m_timer = 0.0f;
		m_timerSample = Time.realtimeSinceStartup;
		m_state = state;

		switch (m_state)
		{
		case State.FADE_IN:
			{
				// Each loop starts from the start position and fully transparent, so the fade-in
				// does not flash or jump from where the last swipe ended.
				m_handSprite.transform.localPosition = m_moveStartPosition;
				m_handSprite.alpha = 0;
			}
			break;
			
		
		}
	}
}
