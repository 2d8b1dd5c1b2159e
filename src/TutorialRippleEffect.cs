/*
 * Drives one ripple sprite. Show restarts an expansion from zero scale to m_scaleTarget while the
 * alpha eases from 1 to 0 over m_scaleDuration. Hide sets alpha and scale to zero, and Start calls
 * Hide so the ripple begins unseen.
 */
using UnityEngine;

public class TutorialRippleEffect : MonoBehaviour {

	public float m_scaleDuration;

	public Vector3 m_scaleTarget;
	
	public EasingType m_easing;
	
	private enum State {
	
		EXPANDING,
		IDLE
	}
	
	// Animation timer.
	private float m_timer;
    private float m_timerSample;
	
	private State m_state;
	
	private UISprite m_sprite;
	
	void Awake()
	{
		m_sprite = this.GetComponent<UISprite>();
	}
	
	void Start()
	{
		Hide();
	}
	
	void Update() {
		m_timer += Time.realtimeSinceStartup - m_timerSample;
		
		m_timerSample = Time.realtimeSinceStartup;
		
		switch (m_state)
		{
			case State.EXPANDING:
			
				// Nothing ends EXPANDING; the state stays until the next Show or Hide.
				this.transform.localScale = Easing.Apply(Vector3.zero, m_scaleTarget, m_timer, m_scaleDuration, m_easing);
			
				m_sprite.alpha = Easing.Apply(1.0f, 0.0f, m_timer, m_scaleDuration, m_easing);
			
				break;
		}
	}
	
	public void Show()
	{
		SetState(State.EXPANDING);
	}
	
	public void Hide()
	{
		SetState(State.IDLE);
	}
	
	private void SetState(State state)
	{
		m_timer = 0.0f;
		m_timerSample = Time.realtimeSinceStartup;
		
		m_state = state;
		
		switch (state)
		{
			case State.IDLE:
				
				// Zeroing both alpha and scale makes the ripple invisible whatever its last frame
				// was.
				m_sprite.alpha = 0.0f;
				
				this.transform.localScale = Vector3.zero;
			
				break;
		}
	}
}
