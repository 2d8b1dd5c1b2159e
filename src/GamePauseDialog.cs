using UnityEngine;

// A dialog shown when the game is paused.
public class GamePauseDialog : MonoBehaviour, IDialog
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	// Show.
	public void Show()
	{
	}

	// Hide.
	public void Hide()
	{
		// Show does nothing, so this dialog appears only when its object is activated elsewhere.
		NGUITools.SetActive(gameObject, false);
	}

	// Visible.
	public bool Visible()
	{
		// Always reports visible, even after Hide.
		return true;
	}
}
