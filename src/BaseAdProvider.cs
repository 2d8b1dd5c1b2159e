using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// Base for ad network handlers. Starts disabled with a probability of 50; subclasses fill the tag
/// maps, which stay null here until a subclass assigns them.
/// </summary>
public class BaseAdProvider : MonoBehaviour {
	protected bool m_enabled = false;
	protected Dictionary<string, string> m_screenShowTags;
	protected Dictionary<string, string> m_screenHideTags;
	protected int m_probability = 50;

	public BaseAdProvider() { }

	/// <summary>
	/// Does nothing in the base; each provider overrides it to show the ad tagged by name.
	/// </summary>
	public virtual void ShowAd(string name) { }

	/// <summary>
	/// The tag for the screen shown, else for the screen hidden, by name; null if neither has one.
	/// </summary>
	protected string TagFor(string name) {
		string tag;
		if ( !m_screenShowTags.TryGetValue(name, out tag) ) m_screenHideTags.TryGetValue(name, out tag);
		return tag;
	}

	//--------------------------------------------------------------------------------
	// Properties
	//--------------------------------------------------------------------------------

	public bool enabled { get { return m_enabled; } }
	public Dictionary<string, string> screenShowTags { get { return m_screenShowTags; } }
	public Dictionary<string, string> screenHideTags { get { return m_screenHideTags; } }
	public int probability { get { return m_probability; } }
}
