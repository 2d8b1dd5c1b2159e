using UnityEngine;

/// <summary>
/// Vertical state machine for the player: JUMPING rises under gravity, AIRBORNE falls, GROUNDED and
/// SLIDING follow the platform below; every transition goes through SetState so timers and events
/// stay consistent.
/// </summary>
public class PlayerJumpHandler : MonoBehaviour {

	enum State {
		IDLE,
		AIRBORNE,
		JUMPING,
		GROUNDED,
		SLIDING
	}

	float m_characterHeight;
	float m_characterLength;

	float m_gravity;
	float m_jumpImpulse;
	float m_dropImpulse;

	bool m_slideQueued;

	Collider m_groundObject;
	
	float m_jumpVelocity;
	float m_timer;

	State m_state;

	float m_slideTime;

	bool m_queuedJumpReport;

	Player m_player;

	public bool Airborne {
		get {
			return (m_state == State.AIRBORNE);
		}	
	}

	public bool Jumping {
		get {
			return (m_state == State.JUMPING);
		}
	}

	public bool Sliding {
		get {
			return (m_state == State.SLIDING);
		}
	}


	public float Height {
		get {
			return m_characterHeight;
		}
		set {
			m_characterHeight = value;
		}
	}

	public float Length {
		get {
			return m_characterLength;
		}
		set {
			m_characterLength = value;
		}
	}

	public float Gravity {
		get {
			return m_gravity;
		}
		set {
			m_gravity = value;
		}
	}

	public float JumpImpulse {
		get {
			return m_jumpImpulse;
		}
		set {
			m_jumpImpulse = value;
		}
	}

	public float DropImpulse {
		get {
			return m_dropImpulse;
		}
		set {
			m_dropImpulse = value;
		}
	}
	
	public float SlideDuration {
		get {
			return m_slideTime;
		}
		set {
			m_slideTime = value;
		}
	}

	public CollideableBase GroundObject {
		get {
			if (m_groundObject == null) {
				return null;
			}
			else {
				return m_groundObject.GetComponent<CollideableBase>();
			}
		}
	}

	void Start() {
		m_player = Player.m_instance;
	}

	void Update() {

		// Reset to zero by every SetState, so it measures time spent in the current state only;
		// SLIDING compares it against the slide duration.
		m_timer += Time.deltaTime;
		
		// BOUNDARY CHECK
		if (transform.position.y < 0.0f) {
			// Clamps the player so it never ends a frame below y = 0, even when no platform is
			// found to land on.
			transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
		}

		switch (m_state) {
			// PLAYER IS JUMPING OR STILL MOVING UP
			case State.JUMPING:
				UpdateJumpVelocity();

				// ALIGN TO GROUND
				AlignToGround();

				// CHECK IF JUMP IS COMPLETE
				if (m_jumpVelocity <= 0.0f) {
					// START FALLING
					SetState(State.AIRBORNE);
				}
			break;

			// PLAYER IS MOVING DOWN
			case State.AIRBORNE:
				UpdateJumpVelocity();
				
				// ALIGN TO GROUND
				AlignToGround();
			break;

			// PLAYER IS ON GROUND, SLIDING
			case State.SLIDING:
				// ALIGN TO GROUND
				AlignToGround();

				// CHECK IF SLIDE IS COMPLETE
				if (m_timer > m_slideTime) {
					// END SLIDE
					SetState(State.GROUNDED);
				}
			break;

			// PLAYER IS ON GROUND, NOT SLIDING
			case State.GROUNDED:
				// ALIGN TO GROUND
				AlignToGround();
			break;
		}
	}

	public void Jump () {
		// A giant player never jumps, launches or slides; these calls are ignored.
		if (m_player.IsGiant) {
			return;
		}

		if (m_state == State.GROUNDED || m_state == State.SLIDING) {
			// BEGIN JUMP			
			m_jumpVelocity = m_jumpImpulse;
			// The JUMP action is reported only on landing in SetState(GROUNDED); this flag carries
			// the jump across the flight.
			m_queuedJumpReport = true;
			EventManager.RaisePlayerJumpStarted(m_player);
			SetState(State.JUMPING);
		}
	}

	/// <summary>
	/// Unlike Jump, this works from any state, including mid-air, and sets the velocity outright
	/// instead of adding to it.
	/// </summary>
	public void Launch(float impulse) {
		if (m_player.IsGiant) {
			return;
		}
		
		m_jumpVelocity = impulse;

		EventManager.RaisePlayerPerformedAction(m_player, PlayerCharacterActions.LAUNCH);
		SetState(State.JUMPING);
	}
	
	public void Slide() {
		if (m_player.IsGiant) {
			return;
		}

		if (m_state == State.GROUNDED) {
			// START SLIDE
			SetState(State.SLIDING);
		}
		// AIRBORNE AND NOT ALREADY SLIDING/FALLING, REDUCE VERTICAL SPEED
		else if (m_state == State.AIRBORNE && !m_slideQueued) {
			// The flag limits the drop to one per flight and makes the landing start a slide
			// instead of going straight to ground.
			m_slideQueued = true;
			m_jumpVelocity -= m_dropImpulse;
		}
		// WHILE JUMPING, CANCEL VERTICAL THRUST AND REVERT TO REGULAR JUMP
		else if (m_state == State.JUMPING) {
			EventManager.RaisePlayerPerformedAction(m_player, 
													PlayerCharacterActions.DROP);
			m_slideQueued = true;
			m_jumpVelocity -= m_dropImpulse;
			// SetState(AIRBORNE) does not clear m_slideQueued, so the flag set just above survives
			// and the landing becomes a slide.
			SetState(State.AIRBORNE);
		}
	}

	public bool IsAlignedPlatform(Collider other) {
		// EXACT MATCH
		if (other == m_groundObject) {
			return true;
		}

		// CLOSEST PLATFORM
		Ray ray = new Ray(transform.position + transform.up * m_characterHeight,
						  -transform.up);
		RaycastHit hit;
		// Casts down from head height with 5% extra reach, so a platform counts when its top is at
		// or just below the feet.
		if (other.Raycast(ray, out hit, m_characterHeight * 1.05f)) {
			return true;
		}
		
		// NO PLATFORM FOUND FOR ALIGNMENT
		return false;
	}

	public void Enable() {
		enabled = true;
		SetState(State.AIRBORNE);
	}
	
	public void Disable() {
		SetState(State.IDLE);
		enabled = false;
	}

	public void Reset() {
		m_queuedJumpReport = false;
		SetState(State.GROUNDED);
	}

	void AlignToGround() {

		RaycastHit hitInfo;
		// Starts 1.5 heights up and reaches 1.55 heights, so ground up to 0.05 heights below the
		// feet is still snapped to; with height 2 the ray starts 3 up and reaches 3.1. While
		// jumping it reaches the feet only, so the ground just left does not pull the rise back.
		if (Physics.Raycast(transform.position + transform.up * m_characterHeight * 1.5f, 
							-transform.up, out hitInfo, m_characterHeight * (m_state == State.JUMPING ? 1.5f : 1.55f), 
							1 << LayerMask.NameToLayer("Platform"))) {
			// Snapping to the hit point also lifts the player onto a step that rises above the
			// feet.
			transform.position = hitInfo.point;

			// STOP ANY DOWNWARD VELOCITY ON GROUND
			if (m_jumpVelocity < 0.0f) {
				m_jumpVelocity = 0.0f;
			}

			CollideableBase newGround = null;

			// The ground-changed event and trampoline check run only when the collider under the
			// player changes.
			if (hitInfo.collider != m_groundObject) {
				m_groundObject = hitInfo.collider;
				
				// HANDLE LANDING ON TRAMPOLINE
				newGround = GroundObject;
				if (newGround != null && newGround.Type == CollideableType.OBJECT_TRAMPOLINE &&
					m_jumpVelocity > 0.0f) {
					m_jumpVelocity = 0.0f;
					m_player.TrampolineCrash(newGround);
					return;
				}

				// RAISE EVENT
				EventManager.RaisePlayerGroundChanged(m_player, hitInfo.collider.GetComponent<CollideableBase>());
			}

			// Non-null only on the frame the ground changed, so Landed fires once per new
			// platform.
			if (newGround != null) {
				newGround.Landed(m_player);
			}
			
			// IF PLAYER WAS AIRBORNE, IT IS LANDING
			if (m_state == State.AIRBORNE) {
				// DID PLAYER SLIDE DURING FLIGHT?
				if (m_slideQueued) {
					SetState(State.SLIDING);
				}
				else {
					SetState(State.GROUNDED);
				}
			}
		}
		// NO GROUND FOUND TO ALIGN TO
		else {
			// While rising, having no ground below is expected and must not cut the jump into a
			// fall.
			if (m_state == State.JUMPING) {
				return;
			}
			
			if (m_state != State.AIRBORNE) {
				SetState(State.AIRBORNE);
			}
		}
	}

	void UpdateJumpVelocity() {

		m_jumpVelocity += m_gravity * Time.deltaTime;
		// Gravity is expected to be negative; the velocity is applied along the player's own up
		// axis.
		transform.Translate(transform.up * m_jumpVelocity * Time.deltaTime);
	}

	void SetState(State state) {
		// Exit handling runs before the new state is stored, so it sees the state being left.
		OnStateExit(m_state);

		m_timer = 0.0f;
		m_state = state;
		
		switch (state) {
			case State.SLIDING:
				// NOTIFY EVENT MANAGER OF SLIDE
				EventManager.RaisePlayerPerformedAction(m_player, 
														PlayerCharacterActions.SLIDE);
			break;

			case State.AIRBORNE:
				// NOTIFY EVENT MANAGER OF AIRBORNE
				EventManager.RaisePlayerAirborne(m_player);
			break;

			case State.JUMPING:
				// NOTIFY EVENT MANAGER OF AIRBORNE
				EventManager.RaisePlayerAirborne(m_player);
				// A fresh jump clears any drop requested during an earlier flight.
				m_slideQueued = false;
			break;

			case State.GROUNDED:
				CollideableBase ground = GroundObject;
				EventManager.RaisePlayerLanded(m_player, ground);
				
				// DID WE JUST LAND FROM A JUMP
				if (m_queuedJumpReport) {
					EventManager.RaisePlayerPerformedAction(m_player, PlayerCharacterActions.JUMP);
					m_queuedJumpReport = false;
				}

				// CALL GROUND LANDED EVENT
				if (ground != null) {
					// This can run in the same frame as the Landed call inside AlignToGround, so a
					// new platform may be told twice.
					ground.Landed(m_player);
				}
			break;
		}
	}

	void OnStateExit(State state) {
		switch (state) {
			case State.SLIDING:
				// Leaving a slide, whether by timeout or by jumping, clears the drop flag.
				m_slideQueued = false;
			break;
		}
	}
}
