using UnityEngine;

/// <summary>
/// Main Game Script
/// </summary>
public class Game : MonoBehaviour 
{
    /// <summary>
    /// Version parts build the string returned by Version, for example 1.0.30 with an empty suffix.
    /// </summary>
    private const int VERSION_MAJOR = 1;
    private const int VERSION_MINOR = 0;
    private const int VERSION_BUILD = 30;
    private const string VERSION_SUFFIX = "";
    private const string PRODUCT_NAME = "TallezoRun";
    
    /// <summary>
    /// Public static flags can be written from anywhere; PauseGame and ResumeGame keep them in step
    /// with Time.timeScale.
    /// </summary>
    public static bool paused = false;
	public static bool tutorial = false;
    
    private static Game    m_instance = null;
    private GameOpsManager m_gameOpsManager = null;
    private GameLoadState  m_currentLoadingState;
    
    /// <summary>
    /// States only move forward: INITIALIZED, then DATA_LOADED, then GAME_LOADED, then GAME_READY.
    /// </summary>
    private enum GameLoadState
    {
        INITIALIZED,
        DATA_LOADED,
        GAME_LOADED,
        GAME_READY
    };

    public static float localTimeScale = 1f;

    /// <summary>
	/// Returns the Product version in string format 
	/// </summary>
	public static string Version
    {
		get
        {
			// Each int is concatenated as text, so 1, 0 and 30 give "1.0.30" followed by the
			// suffix.
			return (VERSION_MAJOR + "." + VERSION_MINOR + "." + VERSION_BUILD + VERSION_SUFFIX);
		}
	}
	
    /// <summary>
	/// Returns the Product name
	/// </summary>
	public static string ProductName
    {
		get
        {
			return PRODUCT_NAME;
		}
	}

    /// <summary>
    /// Returns the singleton instance
    /// </summary>
    public static Game Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Check if the all the basic data is loaded
    /// </summary>
    public static bool Loaded
    {
        get
        {
            if (Instance == null)
            {
                return false;
            }

            // Only GAME_READY counts; GAME_LOADED still waits on the store.
            if (Instance.m_currentLoadingState != GameLoadState.GAME_READY)
            {
                return false;
            }

            return true;
        }
    }

	/// <summary>
	/// Pause the game cause of entering tutorial
	/// </summary>
	public static void TutorialPauseGame()
	{
		// The flag is set before pausing so listeners of the pause event can already see it is a
		// tutorial pause.
		tutorial = true;
		PauseGame ();
	}

	/// <summary>
	/// Pauses the game and send proper notification
	/// </summary>
	public static void PauseGame()
    {
		// With no Game instance the call does nothing: no flag change, no timeScale change and no
		// event.
		if (m_instance == null)
        {
			return;
		}
		paused = true;
		// A timeScale of zero freezes scaled time only; code driven by realtimeSinceStartup, such
		// as the gestures, keeps running.
		Time.timeScale = 0f;
		EventManager.RaiseGamePaused(true);
	}
	
	/// <summary>
	/// Resumes the game and sends proper notification
	/// </summary>
	public static void ResumeGame()
    {
        if (m_instance == null)
        {
            return;
        }
		// Any resume clears the tutorial flag, whether or not the pause came from a tutorial.
		tutorial = false;
 		paused = false;
		// Resuming forces timeScale to 1 rather than restoring an earlier value.
		Time.timeScale = 1f;
		EventManager.RaiseGamePaused(false);
 	}
    
    /// <summary>
    /// Use Awake for initializing the singleton instance
    /// Don't want time-critical validation to interfere
    /// with the singleton instance
    /// </summary>
    void Awake()
    {
        // A second Game removes only this component; its GameObject stays alive.
        if (m_instance)
        {
            DestroyImmediate(this);
        }
        else
        {
			m_instance = this;
			// The instance survives scene loads, so its event subscription and load state persist
			// across levels.
			DontDestroyOnLoad (gameObject);

			m_currentLoadingState = GameLoadState.INITIALIZED;

			// Start calls Initialize on this result, so a GameOpsManager must already be in the
			// scene when Awake runs.
			m_gameOpsManager = (GameOpsManager)FindObjectOfType(typeof(GameOpsManager));
        }
    }
    
    /// <summary>
    /// Initializes the game components
    /// </summary>
    void Start()
    {
		m_gameOpsManager.Initialize ();
    }

	void OnEnable()
    {
		// The subscription is added here so disabling the object stops load handling, and it is
		// removed in OnDisable.
		EventManager.OnDataLoadComplete += HandleDataLoadComplete;
	}

	void OnDisable()
    {
		EventManager.OnDataLoadComplete -= HandleDataLoadComplete;
	}

    /// <summary>
    /// Update the game components
    /// </summary>
	void Update()
    {
		// Once the game has been loaded, wait until the store is loaded
		if (m_currentLoadingState == GameLoadState.GAME_LOADED)
        {
			// If the store is unavailable or ready then
			// we can consider the game as fully loaded
			if (StoreManager.Available == false)
            {
				// The store being unavailable must not block startup, so this counts as ready too.
				m_currentLoadingState = GameLoadState.GAME_READY;
				EventManager.RaiseGameLoadComplete();
			}
            else if (StoreManager.Ready)
            {
				// Polled every frame until the store reports ready; GameLoadComplete fires once,
				// because the state leaves GAME_LOADED.
				m_currentLoadingState = GameLoadState.GAME_READY;
				EventManager.RaiseGameLoadComplete();
			}
		}
	}

	/// <summary>
	/// Handles the data load complete event
	/// </summary>
	private void HandleDataLoadComplete ()
    {
		// DATA_LOADED lasts only while the profile loads inside this handler.
		m_currentLoadingState = GameLoadState.DATA_LOADED;

		// Load the player profile data
		LoadPlayerProfile();

		// Update sees GAME_LOADED from the next frame and then waits for the store.
		m_currentLoadingState = GameLoadState.GAME_LOADED;
	}

	/// <summary>
	/// Initializes the player profile
	/// </summary>
	private void LoadPlayerProfile()
    {
		PlayerProfile.Initialize();
	}

    /// <summary>
    /// Checks if the basic data has been loaded
    /// </summary>
    /// <returns>True if the basic data is loaded</returns>
    public bool DataIsReady()
    {
        // True once the profile is loaded, even before the store is ready, unlike Loaded.
        if (m_currentLoadingState == GameLoadState.GAME_READY)
        {
            return true;
        }

        if (m_currentLoadingState == GameLoadState.GAME_LOADED)
        {
            return true;
        }

        return false;
    }
}
