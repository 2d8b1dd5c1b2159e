/*
 * Shows hint overlays for player input. Awake finds nine child overlays by name and hides them,
 * SetTutorial turns on the arrow or double-tap overlay for an input action, and Show and Hide both
 * hide all of them.
 */
using UnityEngine;

// A dialog used for game tutorials.
public class GameTutorialDialog : MonoBehaviour, IDialog
{
	private Transform m_tutorialSwipeDown;
	private Transform m_tutorialSwipeUp;
	private Transform m_tutorialSwipeLeft;
	private Transform m_tutorialSwipeRight;
	private Transform m_tutorialArrowDown;
	private Transform m_tutorialArrowUp;
	private Transform m_tutorialArrowLeft;
	private Transform m_tutorialArrowRight;
	private Transform m_tutorialDoubleTap;

	private void Awake()
	{
		// Each child must exist under these exact names, because DeactivateAll uses every one of
		// them without a null check.
		m_tutorialSwipeDown = transform.FindChild("TutorialSwipeDown");
		m_tutorialSwipeUp = transform.FindChild("TutorialSwipeUp");
		m_tutorialSwipeLeft = transform.FindChild("TutorialSwipeLeft");
		m_tutorialSwipeRight = transform.FindChild("TutorialSwipeRight");
		m_tutorialArrowDown = transform.FindChild("TutorialArrowDown");
		m_tutorialArrowUp = transform.FindChild("TutorialArrowUp");
		m_tutorialArrowLeft = transform.FindChild("TutorialArrowLeft");
		m_tutorialArrowRight = transform.FindChild("TutorialArrowRight");
		m_tutorialDoubleTap = transform.FindChild("TutorialDoubleTap");
		
		DeactivateAll();
	}
	
	public void SetTutorial(InputAction tutorialAction)
	{		
		// Only the arrows and the double-tap overlay are shown here, and actions without a case
		// show nothing. Nothing is hidden either, so overlays add up across calls until Show, Hide
		// or DeactivateAll runs.
		switch(tutorialAction)
		{
			case InputAction.ACTIVATE:
				m_tutorialDoubleTap.gameObject.SetActive(true);
				break;
			
			case InputAction.LEFT:
				m_tutorialArrowLeft.gameObject.SetActive(true);
	        	break;
			
			case InputAction.RIGHT:
				m_tutorialArrowRight.gameObject.SetActive(true);
				break;
			
			case InputAction.JUMP:
				m_tutorialArrowUp.gameObject.SetActive(true);
				break;
			
			case InputAction.SLIDE:
				m_tutorialArrowDown.gameObject.SetActive(true);
				break;
		}
	}
	
	public void Show()
	{
		// Show reveals nothing itself; an overlay appears only after SetTutorial.
		DeactivateAll();
	}
	
	public void Hide()
	{
		DeactivateAll();
	}
	
	public bool Visible()
	{
		return true;
	}
	
	private void DeactivateAll()
	{
		// The swipe overlays are only ever switched off in this class.
		m_tutorialDoubleTap.gameObject.SetActive(false);
		m_tutorialSwipeDown.gameObject.SetActive(false);
		m_tutorialSwipeLeft.gameObject.SetActive(false);
		m_tutorialSwipeRight.gameObject.SetActive(false);
		m_tutorialSwipeUp.gameObject.SetActive(false);
		m_tutorialArrowDown.gameObject.SetActive(false);
		m_tutorialArrowUp.gameObject.SetActive(false);
		m_tutorialArrowLeft.gameObject.SetActive(false);
		m_tutorialArrowRight.gameObject.SetActive(false);
	}
}
