/*
 * Groups every UITweener on the same object so they can be reset, disabled and played together,
 * and reports completion by comparing each tween's factor with the end that the last play aimed
 * at.
 */
using UnityEngine;

public class TweenBatch : MonoBehaviour
{
	// Batch completion mode.
	public enum TweenBatchCompletionMode
	{
		ANY,
		ALL
	}
	/// <summary>
	/// ANY reports complete as soon as one tween reaches the target; ALL needs every tween there.
	/// </summary>
	public TweenBatchCompletionMode m_completeMode = TweenBatchCompletionMode.ANY;

	// All the batched tweens.
	private float m_completeValue = 0;
	private UITweener[] m_tweens = null;

	// Is the batch complete?
	public bool Complete
	{
		get
		{
			// An object with no tweens counts as complete at once.
			if (m_tweens.Length <= 0)
				return true;

			switch (m_completeMode)
			{
				case TweenBatchCompletionMode.ALL:
					return GetAllComplete();
				case TweenBatchCompletionMode.ANY:
				default:
					return GetAnyComplete();
			}
		}
	}

	private void Awake ()
	{
		m_tweens = GetComponents<UITweener>();
	}

	// Reset.
	public void Reset()
	{
		if (m_tweens == null)
			return;

		foreach (UITweener tween in m_tweens)
		{
			tween.Reset();
		}
	}

	// Disable all tweens.
	public void DisableAll ()
	{
		if (m_tweens == null)
			return;
		
		foreach (UITweener tween in m_tweens)
		{
			tween.enabled = false;
		}
	}

	// Play forward.
	public void PlayForward()
	{
		if (m_tweens == null)
			return;

		foreach (UITweener tween in m_tweens)
		{
			tween.PlayForward();
		}

		// Sets the target factor Complete checks against; PlayReverse sets 0, and it is also 0
		// before either play is called.
		m_completeValue = 1.0f;
	}
	
	// Play reverse.
	public void PlayReverse()
	{
		if (m_tweens == null)
			return;

		foreach (UITweener tween in m_tweens)
		{
			tween.PlayReverse();
		}

		m_completeValue = 0.0f;
	}

	// Complete mode - all.
	private bool GetAllComplete()
	{
		foreach (UITweener tween in m_tweens)
		{
			// Uses exact float equality, so a tween counts only when its factor lands exactly on
			// the target.
			if (tween.tweenFactor != m_completeValue)
				return false;
		}

		return true;
	}

	// Complete mode - any.
	private bool GetAnyComplete()
	{
		foreach (UITweener tween in m_tweens)
		{
			if (tween.tweenFactor == m_completeValue)
				return true;
		}
		
		return false;
	}
}
