using UnityEngine;
using System.Xml;
using Boomlagoon.JSON;

/// <summary>
/// Bends the world along the level's path. It sits on the Level's own object; the level hands it the
/// "path" stops (distance and x, y, z bend) and every frame the bend at the player's distance is
/// given to the renderer as the global shader vector BEND_PROPERTY. Nothing is set while no path
/// with at least one stop is loaded.
/// </summary>
public class BendHandler : MonoBehaviour
{
	/// <summary>
	/// Global shader vector read by the world's bending shaders: x, y, z of the bend, w unused (0).
	/// </summary>
	public const string					BEND_PROPERTY = "_Bend";

	private VectorGradient				m_path;
	private Player						m_player;


	void Awake()
	{
		// Looked up rather than read from Player.m_instance, which is only set once the player's
		// own Awake has run.
		m_player = FindObjectOfType(typeof(Player)) as Player;
	}

	/// <summary>
	/// LateUpdate, so the bend follows the distance the player has run in this frame's Update.
	/// </summary>
	void LateUpdate()
	{
		if (m_path == null) return;

		if (m_player == null)
		{
			m_player = FindObjectOfType(typeof(Player)) as Player;
			if (m_player == null) return;
		}

		Shader.SetGlobalVector(BEND_PROPERTY, m_path.GetValue(m_player.Distance));
	}


	// File Loading /////////////////////////////////////////////////////////////////

	/// <summary>
	/// A missing or empty array leaves the level without a path; VectorGradient.GetValue needs at
	/// least one stop.
	/// </summary>
	public bool FromJSON(JSONArray json)
	{
		m_path = null;
		if (json == null || json.Length == 0) return false;

		VectorGradient path = new VectorGradient();
		if (!path.FromJSON(json)) return false;

		m_path = path;
		return true;
	}

	/// <summary>
	/// Level/Path with its Stop children (value="x,y,z" distance="d"). A missing node, no stops or an
	/// unreadable stop leaves the level without a path.
	/// </summary>
	public bool FromXML(XmlNode node)
	{
		m_path = null;
		if (node == null || node.SelectNodes("Stop").Count == 0) return false;

		VectorGradient path = new VectorGradient();
		if (!path.FromXML(node)) return false;

		m_path = path;
		return true;
	}
}
