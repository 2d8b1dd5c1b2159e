/*
 * Slides the revive prompt onto the screen and off again while keeping its countdown slider and
 * its count of LIFEORB items current. Show and Hide only choose the ENTER or EXIT state; Update
 * eases the local position over a fixed time in those states, and on timeout it moves on to
 * VISIBLE or OUT, where OUT deactivates the object.
 */
using UnityEngine;

// A dialog shown when the player has died.
public class GameReviveDialog : MonoBehaviour, IDialog
{
	// Durations.
	private const float ENTER_TIME = 0.5f;
	private const float EXIT_TIME = 0.25f;

	// Player.
	private Level m_level = null;
	private Player m_player = null;
	/// <summary>
	/// Local positions: ENTER drops from y 1250 to 700 over 0.5 seconds with a bouncing ease, and
	/// EXIT rises back over 0.25 seconds with a cubic ease-in.
	/// </summary>
	private readonly Vector3 OUT_POSITION = new Vector3(0, 1250, 0);
	private readonly Vector3 IN_POSITION = new Vector3(0, 700, 0);

	// Composition.
	private UILabel m_revivesLabel = null;
	private UISlider m_timeProgress = null;

	// State.
	private enum State
	{
		ENTER,
		VISIBLE,
		EXIT,
		OUT
	}
	private State m_state;
	private float m_timer = 0;
	private float m_timerSample = 0;

	// Start.
	private void Awake()
	{
		m_player = Player.m_instance;
		m_level = FindObjectOfType(typeof(Level)) as Level;
		m_revivesLabel = UnityEx.FindComponentInChild<UILabel>(gameObject, "LabelRevives");
		m_timeProgress = UnityEx.FindComponentInChild<UISlider>(gameObject, "ProgressRevive");
	}

	// Update.
	private void Update()
	{
		// Update timer.
		m_timer += Time.realtimeSinceStartup - m_timerSample;
		m_timerSample = Time.realtimeSinceStartup;

		// Labels.
		m_timeProgress.value = m_level.ReviveTimeout;
		// This label and the slider above are refreshed every frame in every state, not only on
		// entry.
		m_revivesLabel.text = m_player.Inventory.ItemCount(PickupTypes.LIFEORB).ToString();
		
		// Behave.
		switch(m_state)
		{
		case State.ENTER:
			transform.localPosition = Easing.Apply(OUT_POSITION, IN_POSITION, m_timer, ENTER_TIME, EasingType.OUT_BOUNCE);
			// The last eased position is applied before the switch, and VISIBLE has no case here,
			// so the dialog stays where the slide ended.
			if (m_timer >= ENTER_TIME)
			{
				SetState(State.VISIBLE);
			}
			break;
		case State.EXIT:
			transform.localPosition = Easing.Apply(IN_POSITION, OUT_POSITION, m_timer, EXIT_TIME, EasingType.IN_CUBIC);
			if (m_timer >= EXIT_TIME)
			{
				SetState(State.OUT);
			}
			break;
		}
	}

#region Private.
	// Set state.
	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0;
		m_timerSample = Time.realtimeSinceStartup;
		switch (state)
		{
		case State.ENTER:
			// The dialog is put at the slide's start, in the same local units, so the first frame
			// does not jump.
			transform.localPosition = OUT_POSITION;
			m_timeProgress.value = m_level.ReviveTimeout;
			m_revivesLabel.text = m_player.Inventory.ItemCount(PickupTypes.LIFEORB).ToString();
			break;
		case State.EXIT:
			// Exit always starts from the resting position, so a Hide during the entry slide jumps
			// to 700 before rising.
			transform.localPosition = IN_POSITION;
			break;
		case State.OUT:
			NGUITools.SetActive(gameObject, false);
			break;
		}
	}
#endregion

#region IDialog.
	// Show.
	public void Show()
	{
		SetState(State.ENTER);
	}

	// Hide.
	public void Hide()
	{
		SetState(State.EXIT);
	}

	// Visible.
	public bool Visible()
	{
		if (m_state == State.OUT)
			return false;
		return true;
	}
#endregion
}
