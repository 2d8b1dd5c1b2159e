/*
 * Boots the remote game configuration. Initialize moves the state to LOADING, which registers a
 * config callback and starts GameOps with a bundled default JSON. The arriving config is kept in
 * the static m_config and checked for a required update; a failed check shows a native alert and
 * stops. Otherwise the player, the world data and any ad handlers present are configured from
 * their sections, and LOADED raises EventManager.RaiseDataLoadComplete.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;

public class GameOpsManager : MonoBehaviour {
	private const string GAME_DOMAIN_ID = "tallezo_runner";
	private const string ANDROID_BUNDLE_ID = "com.telnotix.kizigo";
	private const string IOS_STORE_ID = "com.telnotix.kizigo";

	private enum State {
		UNINITIALIZED,
		LOADING,
		UPDATE_REQUIRED,
		LOADED
	}

	/// <summary>
	/// Set on each config load before validation, so it holds the config even when an update is
	/// required.
	/// </summary>
	public static JSONObject m_config;

	private GameVersionValidator m_versionValidator;
	private State m_state;
	private string emptyjson = "{}";
	
	//--------------------------------------------------------------------------------
	
	public void Initialize() {
		SetState( State.LOADING );
	}
	
	private void Awake() {
		m_versionValidator = new GameVersionValidator();
		// UNINITIALIZED has no action in SetState, so loading waits for Initialize.
		SetState( State.UNINITIALIZED );
	}
	
	//--------------------------------------------------------------------------------
	
	private void ShowUpdateRequired() {
		NativeAlert.Show( m_versionValidator.UpdateTitle, m_versionValidator.UpdateMessage );
	}
	
	private void HandleGameOpsConfigLoad( JSONObject config ) {
		m_config = config;
		
		// Check game versions, see if we need update
		if ( !m_versionValidator.ValidateJSON( config ) ) {
			// Returning here means the rest of setup is skipped and no data-load-complete event is
			// raised.
			SetState( State.UPDATE_REQUIRED );
			return;
		}
		
		// Parse player settings
		Player player = FindObjectOfType( typeof(Player) ) as Player;
		JSONObject playerSettings = config.GetObject( "player" );
		player.FromJSON( playerSettings );
		
		// Init worlds and level data
		WorldManager.Initialize();
		JSONObject worldSettings = config.GetObject( "game" );
		WorldManager.FromJSON( worldSettings );
		
		// Initialize rest of the managers
		AdMediator adMediator = FindObjectOfType( typeof(AdMediator) ) as AdMediator;
		JSONObject adMediatorSettings = config.GetObject("admediator");
		if ( adMediator != null && adMediatorSettings != null ) { 
			adMediator.FromJSON( adMediatorSettings ); 
		}

		ChartboostHandler chartboost = FindObjectOfType( typeof(ChartboostHandler) ) as ChartboostHandler;
		JSONObject chartboostSettings = config.GetObject("chartboost");
		if ( chartboost != null && chartboostSettings != null ) { 
			chartboost.FromJSON( chartboostSettings ); 
		}

        PlayHavenController playHaven = FindObjectOfType(typeof(PlayHavenController)) as PlayHavenController;
        JSONObject playHavenSettings = config.GetObject("playhaven");
        if (playHaven != null && playHavenSettings != null)         
        {
            playHaven.FromJSON(playHavenSettings);
        }

        // Exceptions in this section are caught and logged, so loading still reaches LOADED.
        try
        {
            UnityAdsHandler unityAds = FindObjectOfType(typeof(UnityAdsHandler)) as UnityAdsHandler;
            JSONObject unityAdsSettings = config.GetObject("applifier");
            Debug.Log("Applifier object found = " + (unityAds == null ? "false" : "true"));
            Debug.Log("Applifier config found = " + (unityAdsSettings == null ? "false" : "true"));

            if (unityAds != null && unityAdsSettings != null)
            {
                unityAds.FromJSON(unityAdsSettings);
            }
        }
        catch (Exception e) {
            Debug.Log("Applifier JSON parsing error" + e);
        }

		SetState( State.LOADED );
	}
	
	private void SetState( State state ) {
		m_state = state;
		
		switch ( state ) {
			case State.LOADING:
				TextAsset configSource = Resources.Load("JSON/default") as TextAsset;

				// The handler is attached before Init, so a config delivered during Init is not
				// missed.
				GameOps.onConfigLoad += new GameOps.onConfigLoadEvent( HandleGameOpsConfigLoad );
				GameOps.Init( GAME_DOMAIN_ID, Game.Version, configSource.text, emptyjson );
				// The asset is released once its text has been passed to Init.
				Resources.UnloadAsset( configSource );
				break;
				
			case State.LOADED:
				EventManager.RaiseDataLoadComplete();
				break;
				
			case State.UPDATE_REQUIRED:
				ShowUpdateRequired();
				break;
		}
	}
}
