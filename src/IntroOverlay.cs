using UnityEngine;

/// <summary>
/// Full-screen black overlay over the level (a UISprite on the same object). It covers the level
/// until the level is initialized, Hide clears it at once, and FadeIn darkens it to black for the
/// win exit and the lose darkening. Timed in real time, like the screens' overlays, so it still
/// fades while the game's local time scale is 0.
/// </summary>
public class IntroOverlay : MonoBehaviour
{
	/// <summary>
	/// Shorter than the level's OUTRO_TO_OBJECTIVES wait (0.3 s), so the screen is fully black
	/// before the level completes.
	/// </summary>
	private const float FADE_IN_TIME = 0.25f;

	private enum State
	{
		SHOWN,
		HIDDEN,
		FADE_IN,
	}

	// The overlay colours are black; only the alpha changes.
	private readonly Color COLOR_OPAQUE = new Color(0f, 0f, 0f, 1f);
	private readonly Color COLOR_TRANSPARENT = new Color(0f, 0f, 0f, 0f);

	private UISprite m_overlay;
	private State m_state;
	private float m_timer;
	private float m_timerSample;


	void Awake()
	{
		m_overlay = GetComponent<UISprite>();

		// Covers the level until it is initialized.
		SetState(State.SHOWN);
	}

	void Update()
	{
		m_timer += Time.realtimeSinceStartup - m_timerSample;
		m_timerSample = Time.realtimeSinceStartup;

		switch (m_state)
		{
			case State.FADE_IN:
				{
					float fadeFactor = Mathf.Clamp01(m_timer / FADE_IN_TIME);
					m_overlay.color = Color.Lerp(COLOR_TRANSPARENT, COLOR_OPAQUE, fadeFactor);
					if (fadeFactor == 1f)
					{
						SetState(State.SHOWN);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Clears the overlay at once.
	/// </summary>
	public void Hide()
	{
		SetState(State.HIDDEN);
	}

	/// <summary>
	/// Fades the overlay from clear to black over FADE_IN_TIME seconds of real time. An overlay
	/// that is already black or already fading is left as it is, so it does not flash clear.
	/// </summary>
	public void FadeIn()
	{
		if (m_state != State.HIDDEN) return;

		SetState(State.FADE_IN);
	}

	private void SetState(State state)
	{
		m_state = state;
		// A new sample makes the timer count from zero in the new state.
		m_timerSample = Time.realtimeSinceStartup;
		m_timer = 0f;

		switch (state)
		{
			case State.SHOWN:
				m_overlay.color = COLOR_OPAQUE;
				break;

			case State.HIDDEN:
				m_overlay.color = COLOR_TRANSPARENT;
				break;

			case State.FADE_IN:
				m_overlay.color = COLOR_TRANSPARENT;
				break;
		}
	}
}
