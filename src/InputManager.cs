/*
 * Turns arrow keys, swipes and double taps into input notifications, raising at most one per frame
 * through EventManager, and keeps one instance alive across scene loads.
 */
using UnityEngine;

public class InputManager : MonoBehaviour 
{
	private static InputManager m_instance = null;
	
	/// <summary>
	/// All four swipe fields must be assigned, because Update reads them every frame without a null
	/// check.
	/// </summary>
	public SwipeGesture m_swipeLeft = null;
	public SwipeGesture m_swipeRight = null;
	public SwipeGesture m_swipeUp = null;
	public SwipeGesture m_swipeDown = null;

    /// <summary>
    /// Returns the InputManager instance
    /// </summary>
    /// <value>The instance.</value>
    public static InputManager Instance
    {
        get
        {
            return m_instance;
        }
    }
    
    /// <summary>
	/// Awake is called before Start. It is used to initialize the 
	/// script instance
	/// </summary>
	void Awake()
	{
		if (m_instance != null)
		{
            DestroyImmediate(this);
           
			return;
		}
		m_instance = this;
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// The else-if chain gives left, right, up, down and then double tap priority in that order, so
	/// a frame with several inputs reports only the first one.
	/// </summary>
	void Update()
	{
		// Process keyboard and swipe input
		if (Input.GetKeyDown(KeyCode.LeftArrow) || m_swipeLeft.Detected)
		{
			EventManager.RaiseInputEvent(InputAction.LEFT);
			// Reset forces every swipe into its invalid state, so a held swipe stops reporting
			// Detected and is not raised again on later frames.
			ResetInput();
		}
		else if (Input.GetKeyDown(KeyCode.RightArrow) || m_swipeRight.Detected)
		{
			EventManager.RaiseInputEvent(InputAction.RIGHT);
			ResetInput();
		}
		else if (Input.GetKeyDown(KeyCode.UpArrow) || m_swipeUp.Detected)
		{
			EventManager.RaiseInputEvent(InputAction.JUMP);
			ResetInput();
		}
		else if (Input.GetKeyDown(KeyCode.DownArrow) || m_swipeDown.Detected)
		{
			EventManager.RaiseInputEvent(InputAction.SLIDE);
			ResetInput();
		}
		else if (TapGesture.Tap == TapGesture.TapMode.DOUBLE_TAP)
		{
			EventManager.RaiseInputEvent(InputAction.ACTIVATE);
		}
	}

	private void ResetInput()
	{
		m_swipeLeft.Reset();
		m_swipeRight.Reset();
		m_swipeUp.Reset();
		m_swipeDown.Reset();
	}
}
