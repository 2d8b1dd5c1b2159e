using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// One world of the remote config: its display texts, store product, lock flag and its levels in
/// play order. Lock states and stars are set by WorldManager.
/// </summary>
public class WorldData {
	private string m_worldId;
	private string m_worldName;
	private string m_worldDescription;
	private string m_imageResource;
	private bool m_forSale;
	private string m_product;
	private bool m_locked;
	private List<LevelData> m_levels = new List<LevelData>();

	public WorldData() {}

	// Properties
	public string WorldId {
		get { return m_worldId; }
	}
	/// <summary>
	/// May hold a literal backslash-n; the screens turn it into a line break.
	/// </summary>
	public string WorldName {
		get { return m_worldName; }
	}
	public string WorldDescription {
		get { return m_worldDescription; }
	}
	/// <summary>
	/// Sprite name of the world picture on the world select button.
	/// </summary>
	public string ImageResource {
		get { return m_imageResource; }
	}
	public bool ForSale {
		get { return m_forSale; }
	}
	/// <summary>
	/// Store product id that unlocks the world when it is for sale.
	/// </summary>
	public string Product {
		get { return m_product; }
	}
	public bool Locked {
		get { return m_locked; }
		set { m_locked = value; }
	}
	public List<LevelData> Levels {
		get { return m_levels; }
	}

	/// <summary>
	/// Null for an unknown or null path.
	/// </summary>
	public LevelData GetLevelByPath(string path) {
		if (path == null) { return null; }
		foreach (LevelData level in m_levels) {
			if (level.LevelPath == path) {
				return level;
			}
		}
		return null;
	}

	/// <summary>
	/// Reads one entry of config.game.worlds. Each level path listed in "levels" is looked up in
	/// levels (config.game.levels); a path without an entry there is skipped, since it could not be
	/// played. Returns false when the world has no id.
	/// </summary>
	public bool FromJSON(JSONObject json, JSONObject levels) {
		m_worldId = json.GetString("id");
		if (m_worldId == null) { return false; }

		m_worldName = json.GetString("name") ?? string.Empty;
		m_worldDescription = json.GetString("description") ?? string.Empty;
		m_imageResource = json.GetString("image") ?? string.Empty;
		m_forSale = json.GetBoolean("for_sale");
		m_product = json.GetString("product") ?? string.Empty;

		m_levels = new List<LevelData>();
		JSONArray levelPaths = json.GetArray("levels");
		if (levelPaths == null) { return true; }

		foreach (JSONValue value in levelPaths) {
			string path = value.Str;
			JSONObject levelJson = (path != null) ? levels.GetObject(path) : null;
			if (levelJson == null) {
				Debug.LogWarning("[WORLD] No level entry for " + path + " in world " + m_worldId);
				continue;
			}

			// The path is both the level's id and its key in config.game.levels.
			LevelData level = new LevelData(path);
			level.LevelPath = path;
			level.FromJSON(levelJson);
			m_levels.Add(level);
		}
		return true;
	}
}
