/*
 * Pauses the game to show a tutorial prompt and resumes it when the player performs the prompted
 * action. A trigger event names the action. If the player is already doing it, the prompt is
 * skipped; otherwise the activated event is raised and the game is tutorial-paused. While the
 * prompt is active, input events are ignored until the matching action arrives.
 */
using UnityEngine;

public class TutorialHandler : MonoBehaviour {
    private enum State {
		IDLE,
        TUTORIAL_ACTIVE
	}

    private InputAction m_dismissAction;
    private PlayerJumpHandler m_jumpHandler;
    private PlayerMoveSideHandler m_moveHandler;
    private State m_state;

    private void Awake() {
        m_jumpHandler = FindObjectOfType(typeof(PlayerJumpHandler)) as PlayerJumpHandler;
        m_moveHandler = FindObjectOfType(typeof(PlayerMoveSideHandler)) as PlayerMoveSideHandler;
    }
    private void OnEnable() {
        EventManager.OnTutorialTriggered += HandleTutorialTriggered;
        EventManager.OnInputEvent += HandleInputEvent;
    }
    private void OnDisable() {
        EventManager.OnTutorialTriggered -= HandleTutorialTriggered;
        EventManager.OnInputEvent -= HandleInputEvent;
    }
    #region EventManager callbacks
    private void HandleTutorialTriggered(InputAction dismissAction) {
        // Stored even when the prompt is skipped; it is checked only while the state is
        // TUTORIAL_ACTIVE.
        m_dismissAction = dismissAction;
        switch (dismissAction) {
            case InputAction.JUMP: {
                if (m_jumpHandler.Jumping || m_jumpHandler.Airborne) {
                    return;
                }
                break;
            }
            case InputAction.SLIDE: {
                if (m_jumpHandler.Sliding) {
                    return;
                }
                break;
            }
            case InputAction.LEFT: {
                // A direction below 0 counts as already moving left, and above 0 as already moving
                // right.
                if (m_moveHandler.Direction < 0) {
                    return;
                }
                break;
            }
            case InputAction.RIGHT: {
                if (m_moveHandler.Direction > 0) {
                    return;
                }
                break;
            }
        }
        EventManager.RaiseTutorialActivated(dismissAction);
        SetState(State.TUTORIAL_ACTIVE);
    }
    private void HandleInputEvent(InputAction inputAction) {
        if (m_state != State.TUTORIAL_ACTIVE) { return; }

        // Dismiss the tutorial when performing a demanded action
        if (inputAction == m_dismissAction) {
            SetState(State.IDLE);
            EventManager.RaiseTutorialDismissed();
            Game.ResumeGame();
            // Re-raised so the action still takes effect; the state is already IDLE, so this
            // handler ignores the repeat instead of looping.
            EventManager.RaiseInputEvent(inputAction);
        }
    }
    #endregion
    private void SetState(State state) {
        m_state = state;
        switch (state) {
            case State.TUTORIAL_ACTIVE: {
                Game.TutorialPauseGame();
                break;
            }
        }
    }
}
