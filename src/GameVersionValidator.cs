/*
 * Reads an optional deprecated block from parsed JSON, keeps its status flag, and stores a title
 * and message for an update prompt, substituting fixed defaults when either is missing or empty.
 */
using Boomlagoon.JSON;
using UnityEngine;

public class GameVersionValidator
{
	private const string DEFAULT_UPDATE_TITLE = "Update Required";
	private const string DEFAULT_UPDATE_MESSAGE = "Please update the application";
	
	private bool   m_versionSupported = true;
	private string m_updateTitle = string.Empty;
	private string m_updateMessage = string.Empty;
	
	public string UpdateTitle
	{
		get { return m_updateTitle; }
	}
	
	public string UpdateMessage
	{
		get { return m_updateMessage; }
	}

	/// <summary>
	/// Validates the application version using a JSON object
	/// </summary>
	/// <param name="json">JSON object</param>
	public bool ValidateJSON(JSONObject json)
	{
		JSONObject deprecatedObject = json.GetObject("deprecated");
		if (deprecatedObject != null)
		{
			m_versionSupported = deprecatedObject.GetBoolean("status");
			m_updateTitle = deprecatedObject.GetString("title");
			m_updateMessage = deprecatedObject.GetString("message");

			// The null check has to come before the Length check, because reading Length on a null
			// string throws.
			if (m_updateTitle == null)
			{
				m_updateTitle = DEFAULT_UPDATE_TITLE;
			}
	
			if (m_updateTitle.Length == 0)
			{
				m_updateTitle = DEFAULT_UPDATE_TITLE;
			}
			
			if (m_updateMessage == null)
			{
				m_updateMessage = DEFAULT_UPDATE_MESSAGE;
			}

			if (m_updateMessage.Length == 0)
			{
				m_updateMessage = DEFAULT_UPDATE_MESSAGE;
			}

			// Returns true when status is false. When the block is absent, nothing is stored and
			// the result is also true.
			return (m_versionSupported == false);
		}
		
		return true;
	}
}
