/*
 * Plays the end-of-level summary. Show fills up to three objective rows from the level's win goals
 * and then its lose goals, sets the title, the next-level button and the earned stars, and enters
 * ENTER. Update polls the current state's tween or timer, and SetState does each state's entry
 * work, so entering the same state again advances to the next row or star. Rows are revealed one
 * by one, then after a win there is a delay and the stars, and the dialog rests until Hide runs
 * the exit tween and deactivates the object.
 */
using UnityEngine;

// A dialog shown upon game completion.
public class GameEndDialog : MonoBehaviour, IDialog
{
	// Delay before objectives being shown.
	private const float OBJECTIVES_DELAY = 0.25f;

	// Sounds.
	public AudioClip m_soundAppear;
	public AudioClip m_soundDisappear;
	public AudioClip m_soundObjectiveComplete;
	public AudioClip m_soundObjectiveFailed;
	/// <summary>
	/// Indexed in star order, so the first star played uses element 0 and the array needs at least
	/// as many clips as stars can be shown.
	/// </summary>
	public AudioClip[] m_soundObjectiveStar = null;

	// Tweens.
	public UITweener m_enterTween;
	public UITweener m_exitTween;

	// Controls.
	private Level m_level = null;
	private UILabel m_labelTitle = null;
	private UIImageButton m_nextButton = null;
	private LevelObjectiveDisplay[] m_objectiveDisplay = null;
	private UISprite[] m_spriteStars = null;
	private TweenBatch[] m_tweenStars = null;

	// Entry.
	private int m_currentObjectiveEnter = 0;
	private int m_totalObjectiveEnter = 0;

	// Stars.
	private int m_currentStarEnter = 0;
	private int m_totalStarEnter = 0;

	// State.
	private enum State
	{
		ENTER,
		MARK_SUCCESS,
		DELAY,
		MARK_STARS,
		VISIBLE,
		EXIT,
		OUT
	}
	/// <summary>
	/// Defaults to ENTER, the first enum value, so Visible reports true even before Show has run.
	/// </summary>
	private State m_state;
	/// <summary>
	/// Accumulates real seconds since the last sample, so the sequence keeps running while
	/// Time.timeScale is zero.
	/// </summary>
	private float m_timer = 0;
	private float m_timerSample = 0;

	// Awake.
	private void Awake()
	{
		m_level = FindObjectOfType(typeof(Level)) as Level;
		m_labelTitle = UnityEx.FindComponentInChild<UILabel>(gameObject, "LabelLevel");
		m_nextButton = UnityEx.FindComponentInChild<UIImageButton>(gameObject, "ButtonNextLevel");

		m_objectiveDisplay = new LevelObjectiveDisplay[3];
		m_objectiveDisplay[0] = UnityEx.FindComponentInChild<LevelObjectiveDisplay>(gameObject, "Objective1");
		m_objectiveDisplay[1] = UnityEx.FindComponentInChild<LevelObjectiveDisplay>(gameObject, "Objective2");
		m_objectiveDisplay[2] = UnityEx.FindComponentInChild<LevelObjectiveDisplay>(gameObject, "Objective3");

		m_spriteStars = new UISprite[3];
		m_spriteStars[0] = UnityEx.FindComponentInChild<UISprite>(gameObject, "Star1");
		m_spriteStars[1] = UnityEx.FindComponentInChild<UISprite>(gameObject, "Star2");
		m_spriteStars[2] = UnityEx.FindComponentInChild<UISprite>(gameObject, "Star3");

		m_tweenStars = new TweenBatch[3];
		for (int i = 0; i < m_tweenStars.Length; ++i)
		{
			m_tweenStars[i] = m_spriteStars[i].GetComponent<TweenBatch>();
		}
	}

	// Show.
	public void Show()
	{
		// Hide all display objectives.
		foreach(LevelObjectiveDisplay objectiveDisplay in m_objectiveDisplay)
		{
			NGUITools.SetActive(objectiveDisplay.gameObject, false);
		}
		
		// Setup objectives.
		int display = 0;
		// Win goals take rows first and lose goals get what is left, so with two win goals and two
		// lose goals only the first lose goal is shown.
		foreach (GoalBase goal in m_level.WinConditions)
		{
			// Bail if something has gone wrong.
			if (display > 2)
				break;
			
			// Active.
			NGUITools.SetActive(m_objectiveDisplay[display].gameObject, true);

			// Check.
			m_objectiveDisplay[display].SetObjectiveDisplay(goal, true, true);
			if (goal.Complete)
			{
				m_objectiveDisplay[display].Check(true);
			}
			else
			{
				m_objectiveDisplay[display].Check(false);
			}
			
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
			
			// Check.
			m_objectiveDisplay[display].SetObjectiveDisplay(goal, false);
			// A lose condition that is complete means the player failed it, so the check is the
			// opposite of the win loop.
			if (goal.Complete)
			{
				m_objectiveDisplay[display].Check(false);
			}
			else
			{
				m_objectiveDisplay[display].Check(true);
			}

			// Increment.
			++display;
		}
		m_currentObjectiveEnter = 0;
		// Three filled rows give total 4: MARK_SUCCESS entries 1, 2 and 3 animate rows 0 to 2 and
		// the fourth entry moves on; zero rows give total 1 and skip the reveal.
		m_totalObjectiveEnter = display + 1;

		// Level graphic.
		m_labelTitle.text = m_level.LevelName;

		// Next button.
		if (m_level.Conclusion == LevelConclusion.WIN ||
		    WorldManager.GetLevelDataByPath(m_level.LevelPath).LockState == LevelLockState.COMPLETE)
		{
			// The next level is offered after a win, or when the saved level data already marks
			// this level COMPLETE.
			m_nextButton.isEnabled = true;
		}
		else
		{
			m_nextButton.isEnabled = false;
		}

		// Reset stars.
		m_currentStarEnter = 0;
		// Same plus-one scheme as the rows: two badges give total 3, so stars 0 and 1 play and the
		// third entry goes to VISIBLE.
		m_totalStarEnter = m_level.Badges + 1;
		for (int i = 0; i < m_tweenStars.Length; ++i)
		{
			m_tweenStars[i].Reset();
		}

		// Show stars.
		ShowStars(m_level.Badges);

		// Set entry state.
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
		m_timer += Time.realtimeSinceStartup - m_timerSample;
		m_timerSample = Time.realtimeSinceStartup;

		switch (m_state)
		{
		case State.ENTER:
			if (m_enterTween.tweenFactor >= 1.0f)
			{
				SetState(State.MARK_SUCCESS);
			}
			break;
		case State.MARK_SUCCESS:
			// Entering MARK_SUCCESS again bumps the counter and starts the next row, so this waits
			// until the current row's result tween has stopped.
			if (!m_objectiveDisplay[m_currentObjectiveEnter - 1].ResultTweenActive)
			{
				SetState(State.MARK_SUCCESS);
			}
			break;
		case State.DELAY:
			// DELAY is reached only after a win, so stars never play after a loss.
			if (m_timer >= OBJECTIVES_DELAY)
			{
				SetState(State.MARK_STARS);
			}
			break;
		case State.MARK_STARS:
			if (m_tweenStars[m_currentStarEnter - 1].Complete)
			{
				SetState(State.MARK_STARS);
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
	// Stars.
	private void ShowStars(int stars)
	{
		// Hide stars.
		for(int i = 0; i < 3; i++)
		{
			NGUITools.SetActive(m_spriteStars[i].gameObject, false);
		}

		//Show earned stars.
		for(int i = 0; i < stars && i < 3; i++)
		{
			NGUITools.SetActive(m_spriteStars[i].gameObject, true);
			
			// Tween in.
			m_tweenStars[i].Reset();
			// Disabling the tweens after the reset holds each earned star at its start pose until
			// MARK_STARS plays it forward.
			m_tweenStars[i].DisableAll();
		}
	}

	// Set state.
	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0;
		m_timerSample = Time.realtimeSinceStartup;
		switch (state)
		{
		case State.ENTER:
			m_enterTween.Reset();
			m_enterTween.PlayForward();
			NGUITools.PlaySound(m_soundAppear);
			break;
		case State.MARK_SUCCESS:
			m_currentObjectiveEnter++;
			// On the final step SetState recurses into DELAY or VISIBLE, so Update never indexes a
			// row past the filled ones.
			if(m_currentObjectiveEnter >= m_totalObjectiveEnter)
			{
				if (m_level.Conclusion == LevelConclusion.WIN)
				{
					SetState(State.DELAY);
				}
				else
				{
					SetState(State.VISIBLE);
				}
			}
			else
			{
				m_objectiveDisplay[m_currentObjectiveEnter - 1].TweenCheck();
				if(m_objectiveDisplay[m_currentObjectiveEnter - 1].CheckStatus)
				{
					NGUITools.PlaySound(m_soundObjectiveComplete);
				}
				else
				{
					NGUITools.PlaySound(m_soundObjectiveFailed);
				}
			}
			break;
		case State.MARK_STARS:
			m_currentStarEnter++;
			if(m_currentStarEnter >= m_totalStarEnter)
			{
				SetState(State.VISIBLE);
			}
			else
			{	
				m_tweenStars[m_currentStarEnter - 1].PlayForward();
				NGUITools.PlaySound(m_soundObjectiveStar[m_currentStarEnter - 1]);
			}
			break;
		case State.EXIT:
			m_exitTween.Reset();
			m_exitTween.PlayForward();
			NGUITools.PlaySound(m_soundDisappear);
			break;
		case State.OUT:
			NGUITools.SetActive(gameObject, false);
			break;
		}
	}
#endregion
}
