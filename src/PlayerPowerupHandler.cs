/*
 * Reads the tuning for each timed powerup from JSON or XML settings, then turns collected pickups
 * into running powerup objects. A pickup raised through EventManager either restarts an already
 * active powerup of the same type or creates a new one with the loaded values. In the GAME state,
 * Update advances every active powerup each frame and drops the ones that report inactive. The
 * teleporter is kept apart from that list: while it runs, only it is updated and no new pickups
 * are taken. Enable must run before play, since it creates the list that the handler and Update
 * depend on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using Boomlagoon.JSON;

public class PlayerPowerupHandler : MonoBehaviour {
	/// <summary>
	/// Fallback values, used when a whole settings section or a single key is missing or
	/// unreadable.
	/// </summary>
	private const float DEFAULT_MAGNET_DURATION = 10.0f;
	private const float DEFAULT_MAGNET_POWER = 10.0f;
	private const float DEFAULT_MAGNET_RANGE = 10.0f;
	private const float DEFAULT_MULTIPLIER_VALUE = 1.0f;
	private const float DEFAULT_MULTIPLIER_DURATION = 10.0f;
	private const float DEFAULT_TELEPORTER_DISTANCE = 100.0f;
	private const float DEFAULT_TELEPORTER_SPEED = 100.0f;
	private const float DEFAULT_TIMEWARP_DURATION = 10.0f;
	private const float DEFAULT_TIMEWARP_SPEED = 2.0f;
	private const float DEFAULT_TIMEWARP_SIDESPEED = 2.0f;

	/// <summary>
	/// IDLE before Enable and after Disable; GAME updates the list and accepts pickups;
	/// TELEPORTER_ACTIVE updates only the teleporter.
	/// </summary>
	private enum State {
		IDLE,
		GAME,
		TELEPORTER_ACTIVE
	}
	
	//
	// INTERNAL VARIABLES
	//
	float m_magnetDuration;
	float m_magnetPower;
	float m_magnetRange;
	float m_multiplierValue;
	float m_multiplierDuration;
	float m_teleporterDistance;
	float m_teleporterSpeed;
	float m_timewarpDuration;
	float m_timewarpSpeed;
	float m_timewarpSideSpeed;

	/// <summary>
	/// Null until Enable runs. It holds at most one entry per pickup type, because a repeated
	/// pickup refreshes the existing entry instead of adding another.
	/// </summary>
	List<PowerupBase> m_activePowerups;
	/// <summary>
	/// Replaced by a new instance on each activation, and never added to the active list.
	/// </summary>
	PowerupTeleporter m_teleporterPowerup;
	
	State m_state;

	void Awake() {
		SetState(State.IDLE);
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the static event from calling into a
	/// disabled handler.
	/// </summary>
	void OnEnable() {
		EventManager.OnPickupCollected += HandlePickupCollected;
	}

	void OnDisable() {
		EventManager.OnPickupCollected -= HandlePickupCollected;
	}

	void Update() {
		switch (m_state) {
			case State.GAME:
				// UPDATE ALL ACTIVE POWERUPS BACKWARDS
				for (int i = m_activePowerups.Count - 1; i >= 0; i--) {
					// The loop runs backwards so that RemoveAt(i) shifts only entries already
					// visited; with three entries, removing index 2 still leaves 1 and 0 to
					// update.
					m_activePowerups[i].Update(Time.deltaTime);

					// TEST IF POWERUP EXPIRED
					// REMOVE POWERUP FROM TASK LIST
					if (!m_activePowerups[i].Active) {
						m_activePowerups.RemoveAt(i);
					}
				}
			break;

			// The timed powerups in the list get no updates in this state, so their timers pause
			// until the teleporter ends and the state returns to GAME.
			case State.TELEPORTER_ACTIVE:
				m_teleporterPowerup.Update(Time.deltaTime);
				if (!m_teleporterPowerup.Active) {
					SetState(State.GAME);
				}
			break;
		}
	}
	
	/// <summary>
	/// Any teleporter already running is discarded, and the new one starts with the currently
	/// loaded distance and speed.
	/// </summary>
	public void ActivateTeleporter() {
		m_teleporterPowerup = new PowerupTeleporter(m_teleporterDistance, m_teleporterSpeed);
		SetState(State.TELEPORTER_ACTIVE);
	}
	
	//
	// PUBLIC
	//
	public void Enable() {
		// A new list on each Enable drops any powerups left from an earlier run.
		m_activePowerups = new List<PowerupBase>();
		SetState(State.GAME);
		enabled = true;
	}
	
	public void Disable() {
		// Stays null when Disable is called before any Enable.
		if (m_activePowerups != null) {
			// CLEANUP POWERUPS
			foreach (PowerupBase p in m_activePowerups) {
				// Each powerup gets a chance to end its effect first; the magnet, for example,
				// raises its end event if it is still active.
				p.Cleanup();
			}
			
			// EMPTY LIST
			m_activePowerups.Clear();
		}

		SetState(State.IDLE);
		enabled = false;
	}
	
	/// <summary>
	/// Each key sits in its own try, so a missing or bad key resets only that field to its default.
	/// A missing section gives the whole group its defaults. Numbers are read as double and cast to
	/// float, and the method returns true in every case.
	/// </summary>
	public bool FromJSON(JSONObject json) {
		// INIT MAGNET POWERUP
		JSONObject magnet = json.GetObject("magnet");
		if (magnet == null) {
			m_magnetDuration = DEFAULT_MAGNET_DURATION;
			m_magnetPower = DEFAULT_MAGNET_POWER;
			m_magnetRange = DEFAULT_MAGNET_RANGE;
		}
		else {
			try { m_magnetDuration = (float) magnet.GetNumber("duration"); } catch {
				m_magnetDuration = DEFAULT_MAGNET_DURATION; }
			try { m_magnetPower = (float) magnet.GetNumber("power"); } catch {
				m_magnetPower = DEFAULT_MAGNET_POWER; }
			try { m_magnetRange = (float) magnet.GetNumber("range"); } catch {
				m_magnetRange = DEFAULT_MAGNET_RANGE; }
		}
		
		// INIT MULTIPLIER POWERUP
		JSONObject multiplier = json.GetObject("multiplier");
		if (multiplier == null) {
			m_multiplierDuration = DEFAULT_MULTIPLIER_DURATION;
			m_multiplierValue = DEFAULT_MULTIPLIER_VALUE;
		}
		else {
			try { m_multiplierDuration = (float) multiplier.GetNumber("duration"); } catch {
				m_multiplierDuration = DEFAULT_MULTIPLIER_DURATION; }
			try { m_multiplierValue = (float) multiplier.GetNumber("value"); } catch {
				m_multiplierValue = DEFAULT_MULTIPLIER_VALUE; }
		}
		
		// INIT TELEPORTER POWERUP
		JSONObject teleporter = json.GetObject("teleporter");
		if (teleporter == null) {
			m_teleporterDistance = DEFAULT_TELEPORTER_DISTANCE;
			m_teleporterSpeed = DEFAULT_TELEPORTER_SPEED;
		}
		else {
			try { m_teleporterDistance = (float) teleporter.GetNumber("distance"); } catch {
				m_teleporterDistance = DEFAULT_TELEPORTER_DISTANCE; }
			try { m_teleporterSpeed = (float) teleporter.GetNumber("speed"); } catch {
				m_teleporterSpeed = DEFAULT_TELEPORTER_SPEED; }
		}
		
		// INIT TIMEWARP POWERUP
		JSONObject timewarp = json.GetObject("timewarp");
		if (timewarp == null) {
			m_timewarpDuration = DEFAULT_TIMEWARP_DURATION;
			m_timewarpSpeed = DEFAULT_TIMEWARP_SPEED;
			m_timewarpSideSpeed = DEFAULT_TIMEWARP_SIDESPEED;
		}
		else {
			// The JSON form reads the timewarp speed from "speed", while FromXML reads it from
			// "scale".
			try { m_timewarpSideSpeed = (float) timewarp.GetNumber("side-speed"); } catch {
				m_timewarpSideSpeed = DEFAULT_TIMEWARP_SIDESPEED; }
			try { m_timewarpSpeed = (float) timewarp.GetNumber("speed"); } catch {
				m_timewarpSpeed = DEFAULT_TIMEWARP_SPEED; }
			try { m_timewarpDuration = (float) timewarp.GetNumber("duration"); } catch {
				m_timewarpDuration = DEFAULT_TIMEWARP_DURATION; }
		}
		
		return true;
	}
	
	/// <summary>
	/// Mirrors FromJSON with capitalised element names. XMLParser.GetFloat receives each field's
	/// default, and a missing section assigns all defaults directly.
	/// </summary>
	public bool FromXML(XmlNode xml) {
		// INIT MAGNET POWERUP
		XmlNode m = xml.SelectSingleNode("Magnet"); 
		if (m == null) {
			m_magnetDuration = DEFAULT_MAGNET_DURATION;
			m_magnetPower = DEFAULT_MAGNET_POWER;
			m_magnetRange = DEFAULT_MAGNET_RANGE;
		}
		else {
			// MAX DURATION OF MAGNET IN SECONDS
			XMLParser.GetFloat(m, "duration", out m_magnetDuration, DEFAULT_MAGNET_DURATION);

			// BASE STRENGH OF MAGNET IN UNITS
			XMLParser.GetFloat(m, "power", out m_magnetPower, DEFAULT_MAGNET_POWER);

			// MAX DISTANCE THAT MAGNET PULLS
			XMLParser.GetFloat(m, "range", out m_magnetRange, DEFAULT_MAGNET_RANGE);
		}
		
		// INIT MULTIPLIER POWERUP
		m = xml.SelectSingleNode("Multiplier"); 
		if (m == null) {
			m_multiplierDuration = DEFAULT_MULTIPLIER_DURATION;
			m_multiplierValue = DEFAULT_MULTIPLIER_VALUE;
		}
		else {
			// MAX DURATION OF MULTIPLIER IN SECONDS
			XMLParser.GetFloat(m, "duration", out m_multiplierDuration, DEFAULT_MULTIPLIER_DURATION);

			// MULTIPLIER BONUS FOR DOUBLE GEMS
			XMLParser.GetFloat(m, "value", out m_multiplierValue, DEFAULT_MULTIPLIER_VALUE);
		}
		
		// INIT TELEPORTER POWERUP
		m = xml.SelectSingleNode("Teleporter"); 
		if (m == null) {
			m_teleporterDistance = DEFAULT_TELEPORTER_DISTANCE;
			m_teleporterSpeed = DEFAULT_TELEPORTER_SPEED;
		}
		else {
			// DISTANCE TELEPORTED IN UNITS
			XMLParser.GetFloat(m, "distance", out m_teleporterDistance, DEFAULT_TELEPORTER_DISTANCE);

			// TELEPORT SPEED MODIFIER
			XMLParser.GetFloat(m, "speed", out m_teleporterSpeed, DEFAULT_TELEPORTER_SPEED);
		}
		
		// INIT TIMEWARP POWERUP
		m = xml.SelectSingleNode("Timewarp"); 
		if (m == null) {
			m_timewarpDuration = DEFAULT_TIMEWARP_DURATION;
			m_timewarpSpeed = DEFAULT_TIMEWARP_SPEED;
			m_timewarpSideSpeed = DEFAULT_TIMEWARP_SIDESPEED;
		}
		else {
			// DURATION OF TIMEWARP
			XMLParser.GetFloat(m, "duration", out m_timewarpDuration, DEFAULT_TIMEWARP_DURATION);

			// SPEED MODIFIER OF TIMEWARP
			XMLParser.GetFloat(m, "scale", out m_timewarpSpeed, DEFAULT_TIMEWARP_SPEED);

			// SIDE SPEED OF TIMEWARP
			XMLParser.GetFloat(m, "side-speed", out m_timewarpSideSpeed, DEFAULT_TIMEWARP_SIDESPEED);
		}
		
		return true;
	}
	
	//
	// PRIVATE
	//
	void SetState(State state) {
		m_state = state;
	}
	
	void HandlePickupCollected(PickupBase pickup) {
		// Pickups are ignored while idle or teleporting.
		if (m_state != State.GAME) {
			return;
		}

		// A repeat pickup restarts the active powerup instead of stacking; a magnet that is 7 s
		// into its run goes back to 0 s.
		PowerupBase related = ContainsActivePowerup(pickup.PickupType);
		if (related != null) {
			related.Refresh();
			return;
		}
		
		// CREATE POWERUP IF NEW
		switch (pickup.PickupType) {
			case PickupTypes.MAGNET:
				m_activePowerups.Add(new PowerupMagnet(m_magnetDuration, 
														m_magnetRange, 
														m_magnetPower));
				break;
			case PickupTypes.MULTIPLIER:
				m_activePowerups.Add(new PowerupMultiplier(m_multiplierDuration,
															m_multiplierValue));
				break;
			case PickupTypes.TIMEWARP:
				m_activePowerups.Add(new PowerupTimewarp(m_timewarpDuration,
															m_timewarpSpeed,
															m_timewarpSideSpeed));
				break;
			case PickupTypes.TELEPORTER:
				// The teleporter bypasses the list and switches the state, which also blocks
				// further pickups until it finishes.
				ActivateTeleporter();
				break;
		}
	}

	/// <summary>
	/// A linear scan that returns the first powerup whose RelatedPickup matches, or null when none
	/// does.
	/// </summary>
	PowerupBase ContainsActivePowerup(PickupTypes pickupType) {
		foreach (PowerupBase p in m_activePowerups) {
			if (p.RelatedPickup == pickupType) {
				return p;
			}
		}

		return null;
	}
}
