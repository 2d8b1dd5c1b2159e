/*
 * Places a blob shadow under a target transform and hides it or shows it in step with player
 * animation events. On a "fall" clip, it stays hidden for half a second, then snaps to the
 * platform below and grows from zero scale. Once that growth ends, it follows the target onto the
 * platform every frame. UpdateShadow is not a Unity message, so some other caller has to run it
 * each frame.
 */
using UnityEngine;

public class PlayerShadow : MonoBehaviour {
	private const float LANDING_DURATION = 1.0f;
	private const float LANDING_SHADOW_SHOW_TIME = 0.5f;

	enum State {
		LANDING_WAIT,
		LANDING_SHOW,
		ACTIVE,
		INACTIVE
	}
	
	public Transform m_target;

	Renderer m_renderer;

	/// <summary>
	/// Starts at the enum default, LANDING_WAIT, because Awake sets only the timer.
	/// </summary>
	State m_state;
	float m_timer;

	void Awake() {
		// REFRENCES
		m_renderer = GetComponentInChildren<Renderer>();

		m_timer = 0.0f;
	}

	void OnEnable() {
		EventManager.OnLevelSelected += HandleLevelSelected;
		EventManager.OnPlayerAnimationEnterEnded += HandlePlayerAnimationEnterEnded;
		EventManager.OnPlayerAnimationStarted += HandlePlayerAnimationStarted;
	}

	void OnDisable() {
		EventManager.OnLevelSelected -= HandleLevelSelected;
		EventManager.OnPlayerAnimationEnterEnded -= HandlePlayerAnimationEnterEnded;
		EventManager.OnPlayerAnimationStarted -= HandlePlayerAnimationStarted;
	}

	/// <summary>
	/// Nothing happens in INACTIVE apart from the timer advancing.
	/// </summary>
	public void UpdateShadow() {
		m_timer += Time.deltaTime;

		switch (m_state) {
			case State.ACTIVE:
				// SNAP TO PLATFORM BELOW
				RaycastHit hit;
				Ray ray = new Ray(m_target.transform.position + transform.up * 3.0f, -transform.up);
				if (Physics.Raycast(ray, out hit, 100.0f, 1<<LayerMask.NameToLayer("Platform"))) {
					// The ray starts 3 units above the target and reaches 100 units down. The
					// small lift keeps the shadow just above the platform surface.
					transform.position = hit.point + Vector3.up * 0.001f;
				}
			break;

			case State.LANDING_WAIT:
				if (m_timer > LANDING_SHADOW_SHOW_TIME) {
					SetState(State.LANDING_SHOW);
				}
			break;

			case State.LANDING_SHOW:
				// The endpoints are zero and unit scale over the show time. The position is not
				// re-snapped here, so the shadow stays where SetState put it until the state
				// becomes ACTIVE.
				transform.localScale = Easing.Apply(Vector3.zero, Vector3.one, m_timer, 
													LANDING_SHADOW_SHOW_TIME, 
													EasingType.LINEAR, 1.0f);
				if (m_timer > LANDING_SHADOW_SHOW_TIME) {
					SetState(State.ACTIVE);
				}
			break;
		}
	}

	void HandleLevelSelected(string levelId) {
		SetState(State.INACTIVE);
	}

	void HandlePlayerAnimationEnterEnded() {
		SetState(State.ACTIVE);
	}

	void HandlePlayerAnimationStarted(string clip) {
		// Clip names other than "up" and "fall" leave the state unchanged.
		if (clip == "up") {
			SetState(State.INACTIVE);
		}
		else if (clip == "fall") {
			SetState(State.LANDING_WAIT);
		}
	}

	void SetState(State state) {
		m_state = state;
		m_timer = 0.0f;

		switch (state) {
			case State.ACTIVE:
				transform.localScale = Vector3.one;
				m_renderer.enabled = true;
				break;

			case State.INACTIVE:
				m_renderer.enabled = false;
				break;

			case State.LANDING_WAIT:
				m_renderer.enabled = false;
				break;

			case State.LANDING_SHOW:
				// SNAP TO PLATFORM BELOW
				RaycastHit hit;
				// The shadow snaps once on entering this state, so it appears under the landing
				// point before it starts to grow.
				Ray ray = new Ray(m_target.transform.position + transform.up * 3.0f, -transform.up);
				if (Physics.Raycast(ray, out hit, 100.0f, 1<<LayerMask.NameToLayer("Platform"))) {
					transform.position = hit.point + Vector3.up * 0.001f;
				}

				transform.localScale = Vector3.zero;
				m_renderer.enabled = true;
			break;
		}
	}
}
