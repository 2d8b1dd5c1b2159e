/*
 * Drives one HUD powerup icon through a small state machine. Show binds a powerup and fades the
 * sprite in, IDLE watches the powerup's Active and Signal flags each frame, SIGNAL swaps between
 * two sprite names at a fixed period, and FADE_OUT ends in HIDDEN, which unbinds the powerup.
 * Every transition goes through SetState, which resets the timer, so each state measures only its
 * own elapsed time. Time comes from realtimeSinceStartup, so fades and blinking are not affected
 * by Time.timeScale.
 */
using UnityEngine;

public class HUDPowerupDisplay : MonoBehaviour
{
	private enum State
	{
		HIDDEN = 0,
		FADE_IN,
		IDLE,
		SIGNAL,
		FADE_OUT,
	}
	
	/// <summary>
	/// Seconds between sprite swaps while signalling; re-entering SIGNAL once per period flips the
	/// sprite.
	/// </summary>
	private const float SIGNAL_FREQUENCY  = 0.15f;
	private const float FADEIN_TIME       = 0.1f;
	private const float FADEOUT_TIME      = 0.1f;

	/// <summary>
	/// A signalling icon is still alive, so the manager keeps its row while it blinks.
	/// </summary>
	public bool IsAlive { get { return m_state != State.HIDDEN; } }

	public string m_spriteName       = null;
	public string m_signalSpriteName = null;

	private UISprite       m_sprite        = null;
	private State          m_state         = State.HIDDEN;
	private float          m_timer         = 0.0f;
	private float          m_timerSample   = 0.0f;
	private bool           m_signalState   = false; 
	private PowerupBase    m_boundPowerup  = null;
		
	public void Show(PowerupBase powerup)
	{
		// The powerup is bound before the fade starts because IDLE and SIGNAL read its flags every
		// frame.
		m_boundPowerup = powerup;
		SetState(State.FADE_IN);
	}
	
	public void Hide()
	{
		SetState(State.FADE_OUT);
	}
	
	public void Clear()
	{
		SetState(State.HIDDEN);
	}
	
	public void Signal()
	{
		SetState(State.SIGNAL);
	}
		
	public bool CompareBoundPowerup(PowerupBase powerup)
	{
		return powerup == m_boundPowerup;
	}
	
	public PowerupBase GetBoundPowerup()
	{
		return m_boundPowerup;
	}
	
	private void Awake()
	{
		m_sprite = GetComponent<UISprite>();
		SetState(State.HIDDEN);
	}
	
	private void Update()
	{	
		// Adds the real time since the last sample. SetState resamples, so the first frame after a
		// transition counts only the time since that transition.
		m_timer += Time.realtimeSinceStartup - m_timerSample;		
		m_timerSample = Time.realtimeSinceStartup;

		switch (m_state)
		{
		case State.FADE_IN:
			m_sprite.alpha = Easing.Apply(0.0f, 1.0f, m_timer, FADEIN_TIME, EasingType.LINEAR, 1.0f);
			if (m_timer >= FADEIN_TIME)
			{
				SetState(State.IDLE);
			}
			break;
		case State.IDLE:
			// Reads the powerup bound by Show; this state is only entered from FADE_IN or SIGNAL.
			if (!m_boundPowerup.Active)
			{
				SetState(State.FADE_OUT);
			}
			
			if (m_boundPowerup.Signal)
			{
				SetState(State.SIGNAL);
			}		
			break;
		case State.FADE_OUT:
			m_sprite.alpha = Easing.Apply(1.0f, 0.0f, m_timer, FADEOUT_TIME, EasingType.LINEAR, 1.0f);
			if (m_timer >= FADEIN_TIME)
			{
				SetState(State.HIDDEN);
			}
			break;
		case State.SIGNAL:
			if (!m_boundPowerup.Active)
			{
				SetState(State.FADE_OUT);
				return;
			}
			
			// When signalling stops, the state drops to IDLE and the timer resets to zero, so the
			// period check below cannot fire this frame.
			if (!m_boundPowerup.Signal)
			{
				SetState(State.IDLE);
			}
				
			if (m_timer >= SIGNAL_FREQUENCY)
			{
				// Re-entering SIGNAL toggles m_signalState and resets the timer. With a 0.15 s
				// period the sprite changes every 0.15 s, and a full blink takes 0.3 s.
				SetState(State.SIGNAL);
				return;
			}
			break;
		}
	}
	
	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0.0f;
		m_timerSample = Time.realtimeSinceStartup;

		switch (m_state)
		{
		case State.HIDDEN:
			// Unbinding here makes IsAlive false, which lets the manager reuse this icon's row.
			m_boundPowerup = null;
			m_sprite.spriteName = m_spriteName;
			m_signalState = false;
			m_sprite.alpha = 0.0f;	
			break;
		case State.IDLE:
			m_sprite.spriteName = m_spriteName;	
			break;
		case State.FADE_IN:
			m_sprite.spriteName = m_spriteName;
			m_sprite.alpha = 0.0f;
			break;
		case State.FADE_OUT:
			m_sprite.alpha = 1.0f;
			break;
		case State.SIGNAL:
			m_signalState = !m_signalState;
			m_sprite.spriteName = m_signalState ? m_signalSpriteName : m_spriteName;
			break;
		}
	}
}
