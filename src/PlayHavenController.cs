using UnityEngine;

using Boomlagoon.JSON;

/// <summary>
/// Singleton that survives scene loads; a second copy destroys its own GameObject in Awake.
/// </summary>
public class PlayHavenController : MonoBehaviour
{
	public static PlayHavenController instance = null;

	const string MORE_GAMES_BUTTON = "ButtonMoreGames";
	const string MORE_GAMES_PLACEMENT = "level_complete";

	public PlayHavenController()
	{
	}

	public void Awake()
	{
		if (instance)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);

			instance = this;
		}
	}

	/// <summary>
	/// Subscribes in OnEnable and unsubscribes in OnDisable so a disabled or destroyed instance
	/// gets no button events.
	/// </summary>
	void OnEnable()
	{
		EventManager.OnMenuButtonPressed += HandleMenuButtonPressed;
	}

	void OnDisable()
	{
		EventManager.OnMenuButtonPressed -= HandleMenuButtonPressed;
	}

	void ShowMoreGames()
	{
		MoreGames.ShowPlacement(MORE_GAMES_PLACEMENT);
	}

	void HandleMenuButtonPressed(MenuScreen screen, string buttonName)
	{
		if (buttonName == MORE_GAMES_BUTTON)
		{
			ShowMoreGames();
		}
	}

	public void FromJSON(JSONObject json)
	{
		JSONObject moreGamesJSON = json.GetObject("more_games");
		
		//used to find the menu buttons that are set inactive
		MenuManager menum = Object.FindObjectOfType(typeof(MenuManager)) as MenuManager;
		
		// The true argument includes inactive children, so buttons already hidden are still found
		// and shown when more_games is enabled.
		PlayHavenButton[] menuButtons = menum.GetComponentsInChildren<PlayHavenButton>(true); // include inactive children
		
		foreach (PlayHavenButton button in menuButtons)
		{
			button.gameObject.SetActive(moreGamesJSON != null && moreGamesJSON.GetBoolean("enabled"));
		}
		
			
		
	}
}
