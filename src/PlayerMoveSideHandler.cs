using UnityEngine;

/// <summary>
/// Moves the player between three fixed lanes along x and undoes a step that hits an obstacle.
/// </summary>
public class PlayerMoveSideHandler : MonoBehaviour {
	
	const float INITIAL_STEP_SIZE = 0.5f;
	
	enum State {
		MOVE_LEFT,
		MOVE_RIGHT,
		IDLE
	}
	
	/// <summary>
	/// Lane x positions; index 1 is the middle lane, where Reset puts the player.
	/// </summary>
	float[] m_lanes = new float[3] {-1.0f, 0.0f, 1.0f};
	int m_currentLane = 1;

	
	float m_moveTarget;
	
	float m_moveVelocity;
	float m_targetMoveVelocity;

	float m_timer;

	State m_state;

	Player m_player;
	
	public float SidestepVelocity {
		get {
			return m_moveVelocity;
		}
		set {
			m_moveVelocity = value;
		}
	}
	
	public float SidestepExpectedVelocity {
		get {
			return m_targetMoveVelocity;
		}
		set {
			m_targetMoveVelocity = value;
		}
	}

	public int Direction {
		get {
			switch (m_state) {
				case State.MOVE_LEFT:
					return -1;
				case State.MOVE_RIGHT:
					return 1;
				default:
					return 0;
			}
		}
	}

	void Start() {
		m_player = Player.m_instance;

		SetState(State.IDLE);
	}
	
	void Update () {

		m_timer += Time.deltaTime;

		switch (m_state) {
			case State.MOVE_LEFT:
				Vector3 moveLeftAmount = transform.right * (-m_moveVelocity) * Time.deltaTime;
				
				// CHECK FOR SIDE COLLISION
				CollideableBase leftCollideable;
				// Each frame the ray covers exactly this frame's step, so nothing can be passed
				// through between frames.
				if (TestSideCollision(moveLeftAmount, out leftCollideable) && leftCollideable != null) {
					// CHECK IF COLLECTIBLE
					if (leftCollideable.m_isCollectible) {
						leftCollideable.Collided(m_player);
					}
					// CHECK IF CRUSHABLE
					else if (leftCollideable.m_isCrushable && m_player.IsGiant) {
						leftCollideable.Crushed(m_player);
					}
					else {
						// A blocking obstacle sends the player back toward the lane it came from.
						MoveRight();
					}
					// Returning skips this frame's translation even when the hit was collected or
					// crushed.
					return;
				}
				
				// MOVE PLAYER LEFT BY VELOCITY
				transform.Translate(moveLeftAmount);
				// COMPARE TARGET AND CURRENT POSITION
				if (transform.position.x <= m_moveTarget) {
					// Clamps onto the lane position so overshooting by a large step leaves no
					// drift.
					transform.position = new Vector3(m_moveTarget, transform.position.y, transform.position.z);
					SetState(State.IDLE);
				}
			break;
			
			case State.MOVE_RIGHT:
				Vector3 moveRightAmount = transform.right * (m_moveVelocity) * Time.deltaTime;
				
				// CHECK FOR SIDE COLLISION
				CollideableBase rightCollideable;
				if (TestSideCollision(moveRightAmount, out rightCollideable) && rightCollideable != null) {
					// CHECK IF COLLECTIBLE
					if (rightCollideable.m_isCollectible) {
						rightCollideable.Collided(m_player);
					}
					// CHECK IF CRUSHABLE
					else if (rightCollideable.m_isCrushable && m_player.IsGiant) {
						rightCollideable.Crushed(m_player);
					}
					else {
						MoveLeft();
					}
					return;
				}
				
				// MOVE PLAYER RIGHT BY VELOCITY
				transform.Translate(moveRightAmount);
				// COMPARE TARGET AND CURRENT POSITION
				if (transform.position.x >= m_moveTarget) {
					transform.position = new Vector3(m_moveTarget, transform.position.y, transform.position.z);
					SetState(State.IDLE);
				}
			break;
		}
	}
	
	public void Enable() {
		SetState(State.IDLE);

		enabled = true;
	}
	
	public void Disable() {
		enabled = false;
	}
	
	/// <summary>
	/// Only the lane index is reset; position and state are left as they are.
	/// </summary>
	public void Reset() {
		m_currentLane = 1;
	}

	public void MoveLeft() {
		// Index 0 is the left edge; further presses are ignored.
		if (m_currentLane <= 0) {
			return;
		}

		SetState(State.MOVE_LEFT);
	}
	
	public void MoveRight() {
		// With 3 lanes, index 2 is the right edge and there is no move beyond it.
		if (m_currentLane > m_lanes.Length - 2) {
			return;
		}
		
		SetState(State.MOVE_RIGHT);
	}
	
	bool TestSideCollision(Vector3 d, out CollideableBase collideable) {
		collideable = null;

		// Raised 0.15 above the feet so the ray does not run along the platform surface.
		Vector3 origin = transform.position + transform.up * 0.15f;

		Debug.DrawRay(origin, d, Color.green);
		RaycastHit hit;
		if (Physics.Raycast(origin, d.normalized, 
				out hit, d.magnitude, 
				1 << LayerMask.NameToLayer("Collideable") | 1<<LayerMask.NameToLayer("Platform"))) {	
			collideable = hit.collider.GetComponent<CollideableBase>();
			return true;
		}

		return false;
	}

	void SetState(State state) {
		bool isInitialStep = false;
		// Only a move started from standing still checks the half-unit ahead; reversing mid-move
		// does not.
		if (m_state == State.IDLE) {
			isInitialStep = true;
		}

		m_timer = 0.0f;
		m_state = state;

		switch (state) {
			case State.MOVE_LEFT:
				// UPDATE CURRENT LANE
				m_currentLane -= 1;
				m_moveTarget = m_lanes[m_currentLane];

				// NOTIFY EVENT MANAGER OF MOVEMENT
				EventManager.RaisePlayerPerformedAction(m_player, 
														PlayerCharacterActions.MOVE_LEFT);

				// IF MOVEMENT IS INITIAL, TEST IF PATH IS BLOCKED
				if (isInitialStep) {
					Vector3 m = (-transform.right) * INITIAL_STEP_SIZE;

					CollideableBase c;
					if (TestSideCollision(m, out c) && c != null) {
						// IF OBJECT IS COLLECTIBLE, CALL COLLECTED AND RETURN
						if (c.m_isCollectible) {
							c.Collided(m_player);
							return;
						}
						// IF OBJECT IS CRUSHABLE AND PLAYER IS GIANT, CRUSH OBJECT & MOVE PLAYER
						else if (c.m_isCrushable && m_player.IsGiant) {
							c.Crushed(m_player);
							return;
						}
						// OBJECT IS NOT COLLECTIBLE OR CRUSHABLE, DO NOT MOVE
						else {
							// The lane index goes back to the lane not left, and the runner stays
							// there without a second, opposite action.
							m_currentLane += 1;
							SetState(State.IDLE);
						}
					}
				}
			break;

			case State.MOVE_RIGHT:
				// UPDATE CURRENT LANE
				m_currentLane += 1;
				m_moveTarget = m_lanes[m_currentLane];

				// NOTIFY EVENT MANAGER OF MOVEMENT
				EventManager.RaisePlayerPerformedAction(m_player, 
														PlayerCharacterActions.MOVE_RIGHT);
								
				// IF MOVEMENT IS INITIAL, TEST IF PATH IS BLOCKED
				if (isInitialStep) {
					Vector3 m = transform.right * INITIAL_STEP_SIZE;
					
					CollideableBase c;
					if (TestSideCollision(m, out c) && c != null) {
						// IF OBJECT IS COLLECTIBLE, CALL COLLECTED AND RETURN
						if (c.m_isCollectible) {
							c.Collided(m_player);
							return;
						}
						// IF OBJECT IS CRUSHABLE AND PLAYER IS GIANT, CRUSH OBJECT & MOVE PLAYER
						else if (c.m_isCrushable && m_player.IsGiant) {
							c.Crushed(m_player);
							return;
						}
						// OBJECT IS NOT COLLECTIBLE OR CRUSHABLE, DO NOT MOVE
						else {
							m_currentLane -= 1;
							SetState(State.IDLE);
						}
					}
				}
			break;
		}
	}
}
