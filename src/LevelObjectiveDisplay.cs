using UnityEngine;

/// <summary>
/// One objective row of the briefing and results dialogs: the goal's icon (and secondary icon),
/// its text, and a result mark (check or cross) that TweenCheck reveals. The entry tween sits on
/// this object, the result tween on the SpriteResult child; a tween runs while it is enabled.
/// </summary>
public class LevelObjectiveDisplay : MonoBehaviour
{
	// Result mark resource data.
	private const string SPRITE_RESULT_PASSED =	"Objective_Check";
	private const string SPRITE_RESULT_FAILED =	"Objective_Cross";

	// Text resource data: achieved progress, then the target.
	private const string STRING_PROGRESS =		"{0} / {1}";

	// Controls.
	private UISprite m_spriteIcon = null;
	private UISprite m_spriteSecondaryIcon = null;
	private UILabel m_labelObjective = null;
	private UISprite m_spriteResult = null;
	private UITweener m_entryTween = null;
	private UITweener m_resultTween = null;

	// Result kept by Check, shown by TweenCheck.
	private bool m_checkStatus = false;

	public bool CheckStatus { get { return m_checkStatus; } }
	public bool TweenActive { get { return m_entryTween != null && m_entryTween.enabled; } }
	public bool ResultTweenActive { get { return m_resultTween != null && m_resultTween.enabled; } }

	// Awake.
	private void Awake()
	{
		FindControls();
	}

	/// <summary>
	/// Shows the goal's icon and text. Positive sprites for win goals, negative ones for lose goals.
	/// With showProgress the text is the achieved progress against the target ("120 / 500"), as the
	/// results list it for win goals; otherwise it is the target alone.
	/// </summary>
	public void SetObjectiveDisplay(GoalBase goal, bool isWin, bool showProgress = false)
	{
		FindControls();
		m_spriteIcon.spriteName = isWin ? goal.PositiveSprite : goal.NegativeSprite;

		// The secondary icon only exists for goals with a second attribute, such as the action
		// of an interaction goal.
		if (goal.HasSecondaryAttribute)
		{
			m_spriteSecondaryIcon.gameObject.SetActive(true);
			m_spriteSecondaryIcon.spriteName = isWin ? goal.PositiveSecondarySprite : goal.NegativeSecondarySprite;
		}
		else
		{
			m_spriteSecondaryIcon.gameObject.SetActive(false);
		}

		if (showProgress)
		{
			m_labelObjective.text = string.Format(STRING_PROGRESS, goal.ProgressString, goal.TargetString);
		}
		else
		{
			m_labelObjective.text = goal.TargetString;
		}
	}

	// Clears the result and hides the mark.
	public void Uncheck()
	{
		FindControls();
		m_checkStatus = false;
		HideResult();
	}

	// Keeps the result without showing it; TweenCheck shows it.
	public void Check(bool passed)
	{
		FindControls();
		m_checkStatus = passed;
		HideResult();
	}

	// Shows the kept result and plays the result tween.
	public void TweenCheck()
	{
		FindControls();
		m_spriteResult.spriteName = m_checkStatus ? SPRITE_RESULT_PASSED : SPRITE_RESULT_FAILED;
		m_spriteResult.gameObject.SetActive(true);
		if (m_resultTween != null)
		{
			m_resultTween.Reset();
			m_resultTween.PlayForward();
		}
	}

	// Plays the entry tween from its start.
	public void Tween()
	{
		FindControls();
		if (m_entryTween != null)
		{
			m_entryTween.Reset();
			m_entryTween.PlayForward();
		}
	}

	// Puts both tweens back at their start, stopped.
	public void ResetTweener()
	{
		FindControls();
		StopAtStart(m_entryTween);
		StopAtStart(m_resultTween);
	}

#region Private.
	// The dialogs may call in before this object has ever been active, so controls are found on
	// first use as well as in Awake.
	private void FindControls()
	{
		if (m_spriteIcon != null)
			return;
		m_spriteIcon = UnityEx.FindComponentInChild<UISprite>(gameObject, "SpriteIcon");
		m_spriteSecondaryIcon = UnityEx.FindComponentInChild<UISprite>(gameObject, "SpriteSecondaryIcon");
		m_labelObjective = UnityEx.FindComponentInChild<UILabel>(gameObject, "LabelObjective");
		m_spriteResult = UnityEx.FindComponentInChild<UISprite>(gameObject, "SpriteResult");
		m_entryTween = GetComponent<UITweener>();
		m_resultTween = m_spriteResult.GetComponent<UITweener>();
	}

	private void HideResult()
	{
		StopAtStart(m_resultTween);
		m_spriteResult.gameObject.SetActive(false);
	}

	private static void StopAtStart(UITweener tween)
	{
		if (tween == null)
			return;
		tween.Reset();
		tween.enabled = false;
	}
#endregion
}
