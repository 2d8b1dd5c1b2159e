/*
 * Drives a screen vignette for the timewarp power-up. On the start event it fades the sprite in,
 * then pulses its stretch size back and forth between 1.05 and 1.15 until the end event fades it
 * out and hides it. The event handlers only pick a state, SetState sets each state's starting
 * values and resets the timer, and LateUpdate eases the sprite each frame.
 */
using UnityEngine;

public class TimewarpVignette : MonoBehaviour
{
	// Data.
	private const float FADE_IN_DURATION = 1.0f;
	private const float FADE_OUT_DURATION = 1.0f;
	private const float STRETCH_DURATION = 1.0f;
	private UISprite m_sprite = null;
	private UIStretch m_stretch = null;
	
	// State.
	private enum State
	{
		FADE_IN,
		STRETCH_OUT,
		STRETCH_IN,
		FADE_OUT,
		HIDDEN
	}
	private State m_state;
	/// <summary>
	/// Seconds spent in the current state, advanced by Time.deltaTime, so the fades follow the
	/// scaled game clock.
	/// </summary>
	private float m_timer;
	
	// --------------------------------------------------------------------------------------
	private readonly Vector2 STRETCH_MIN_SIZE = new Vector2(1.05f, 1.05f);
	private readonly Vector2 STRETCH_MAX_SIZE = new Vector2(1.15f, 1.15f);
	
	// --------------------------------------------------------------------------------------
	private void Awake()
	{
		m_sprite = GetComponent<UISprite>();
		m_stretch = GetComponent<UIStretch>();
		// Starting in HIDDEN sets alpha to 0, and LateUpdate has no case for HIDDEN, so nothing
		// shows until the start event.
		SetState(State.HIDDEN);
	}
	
	// --------------------------------------------------------------------------------------
	private void OnEnable()
	{
		// Subscribed only while enabled, so events that arrive while the object is disabled are
		// missed and the state stays as it was.
		EventManager.OnTimewarpPowerupStarted += HandleTimewarpPowerupStarted;
		EventManager.OnTimewarpPowerupEnded += HandleTimewarpPowerupEnded;
	}

	// --------------------------------------------------------------------------------------
	private void OnDisable()
	{
		EventManager.OnTimewarpPowerupStarted -= HandleTimewarpPowerupStarted;
		EventManager.OnTimewarpPowerupEnded -= HandleTimewarpPowerupEnded;
	}
	
	// --------------------------------------------------------------------------------------
	private void LateUpdate()
	{
		m_timer += Time.deltaTime;
		
		switch(m_state)
		{
		case State.FADE_IN:
			m_sprite.alpha = Easing.Apply(0, 1, m_timer, FADE_IN_DURATION);
			if (m_timer >= FADE_IN_DURATION)
			{
				SetState(State.STRETCH_OUT);
			}
			break;
		case State.STRETCH_OUT:
			m_stretch.relativeSize = Easing.Apply(STRETCH_MIN_SIZE, STRETCH_MAX_SIZE, m_timer, STRETCH_DURATION);
			if (m_timer >= STRETCH_DURATION)
			{
				SetState(State.STRETCH_IN);
			}
			break;
		case State.STRETCH_IN:
			m_stretch.relativeSize = Easing.Apply(STRETCH_MAX_SIZE, STRETCH_MIN_SIZE, m_timer, STRETCH_DURATION);
			if (m_timer >= STRETCH_DURATION)
			{
				// STRETCH_OUT and STRETCH_IN hand over to each other, so the pulse repeats every
				// two seconds until the end event.
				SetState(State.STRETCH_OUT);
			}
			break;
		case State.FADE_OUT:
			m_sprite.alpha = Easing.Apply(1, 0, m_timer, FADE_OUT_DURATION);
			if (m_timer >= FADE_OUT_DURATION)
			{
				SetState(State.HIDDEN);
			}
			break;
		}
	}
	// ---------------------------
	// Event handling.
	private void HandleTimewarpPowerupStarted(PowerupTimewarp timewarp)
	{
		m_sprite.alpha = 1;
		SetState(State.FADE_IN);
	}
	private void HandleTimewarpPowerupEnded(PowerupTimewarp timewarp)
	{
		m_sprite.alpha = 0;
		SetState(State.FADE_OUT);
	}
	// ---------------------------
	// Private.
	private void SetState(State state)
	{
		m_timer = 0.0f;
		m_state = state;
		
		switch (m_state)
		{
		case State.FADE_IN:
			m_stretch.relativeSize = STRETCH_MIN_SIZE;
			m_sprite.alpha = 0;
			break;
		case State.FADE_OUT:
			m_sprite.alpha = 1;
			break;
		case State.HIDDEN:
			m_sprite.alpha = 0;
			break;
		}
	}
}
