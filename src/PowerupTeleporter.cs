using UnityEngine;

/// <summary>
/// Lifts the player to a fixed height, carries them forward a set distance, then ends on leaving
/// the move phase.
/// </summary>
public class PowerupTeleporter : PowerupBase {
	private enum State {
		RISE,	// Player goes into anti-gravity teleporter mode
		MOVE,	// Player moves in anti-gravity mode to a fixed distance
		FALL
	};
	/// <summary>
	/// Compared against world y, while the rise itself translates in the player's local space.
	/// </summary>
	private const float APEX_POINT			= 2.2f;		// The y-coordinate to which the player rises
	private const float RISE_SPEED			= 5.0f;		// Rate at which the player rises to the apex point
	private const string EFFECT_RESOURCE	= "VFX/TeleporterPickupVFX";
	private float m_distance;
	private float m_speed;
	private float m_translated;
	private Player m_player;
	private State m_state;

	public PowerupTeleporter(float distance, float speed) {
        m_distance = distance;
        m_speed = speed;
		m_player = Player.m_instance;
		m_translated = 0.0f;
        EventManager.RaiseTeleporterPowerupStarted(this);
		SetState(State.RISE);
	}

	// Public properties
	public float DistanceTravelled {
		get { return m_translated; }
	}
	public override PickupTypes RelatedPickup {
		get { return PickupTypes.TELEPORTER; }
	}
	// Powerup updates its own state
	public override void Update(float dt) {
        if (!m_active) { return; }
		// State-specific logic
		switch (m_state) {
			case State.RISE: {
				// Player rises to apex point
				m_player.transform.Translate(Vector3.up * RISE_SPEED * dt);

				// Check for player reaching apex point
				if (m_player.transform.position.y >= APEX_POINT) {
					// Snaps to the apex so an overshoot from a large frame step does not leave the
					// player above it.
					m_player.transform.position = new Vector3(m_player.transform.position.x, APEX_POINT, m_player.transform.position.z);
					SetState(State.MOVE);
				}
				break;
			}
			case State.MOVE: {
				// Player moves at configured speed in the anti-gravity mode
				float displacement = m_speed * dt;
				m_player.transform.Translate(Vector3.forward * displacement);
				// Counts local-space forward movement, so the distance is measured along the
				// player's own facing.
				m_translated += displacement;

				// Check for teleport distance
				if (m_translated > m_distance) {
					m_active = false;
                    EventManager.RaiseTeleporterPowerupEnded(this);
					// Only the event is raised at this point; nothing in this class handles the
					// fall, and Update returns early once inactive.
					SetState(State.FALL);
				}
				break;
			}
		}
	}

	// Place-holder function to wrap effect spawning
	private void SetState(State state) {
		m_state = state;
		switch (m_state) {
			case State.RISE: {
				// The effect is parented to the player so it follows the rise and the move without
				// per-frame repositioning.
				GameEntity effect = ResourcePool.GetResource(EFFECT_RESOURCE);
				effect.transform.position = m_player.transform.position;
				effect.transform.parent = m_player.transform;
				break;
			}
		}
	}
}
