/*
 * Shows a level's objectives before play. Show resets and fills up to three rows with the win
 * goals and then the lose goals, all unchecked, and starts ENTER. After the enter tween ends the
 * dialog waits half a second, then reveals one row at a time with a sound, each row waiting for
 * the previous row's tween to stop. It rests in VISIBLE until Hide runs the exit tween and
 * deactivates the object.
 */
using UnityEngine;

// A dialog shown at the start of a level detailing the game objectives.
public class GameObjectivesDialog : MonoBehaviour, IDialog
{
	// Delay upon entering display.
	private const float ENTER_WAIT_TIME = 0.5f;

	// Sounds.
	public AudioClip m_soundAppear;
	public AudioClip m_soundDisappear;
	public AudioClip m_soundObjectiveAppear;

	// Tweens.
	public UITweener m_enterTween;
	public UITweener m_exitTween;

	// Entry objectives.
	private int m_currentObjectiveEnter = 0;
	/// <summary>
	/// One-based: the row at current minus one is the one tweening, and the reveal stops when
	/// current reaches total.
	/// </summary>
	private int m_totalObjectiveEnter = 0;

	// Associated level.
	private Level m_level = null;
	
	// Controls.
	private LevelObjectiveDisplay[] m_objectiveDisplay = null;
	private UILabel m_labelTitle = null;
	
	// State.
	private enum State
	{
		ENTER,
		ENTER_WAIT,
		ENTER_OBJECTIVE,
		VISIBLE,
		EXIT,
		OUT
	}
	/// <summary>
	/// Defaults to ENTER, so Visible is true before Show runs.
	/// </summary>
	private State m_state;
	/// <summary>
	/// Counts real seconds, so the wait and reveal proceed even while Time.timeScale is zero.
	/// </summary>
	private float m_timer = 0;
	private float m_timerSample = 0;
	
	// Start.
	private void Awake()
	{
		m_level = FindObjectOfType(typeof(Level)) as Level;
		m_labelTitle = UnityEx.FindComponentInChild<UILabel>(gameObject, "LabelLevel");
		m_objectiveDisplay = new LevelObjectiveDisplay[3];
		m_objectiveDisplay[0] = UnityEx.FindComponentInChild<LevelObjectiveDisplay>(gameObject, "Objective1");
		m_objectiveDisplay[1] = UnityEx.FindComponentInChild<LevelObjectiveDisplay>(gameObject, "Objective2");
		m_objectiveDisplay[2] = UnityEx.FindComponentInChild<LevelObjectiveDisplay>(gameObject, "Objective3");
	}

	// Show.
	public void Show()
	{
		// Hide all display objectives.
		foreach(LevelObjectiveDisplay objectiveDisplay in m_objectiveDisplay)
		{
			NGUITools.SetActive(objectiveDisplay.gameObject, false);
		}
		for(int i = 0; i < 3; ++i)
		{
			// Every row's tweener is reset, hidden rows included, so each row starts the reveal
			// from its initial state on every Show.
			m_objectiveDisplay[i].ResetTweener();
		}

		// Setup objectives.
		int display = 0;
		foreach (GoalBase goal in m_level.WinConditions)
		{
			// Bail if something has gone wrong.
			if (display > 2)
				break;

			// Active.
			NGUITools.SetActive(m_objectiveDisplay[display].gameObject, true);

			// Uncheck.
			m_objectiveDisplay[display].SetObjectiveDisplay(goal, true);
			m_objectiveDisplay[display].Uncheck();

			// Increment.
			++display;
		}
		foreach (GoalBase goal in m_level.LoseConditions)
		{
			// Bail if something has gone wrong.
			if (display > 2)
				break;

			// Active.
			NGUITools.SetActive(m_objectiveDisplay[display].gameObject, true);

			// Uncheck.
			m_objectiveDisplay[display].SetObjectiveDisplay(goal, false);
			m_objectiveDisplay[display].Uncheck();

			// Increment.
			++display;
		}
		m_currentObjectiveEnter = 0;
		// Two win goals and one lose goal give display 3 and total 4; ENTER_OBJECTIVE entries 1 to
		// 3 tween rows 0 to 2, and the fourth goes to VISIBLE.
		m_totalObjectiveEnter = display + 1;
		
		// Level graphic.
		m_labelTitle.text = m_level.LevelName;

		// Entry.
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

	// Update.
	private void Update()
	{
		// Update timer.
		m_timer += Time.realtimeSinceStartup - m_timerSample;
		m_timerSample = Time.realtimeSinceStartup;
		
		// Behave.
		switch(m_state)
		{
		case State.ENTER:
			if (m_enterTween.tweenFactor >= 1.0f)
			{
				SetState(State.ENTER_WAIT);
			}
			break;
		case State.ENTER_WAIT:
			if(m_timer >= ENTER_WAIT_TIME)
			{
				SetState(State.ENTER_OBJECTIVE);
			}
			break;
		case State.ENTER_OBJECTIVE:
			// Entering ENTER_OBJECTIVE again advances the counter, so the next row starts only
			// once this row's tween has stopped.
			if(m_objectiveDisplay[m_currentObjectiveEnter - 1].TweenActive == false)
			{
				SetState(State.ENTER_OBJECTIVE);
			}
			break;
		case State.EXIT:
			if (m_exitTween.tweenFactor >= 1.0f)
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
		switch(state)
		{
		case State.ENTER:
			m_enterTween.Reset();
			m_enterTween.PlayForward();
			NGUITools.PlaySound(m_soundAppear);
			break;
		case State.EXIT:
			m_exitTween.Reset();
			m_exitTween.PlayForward();
			NGUITools.PlaySound(m_soundDisappear);
			break;
		case State.ENTER_OBJECTIVE:
			m_currentObjectiveEnter++;
			// Switching to VISIBLE on the last step keeps Update from indexing past the filled
			// rows.
			if(m_currentObjectiveEnter >= m_totalObjectiveEnter)
			{
				SetState(State.VISIBLE);
			}
			else
			{
				m_objectiveDisplay[m_currentObjectiveEnter - 1].Tween();
				NGUITools.PlaySound(m_soundObjectiveAppear);
			}
			break;
		case State.OUT:
			NGUITools.SetActive(gameObject, false);
			break;
		}
	}
#endregion
}
