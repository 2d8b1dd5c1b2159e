using UnityEngine;

public class PowerupMultiplier : PowerupBase {
	private float m_duration; // How long the powerup lasts in the interval [0, m_duration]
	private float m_value; // Value related to the multiplier; semantics can be defined per scenario
	private float m_timer; // Powerup timer

    public PowerupMultiplier(float duration, float val) {
		m_timer = 0.0f;
		m_duration = duration;
		m_value = val;
        EventManager.RaiseMultiplierPowerupStarted(this);
    }

	// Public properties
	public float Value {
		get { return m_value; }
	}
	/// <summary>
	/// True once the timer reaches 85% of the duration, e.g. 8.5 s into a 10 s powerup; a zero
	/// duration gives NaN at time zero, so it stays false until time passes.
	/// </summary>
	public override bool Signal {
		get {
			if (m_timer / m_duration >= 0.85f) {
				return true;
			}
			return false;
		}
	}
	public override PickupTypes RelatedPickup {
		get { return PickupTypes.MULTIPLIER; }
	}
	// Powerup updates its own state
	public override void Update(float dt) {
		if (!m_active) { return; }
		base.Update(dt);

		// Update timer
		m_timer += dt;
		// The strict comparison lets the timer sit exactly at the duration for one more frame
		// before the end event is raised.
		if (m_timer > m_duration) {
			m_active = false;
            EventManager.RaiseMultiplierPowerupEnded(this);
			return;
		}
	}
	/// <summary>
	/// Restarts the full duration without raising a second start event; does nothing once the
	/// powerup has ended.
	/// </summary>
	public override void Refresh() {
		if (!m_active) { return; }
		m_timer = 0.0f;
	}
	public override void Cleanup() {
		// Ends only if still active, so the end event is raised once.
		if (m_active) {
			EventManager.RaiseMultiplierPowerupEnded(this);
		}
	}
}
