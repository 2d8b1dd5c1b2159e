using UnityEngine;

/// <summary>
/// One HUD goal row: the goal's icon, a label kept on the goal's display string, and a mark shown
/// when the goal completes. The icon blinks while the goal signals it is close to its target.
/// Visibility is kept by alpha, since the HUD is shown and hidden recursively.
/// </summary>
public class HUDObjectiveDisplay : MonoBehaviour
{
	private const float SIGNAL_FREQUENCY = 0.15f;
	private const float SIGNAL_ALPHA = 0.25f;

	// Mark resource data.
	private const string SPRITE_MARK_WIN = "HUD_Objective_Check";
	private const string SPRITE_MARK_LOSE = "HUD_Objective_Cross";

	// Controls.
	private UISprite m_spriteIcon = null;
	private UILabel m_labelProgress = null;
	private UISprite m_spriteMark = null;

	// Bound goal.
	private GoalBase m_goal = null;
	private bool m_completed = false;
	private bool m_subscribed = false;

	// Blink.
	private bool m_signalState = false;
	private float m_timer = 0.0f;
	private float m_timerSample = 0.0f;

	/// <summary>
	/// Positive sprites for win goals, negative ones for lose goals; the mark is a check for a
	/// win goal and a cross for a lose goal.
	/// </summary>
	public void BindGoal(GoalBase goal, bool isWin)
	{
		FindControls();
		Unsubscribe();
		m_goal = goal;
		m_completed = false;
		m_signalState = false;
		m_spriteIcon.spriteName = isWin ? goal.PositiveSprite : goal.NegativeSprite;
		m_spriteMark.spriteName = isWin ? SPRITE_MARK_WIN : SPRITE_MARK_LOSE;
		if (enabled && gameObject.activeInHierarchy)
		{
			Subscribe();
		}
		Refresh();
	}

	public void UnbindGoal()
	{
		Unsubscribe();
		m_goal = null;
	}

	private void Awake()
	{
		FindControls();
	}

	/// <summary>
	/// The HUD is hidden during dialogs, so the subscription follows the object being enabled; a
	/// completion missed while hidden is caught up here.
	/// </summary>
	private void OnEnable()
	{
		if (m_goal == null)
			return;
		Subscribe();
		if (m_goal.Complete)
		{
			m_completed = true;
		}
		m_timerSample = Time.realtimeSinceStartup;
	}

	private void OnDisable()
	{
		Unsubscribe();
	}

	private void OnDestroy()
	{
		Unsubscribe();
	}

	private void Update()
	{
		m_timer += Time.realtimeSinceStartup - m_timerSample;
		m_timerSample = Time.realtimeSinceStartup;

		if (m_goal == null)
			return;

		// Blinking alternates every 0.15 s while the goal signals and is not yet complete.
		if (!m_completed && m_goal.Signal)
		{
			if (m_timer >= SIGNAL_FREQUENCY)
			{
				m_timer = 0.0f;
				m_signalState = !m_signalState;
			}
		}
		else
		{
			m_signalState = false;
			m_timer = 0.0f;
		}
		Refresh();
	}

#region Private.
	private void FindControls()
	{
		if (m_spriteIcon != null)
			return;
		m_spriteIcon = UnityEx.FindComponentInChild<UISprite>(gameObject, "SpriteIcon");
		m_labelProgress = UnityEx.FindComponentInChild<UILabel>(gameObject, "LabelProgress");
		m_spriteMark = UnityEx.FindComponentInChild<UISprite>(gameObject, "SpriteMark");
	}

	private void Refresh()
	{
		// The display string carries NGUI colour markup, shown as it is.
		m_labelProgress.text = m_goal.DisplayString;
		m_spriteIcon.alpha = m_signalState ? SIGNAL_ALPHA : 1.0f;
		m_spriteMark.alpha = m_completed ? 1.0f : 0.0f;
	}

	private void HandleGoalComplete(GoalBase goal)
	{
		if (goal != m_goal)
			return;
		m_completed = true;
		m_signalState = false;
		Refresh();
	}

	private void Subscribe()
	{
		if (m_subscribed)
			return;
		EventManager.OnGoalComplete += HandleGoalComplete;
		m_subscribed = true;
	}

	private void Unsubscribe()
	{
		if (!m_subscribed)
			return;
		EventManager.OnGoalComplete -= HandleGoalComplete;
		m_subscribed = false;
	}
#endregion
}
