/*
 * A base powerup with an active flag and no-op behaviours, plus a magnet that times itself and
 * reports its pull centre each frame through EventManager. The magnet raises its start event on
 * construction and its end event either when it expires or during cleanup while still active.
 */
using UnityEngine;

public class PowerupBase {
	protected bool	m_active;

	public PowerupBase() {
		m_active = true;
	}
	
	public virtual bool Active {
		get {
			return m_active;
		}
	}
	
	public virtual PickupTypes RelatedPickup {
		get {
			return PickupTypes.GENERIC;
		}
	}

	/// <summary>
	/// Defaults to false; the magnet turns it true near the end of its run.
	/// </summary>
	public virtual bool Signal {
		get {
			return false;
		}
	}

	//
	// REQUIRED BEHAVIOURS
	//		
	public virtual void Update(float dt) {
		if (!m_active) {
			return;
		}
	}

	public virtual void Cleanup() {
	}

	public virtual void Refresh() {
	}
}

public class PowerupMagnet : PowerupBase {
	Player m_player;
	float m_duration;
	float m_distance;
	float m_pullSpeed;

	float m_timer;

	public PowerupMagnet(float duration,
						 float distance,
						 float pullspeed) {
		m_player = Player.m_instance;
		m_timer = 0.0f;
		m_duration = duration;
		m_distance = distance;
		m_pullSpeed = pullspeed;

		// RAISE EVENT
		EventManager.RaiseMagnetPowerupStarted(this);
	}

	//
	// MAGNET PULL INFO
	//
	public float PullDistance { get { return m_distance; } }
	public float PullSpeed { get { return m_pullSpeed; } }
	public override bool Signal  {
		get {
			// True from 85% of the duration onward; with a 10 s duration, that is from 8.5 s.
			if ((m_timer / m_duration) >= 0.85f) {
				return true;
			}

			return false;
		}
	}
	public override PickupTypes RelatedPickup  {
		get {
			return PickupTypes.MAGNET;
		}
	}

	public override void Update(float dt) {
		if (!m_active) {
			return;
		}
		
		base.Update(dt);
		
		// While running, each call also sends a pull centre placed one frame ahead of the player
		// along forward, using the player's Velocity.
		m_timer += dt;
		
		// POWERUP CHECK
		// IF POWERUP HAS EXPIRED, END UPDATE
		if (m_timer > m_duration) {
			m_active = false;
			EventManager.RaiseMagnetPowerupEnded(this);
			return;
		}

		// UPDATE TO RECENTER MAGNET
		EventManager.RaiseMagnetPullUpdated(this, 
											m_player.transform.position + 
											Vector3.forward * m_player.Velocity * Time.deltaTime);
	}

	public override void Refresh() {
		if (!m_active) {
			return;
		}

		// Only a magnet that is still running can be restarted; an expired one stays inactive.
		m_timer = 0.0f;
	}
	
	public override void Cleanup() {
		base.Cleanup();
		
		// The check stops the end event from being raised twice for a magnet that has already
		// expired.
		if (m_active) {
			EventManager.RaiseMagnetPowerupEnded(this);
		}
	}
}
