/*
 * Tracks a run's score and gem count by listening to static EventManager events from the moment
 * the object is constructed. Each coin pickup adds the configured gem value times the current
 * value multiplier, and each multiplier powerup raises and then lowers that multiplier. Loading
 * settings from JSON or XML sets the base values and resets the run.
 */
using Boomlagoon.JSON;
using System.Xml;
using UnityEngine;

public class PlayerScore {
	private const float DEFAULT_GEM_SCORE_VALUE = 1.0f;
	private const float DEFAULT_GEM_VALUE_MULTIPLIER = 1.0f;
	
	float m_runScore;
	int m_gemsCollected;
	/// <summary>
	/// Gems counted per coin: 1 normally and 2 while a multiplier powerup runs.
	/// </summary>
	int m_gemCountMultiplier;

	float m_gemScoreValue;
	float m_gemValueMultiplier;
	float m_baseGemValueMultiplier;

	public PlayerScore() {
		EventManager.OnPickupCollected += HandlePickupCollected;
		EventManager.OnMultiplierPowerupStarted += HandleMultiplierPowerupStarted;
		EventManager.OnMultiplierPowerupEnded += HandleMultiplierPowerupEnded;
	}

	public int Score {
		get {
			return Mathf.RoundToInt(m_runScore);
		}
	}

	public int Multiplier {
		get {
			return Mathf.RoundToInt(m_gemValueMultiplier);
		}
	}
	
	public int GemsCollected {
		get {
			return m_gemsCollected;
		}
	}

	public void Reset() {
		m_runScore = 0.0f;
		m_gemsCollected = 0;
		// The value multiplier is left as it is here; only ResetRunScore restores it to its base.
		m_gemCountMultiplier = 1;
	}
	
	void HandleMultiplierPowerupEnded(PowerupMultiplier multiplier) {
		m_gemCountMultiplier = 1;
		// Subtracts the same Value that was added when the powerup started, so a start/end pair
		// leaves the multiplier where it began.
		m_gemValueMultiplier -= multiplier.Value;
	}

	void HandleMultiplierPowerupStarted(PowerupMultiplier multiplier) {
		// With a base of 1 and a powerup Value of 1, the multiplier becomes 2 and each coin counts
		// as two gems.
		m_gemCountMultiplier = 2;
		m_gemValueMultiplier += multiplier.Value;
	}

	void HandlePickupCollected(PickupBase pickup) {
		switch (pickup.PickupType) {
			case PickupTypes.COIN:
				m_gemsCollected += m_gemCountMultiplier;
				// With a gem value of 1 and a multiplier of 2, each coin adds 2; Score rounds the
				// float total to the nearest integer.
				m_runScore += m_gemScoreValue * m_gemValueMultiplier;
				break;
		}
	}

	void ResetRunScore() {
		m_runScore = 0.0f;
		// Runs after each settings load, so a newly read base multiplier takes effect at once.
		m_gemValueMultiplier = m_baseGemValueMultiplier;
		m_gemsCollected = 0;
	}
	
	public bool FromJSON(JSONObject json) {
		// SCORE SETTINGS
		JSONObject gemSettings = json.GetObject("gems");
		if (gemSettings == null) {
			m_gemScoreValue = DEFAULT_GEM_SCORE_VALUE;
			m_baseGemValueMultiplier = DEFAULT_GEM_VALUE_MULTIPLIER;
		}
		else {
			// GEM SCORE HANDLING
			try {
				m_gemScoreValue = (float) gemSettings.GetNumber("value");
			}
			catch {
				m_gemScoreValue = DEFAULT_GEM_SCORE_VALUE;
			}

			// GEM VALUE MULTIPLIER HANDLING
			try {
				m_baseGemValueMultiplier = (float) gemSettings.GetNumber("multiplier");
			}
			catch {
				m_baseGemValueMultiplier = DEFAULT_GEM_VALUE_MULTIPLIER;
			}
		}
		ResetRunScore();
		return true;
	}
	
	public bool FromXML(XmlNode xml) {
		// SCORE SETTINGS
		XmlNode scoreSettings = xml.SelectSingleNode("Gems");
		
		// GEM SCORE HANDLING
		XMLParser.GetFloat(scoreSettings, "value", 
						   out m_gemScoreValue, DEFAULT_GEM_SCORE_VALUE);
		
		// GEM VALUE MULTIPLIER HANDLING
		XMLParser.GetFloat(scoreSettings, "multiplier", 
						   out m_baseGemValueMultiplier, DEFAULT_GEM_VALUE_MULTIPLIER);

		ResetRunScore();
		return true;
	}
}
