/*
 * Loops a double-tap hint. The hand fades in, then twice waits m_tapInterval, eases its scale to
 * m_tapScale and back over m_tapDuration each way, and shows a ripple as each release begins.
 * After the second tap it lingers, fades out, idles for m_idleDuration and restarts. Each new
 * FADE_IN resets the tap count, the hand's alpha and scale, and hides both ripples.
 */
using UnityEngine;

public class TutorialDoubleTap : MonoBehaviour {

	public float m_fadeinDuration;
	
	public float m_fadeoutDuration;
	
	public float m_tapInterval;
	
	public float m_lingerDuration;
	
	public float m_idleDuration;
	
	public float m_tapDuration;
	
	public Vector3 m_tapScale;
	
	public EasingType m_tapEasing;

	/// <summary>
	/// Captured in Awake and restored at every FADE_IN. Both tap directions ease to or from this
	/// scale.
	/// </summary>
	private Vector3 m_handOriginalScale;
	
	private UISprite m_handSprite;
	
	private enum State {
		FADE_IN,
		WAIT,
		TAP,
		UNTAP,
		LINGER,
		FADE_OUT,
		IDLE
	}
	
	private TutorialRippleEffect m_ripple1;
	
	private TutorialRippleEffect m_ripple2;
	
	private float m_timer;
    private float m_timerSample;
	
	private State m_state;
	
	private int m_tapCount;
	
	void Awake()
	{
		m_handSprite = UnityEx.FindComponentInChild<UISprite>(this.gameObject, "SpriteHand");
		
		m_ripple1 = UnityEx.FindComponentInChild<TutorialRippleEffect>(this.gameObject, "SpriteRipple1");
		
		m_ripple2 = UnityEx.FindComponentInChild<TutorialRippleEffect>(this.gameObject, "SpriteRipple2");
		
		m_handOriginalScale = m_handSprite.transform.localScale;
	}
	
	void Start()
	{
		SetState(State.FADE_IN);
	}
	
	void Update()
	{
		m_timer += Time.realtimeSinceStartup - m_timerSample;
        
        m_timerSample = Time.realtimeSinceStartup;
        
        switch (m_state)
		{
			case State.FADE_IN:
				
				m_handSprite.alpha = Easing.Apply(0.0f, 1.0f, m_timer, m_fadeinDuration, EasingType.LINEAR);
				
				// The fade ends only once Easing.Apply returns exactly 1.0.
				if (m_handSprite.alpha == 1.0f)
				{
					SetState(State.WAIT);
				} 
				
				break;
			case State.WAIT:
			
				if (m_timer > m_tapInterval)
				{
					SetState(State.TAP);
				}
				
				break;
			case State.TAP:
			
				m_handSprite.transform.localScale = Easing.Apply(m_handOriginalScale, m_tapScale, m_timer, m_tapDuration, m_tapEasing); 
			
				if (m_timer > m_tapDuration)
				{
					SetState(State.UNTAP);
				}
				
				break;
			case State.UNTAP:
			
				// Uses the same duration and easing as TAP with the endpoints swapped, so the
				// release mirrors the press.
				m_handSprite.transform.localScale = Easing.Apply(m_tapScale, m_handOriginalScale, m_timer, m_tapDuration, m_tapEasing); 
			
				if (m_timer > m_tapDuration)
				{
					// The count rises on entering TAP. After the first release the count is 1, so
					// control returns to WAIT. The second TAP makes it 2, and its release goes to
					// LINGER, giving exactly two taps per cycle.
					if (m_tapCount >= 2)
					{
						SetState(State.LINGER);
					}
					else 
					{
						SetState(State.WAIT);
					}
				}
				
				break;
			
			case State.LINGER:
			
				if (m_timer > m_lingerDuration)
				{
					SetState(State.FADE_OUT);
				}
			
				break;
			
			case State.FADE_OUT:
				
				m_handSprite.alpha = Easing.Apply(1.0f, 0.0f, m_timer, m_fadeoutDuration, EasingType.LINEAR);
				
				if (m_handSprite.alpha == 0.0f)
				{
					SetState(State.IDLE);
				} 
				
				break;
			
			case State.IDLE:
			
				if (m_timer > m_idleDuration)
				{
					SetState(State.FADE_IN);
				}
			
				break;
		}
	}
	
	private void SetState(State state)
	{
		m_timer = 0.0f;
        m_timerSample = Time.realtimeSinceStartup;
        
		m_state = state;
		
		switch (state)
		{
			case State.FADE_IN:
				
				// Zeroing the count here is what lets each cycle run two taps again.
				m_tapCount = 0;

				m_handSprite.alpha = 0.0f;
				
				m_handSprite.transform.localScale = m_handOriginalScale;
			
				m_ripple1.Hide();
				
				m_ripple2.Hide();
				
				break;
			case State.TAP:
				
				m_tapCount ++;
				
				break;
			case State.UNTAP:
			
				// The first release shows ripple1 and the second shows ripple2. Any other count
				// shows neither.
				switch (m_tapCount)
				{
					case 1:
						
						m_ripple1.Show();
						
						break;
					case 2:
					
						m_ripple2.Show();
						
						break;
				}			
			
				break;
		}
	}
}
