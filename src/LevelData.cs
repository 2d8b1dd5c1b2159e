/*
 * Holds one level's id, name, path, lock state and star count, filled in from a JSON or XML
 * description or set through plain properties.
 */
using UnityEngine;
using System.Xml;

public class LevelData {
	private string m_levelId;
	private string m_levelName;
	private string m_levelPath;
	private LevelLockState m_lockState;
    private int m_stars;

	public LevelData() {}
	public LevelData(string id) {
		m_levelId = id;
	}
	// Properties
	public string LevelId {
		get { return m_levelId; }
		set { m_levelId = value; }
	}
	public string LevelName {
		get { return m_levelName; }
		set { m_levelName = value; }
	}
	public string LevelPath {
		get { return m_levelPath; }
		set { m_levelPath = value; }
	}
	public LevelLockState LockState {
		get { return m_lockState; }
		set { m_lockState = value; }
	}
    public int Stars {
        get { return m_stars; }
        set { m_stars = value; }
    }
	// Level loads
	public bool FromJSON(Boomlagoon.JSON.JSONObject json) {
		// Level name
		try {
			m_levelName = json.GetString("name");
		} catch {
			// Any exception while reading "name" is reported as a failed load.
			return false;
		}
		return true;
	}
	public bool FromXML(XmlNode xml) {
		// Extract level name from XML data
		XmlNode levelData = xml.SelectSingleNode("Level");
		// Fails without a Level child node or an id on it; a missing name falls back to
		// "UNDEFINED", and every level parsed from XML starts locked.
		if (levelData == null) { return false; }
		if (!XMLParser.GetString(levelData, "id", out m_levelId)) { return false; }
		XMLParser.GetString(levelData, "name", out m_levelName, "UNDEFINED");
		m_lockState = LevelLockState.LOCKED;

		return true;
	}
}
