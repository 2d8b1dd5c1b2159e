using UnityEngine;

/// <summary>
/// Fills one level entry with its number, its lock, complete or open look and its stars. A locked
/// level stays clickable, so the screen can report the locked choice.
/// </summary>
public class LevelSelectButton : MonoBehaviour
{
	// Button resource data.
	private const string SPRITE_LOCKED =	"LSelect_Level_Locked";
	private const string SPRITE_UNLOCKED =	"LSelect_Level_Unlocked";
	private const string SPRITE_COMPLETE =	"LSelect_Level_Complete";

	private const int MAX_STARS = 3;

	// Controls.
	private UILabel m_labelNumber = null;
	private UISprite m_spriteBackground = null;
	private UISprite m_spriteLock = null;
	private UISprite[] m_spriteStars = null;

	// Awake.
	private void Awake()
	{
		FindControls();
	}

	// Level data; index is the level's place in its world, from 0.
	public void SetLevelData(LevelData ld, int index)
	{
		FindControls();
		m_labelNumber.text = (index + 1).ToString();

		bool locked = ld.LockState == LevelLockState.LOCKED;
		switch (ld.LockState)
		{
		case LevelLockState.LOCKED:
			m_spriteBackground.spriteName = SPRITE_LOCKED;
			break;
		case LevelLockState.COMPLETE:
			m_spriteBackground.spriteName = SPRITE_COMPLETE;
			break;
		default:
			m_spriteBackground.spriteName = SPRITE_UNLOCKED;
			break;
		}
		// A locked level shows the lock in place of its number.
		m_spriteLock.gameObject.SetActive(locked);
		m_labelNumber.gameObject.SetActive(!locked);

		// Earned stars, 0 to 3.
		for (int i = 0; i < MAX_STARS; ++i)
		{
			m_spriteStars[i].gameObject.SetActive(!locked && i < ld.Stars);
		}
	}

#region Private.
	private void FindControls()
	{
		if (m_labelNumber != null)
			return;
		m_labelNumber = UnityEx.FindComponentInChild<UILabel>(gameObject, "LabelNumber");
		m_spriteBackground = UnityEx.FindComponentInChild<UISprite>(gameObject, "Button/Background");
		m_spriteLock = UnityEx.FindComponentInChild<UISprite>(gameObject, "SpriteLock");
		m_spriteStars = new UISprite[MAX_STARS];
		for (int i = 0; i < MAX_STARS; ++i)
		{
			m_spriteStars[i] = UnityEx.FindComponentInChild<UISprite>(gameObject, "Star" + (i + 1));
		}
	}
#endregion
}
