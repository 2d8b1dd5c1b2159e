/*
 * Runs the timewarp powerup as a one-way chain of states that makes the player giant for a time.
 * The constructor enters SPAWN_EFFECT, which raises the start event. Each Update adds dt to a
 * timer that SetState zeroes, and EASE_IN, ACTIVE and EASE_OUT use it to blend speed, sidestep
 * speed and scale towards the giant values, hold them, and blend them back. DONE raises the end
 * event and clears m_active, after which Update does nothing; Cleanup restores the player if the
 * chain was cut short.
 */
using UnityEngine;

public class PowerupTimewarp : PowerupBase {
	private enum State {
		SPAWN_EFFECT,
		EASE_IN,
		ACTIVE,
		EASE_OUT,
		DONE
	}
	private const float EASE_IN_DURATION	= 0.5f;
    private const float EASE_OUT_DURATION   = 0.25f;
	private const string EFFECT_RESOURCE	= "VFX/TimewarpPickupVFX";

	private float m_duration;
	private float m_speed;
    private float m_sideSpeed;
	private float m_originalSpeed;
    private float m_originalSideSpeed;
	private State m_state;
	private float m_timer;
	private GameEntity m_effect;
    private Player m_player;
    private PlayerMoveSideHandler m_playerMoveHandler;
    private readonly Vector3 BIG_KIZI_SCALE = new Vector3(2, 2, 2);

    public PowerupTimewarp(float duration, float speed, float sideSpeed) {
		m_duration = duration;
		m_speed = speed;
        m_sideSpeed = sideSpeed;
        m_player = Player.m_instance;
        m_playerMoveHandler = m_player.GetComponent<PlayerMoveSideHandler>();
		SetState(State.SPAWN_EFFECT);
	}

	// Public properties
	public override PickupTypes RelatedPickup {
		get { return PickupTypes.TIMEWARP; }
	}
    /// <summary>
    /// True for the whole ease-out and for the last 15% of the active period; with a duration of 10
    /// it turns true once the timer reaches 8.5.
    /// </summary>
    public override bool Signal {
        get {
            // Signal at the end of active duration
            if (m_state == State.EASE_OUT) {
                return true;
            } else if (m_state == State.ACTIVE && m_timer / m_duration >= 0.85f) {
                return true;
            }
            return false;
        }
    }
	// Powerup updates its own state
	public override void Update(float dt) {
        if (!m_active) { return; }

		// Time keeping
		m_timer += dt;

		// State-specific logic
		switch (m_state) {
			case State.SPAWN_EFFECT: {
				// Wait one frame for all collider hits to process before changing state
				SetState(State.EASE_IN);
				break;
			}
			case State.EASE_IN: {
				// Giantify
				float progress = m_timer / EASE_IN_DURATION;
				// Example: 0.25 seconds into the 0.5-second ease gives progress 0.5, a scale of
				// 1.5 and speeds halfway between the original and target values.
				progress = progress > 1.0f ? 1.0f : progress;
                m_player.GiantVelocity = Mathf.Lerp(m_originalSpeed, m_speed, progress);
                m_playerMoveHandler.SidestepVelocity = Mathf.Lerp(m_originalSideSpeed, m_sideSpeed, progress);
                m_player.transform.localScale = Vector3.Lerp(Vector3.one, BIG_KIZI_SCALE, progress);

				// Check for transition condition
				if (progress >= 1.0f) {
					SetState(State.ACTIVE);	
				}
				break;
			}
			case State.ACTIVE: {
				// Check for transition condition
				if (m_timer > m_duration) {
					SetState(State.EASE_OUT);
				}
				break;
			}
			case State.EASE_OUT: {
				// Shrinkify
				float progress = m_timer / EASE_OUT_DURATION;
				progress = progress > 1.0f ? 1.0f : progress;
                // Speed blends to the player's ExpectedVelocity rather than back to the stored
                // original, while sidestep speed returns to its stored original.
                m_player.GiantVelocity = Mathf.Lerp(m_speed, m_player.ExpectedVelocity, progress);
                m_playerMoveHandler.SidestepVelocity = Mathf.Lerp(m_sideSpeed, m_originalSideSpeed, progress);
                m_player.transform.localScale = Vector3.Lerp(BIG_KIZI_SCALE, Vector3.one, progress);

				if (progress >= 1.0f) {
					SetState(State.DONE);
				}
				break;
			}
		}
	}
	private void SetState(State state) {
		// State bookkeeping
		m_timer = 0.0f;
		m_state = state;

		switch (state) {
			case State.SPAWN_EFFECT: {
                EventManager.RaiseTimewarpPowerupStarted(this);
				m_player.IsGiant = true;
				break;
			}
			case State.EASE_IN: {
				// Store original Kizi-values
                m_originalSpeed = m_player.Velocity;
				m_originalSideSpeed = m_playerMoveHandler.SidestepExpectedVelocity;
				break;
			}
			case State.ACTIVE: {
				// The effect is created only on reaching ACTIVE, so m_effect stays null while
				// easing in.
				m_effect = ResourcePool.GetResource(EFFECT_RESOURCE);
				m_effect.transform.localScale = Vector3.one;
				m_effect.transform.parent = Player.m_instance.transform;
				m_effect.transform.localPosition = Vector3.zero;
				break;
			}
			case State.EASE_OUT: {
                m_effect.SetInactive();
				break;
			}
			case State.DONE: {
                EventManager.RaiseTimewarpPowerupEnded(this);
				// Set Kizi back to normal
				m_player.IsGiant = false;

				// Cleanup
				m_effect.SetInactive();
                m_active = false;
				break;
			}
		}
	}
    public override void Refresh() {
        if (!m_active) { return; }

        // Resets the timer of whatever state is current; during ACTIVE this restarts the full
        // duration.
        m_player.IsGiant = true; 
        m_timer = 0.0f;        
    }
    public override void Cleanup() {
        // Reset Kizi (may be left giant or tiny if level aborted during Timewarp)
        if (m_state != State.DONE) {
            m_player.IsGiant = false;
			m_player.transform.localScale = Vector3.one;
            m_player.GiantVelocity = m_player.ExpectedVelocity;
            m_playerMoveHandler.SidestepVelocity = m_playerMoveHandler.SidestepExpectedVelocity;
            EventManager.RaiseTimewarpPowerupEnded(this);
            // The effect is null if the powerup ends before ACTIVE was reached.
            if (m_effect != null) {
                m_effect.SetInactive();
            }
        }
    }
}
