using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using Boomlagoon.JSON;

public class Level : MonoBehaviour
{
	#region Private Consts
	private const string REVIVE_VFX_ASSET    = "VFX/ReviveVFX";
	private const string DEFAULT_LEVEL_NAME  = "UNNAMED LEVEL";
	private const  float DEFAULT_GRAVITY     = -9.81f;
	private const  float REVIVE_TIMEOUT      = 10.0f;
	private const string DEFAULT_SKYBOX_RESOURCE    = "Skybox/SkyboxGrassy";
	private const  int TOTAL_BADGES          = 3;

	// Intro timings
	private const float INTRO_WAIT_BEFORE_TIME = 0.5f; // wait before landing
	private const float INTRO_WAIT_AFTER_TIME  = 1f;   // wait after landing, before starting gameplay
	private const float OUTRO_EXIT_TIME        = 1f;   // how long to continue running out of the level at the start of the win sequence
	private const float OUTRO_WAIT_AFTER_EXIT  = 0.1f; // wait after run-outro for a little bit, so that it doesnt suddenly stop
	private const float OUTRO_TO_OBJECTIVES    = 0.3f; // wait while the screen darkens, before completing
	#endregion

	// Level data
	private string m_levelId;
	private string m_nextLevelPath;
	private string m_levelName;
	private string m_levelPath;
	private int m_levelNumber;

	private float m_gravity;
	private string m_skyboxId;
	
	// Level components
	private BendHandler m_bendHandler;
	private LevelGenerator m_generator;
	private Player m_player;
	private ValueGradient m_speed;
	private LevelConclusion m_conclusion;

	// Level Status Information
	private Chunk m_lastActiveChunk;
	private string m_cachedChunkId = "NOT_SET";
	
	// Goals
	private GoalBase[] m_winConditions;
	private GoalBase[] m_loseConditions;

	// Stars
	private int m_badgesCollected;

	// Fog
	private LevelFogSettings m_fogSettings;

	// Caching LocalTimescale
	private float m_cachedLocalTimeScale;

	// Revive Reference
	private IntroOverlay m_introOverlay;

	// state control
	enum State
	{
		UNINITIALIZED,
		INITIALIZED,
		INTRO,                  // displaying level name on intro screen
		INTRO_OBJECTIVES,       // displaying objectives on intro screen
		INTRO_WAIT_BEFORE,      // waiting before landing
		INTRO_LAND,             // player is landing
		INTRO_WAIT_AFTER,       // waiting after landing, before start
		INGAME,                 // busy in the level
		REVIVE_PENDING,         // player crashed and will be revived soon
		REVIVING,               // player is using the revive power
		OUTRO_WIN,              // initiating win outro sequence
		OUTRO_WIN_EXIT,         // player leaves through gate
		OUTRO_WIN_AFTER_EXIT,   // wait a little after player exists gate
		OUTRO_LOSE,             // initiating loss/crash sequence
		OUTRO_LOSE_DARKEN,      // screen is going black
		OUTRO_LOSE_WAIT,        // waiting before summary screen is displayed
		COMPLETE,               // finished, board shows up
	}
	private State m_state;
	private float m_timer;

	// Properties /////////////////////////////////////////////////////////////////////

	public ValueGradient SpeedCurve
	{
		get { return m_speed; }
	}
	
	public LevelConclusion Conclusion 
	{ 
		get { return m_conclusion; }
	}
	
	public float ReviveTimeout
	{
		get 
		{ 
			if (m_state != State.REVIVE_PENDING) return 0.0f;
			
			// Fraction of the revive window still left, from 1 just after the crash down to 0 at
			// REVIVE_TIMEOUT. For example, 2.5 s into a 10 s window gives 0.75. Outside
			// REVIVE_PENDING it is always 0.
			return (1f - (m_timer / REVIVE_TIMEOUT));
		}
	}

	public string LevelId
	{
		get { return m_levelId; }
	}

	public string LevelName
	{
		get { return m_levelName; }
	}

	public string LevelPath
	{
		get { return m_levelPath; }
	}

	public int LevelNumber
	{
		get { return m_levelNumber; }
	}
	
	public bool HasNextLevel
	{
		get { return m_nextLevelPath != null; }
	}

	public string NextLevelPath
	{
		get { return m_nextLevelPath; }
	}


	public string CurrentChunkId
	{
		get { return m_cachedChunkId; }
	}

	public Chunk CurrentChunk
	{
		get { return m_lastActiveChunk; }
	}

	public GoalBase[] WinConditions
	{
		get { return m_winConditions; }
	}

	public GoalBase[] LoseConditions
	{
		get { return m_loseConditions; }
	}

	public int Badges
	{
		get { return m_badgesCollected; }
	}

	// Basics /////////////////////////////////////////////////////////////////////

	void Awake()
	{
		// Find player
		m_player = FindObjectOfType(typeof(Player)) as Player;
		m_bendHandler = GetComponent<BendHandler>();

		m_introOverlay = FindObjectOfType(typeof(IntroOverlay)) as IntroOverlay;

		SetState(State.UNINITIALIZED);
	}
	
	
	void OnEnable()
	{
		EventManager.OnLevelSelected += HandleLevelSelected;

		EventManager.OnPlayerCrashed += HandlePlayerCrashed;
		EventManager.OnPlayerAnimationEnterEnded += HandlePlayerAnimationEnterEnded;
		EventManager.OnPlayerAnimationOutroEnded += HandlePlayerAnimationOutroEnded;
		EventManager.OnPickupCollected += HandlePickupCollected;
		EventManager.OnReviveConsumed += HandleReviveConsumed;
		EventManager.OnReviveDeclined += HandleReviveDeclined;
		EventManager.OnChunkEntered += HandleChunkEntered;
	}
	
	void OnDisable()
	{
		EventManager.OnLevelSelected -= HandleLevelSelected;

		EventManager.OnPlayerCrashed -= HandlePlayerCrashed;
		EventManager.OnPlayerAnimationEnterEnded -= HandlePlayerAnimationEnterEnded;
		EventManager.OnPlayerAnimationOutroEnded -= HandlePlayerAnimationOutroEnded;
		EventManager.OnPickupCollected -= HandlePickupCollected;
		EventManager.OnReviveConsumed -= HandleReviveConsumed;
		EventManager.OnReviveDeclined -= HandleReviveDeclined;
		EventManager.OnChunkEntered -= HandleChunkEntered;
	}
	
	// Update /////////////////////////////////////////////////////////////////////
	
	void Update()
	{
		// The timer keeps running on real frame time, so the revive countdown still advances while
		// Game.localTimeScale is 0. SetState zeroes it, so each timed state measures from its own
		// entry.
		m_timer += Time.deltaTime;
		switch (m_state)
		{
			case State.INTRO:
				SetState(State.INTRO_WAIT_BEFORE);
				break;
			
			case State.INTRO_WAIT_BEFORE:
				if (m_timer > INTRO_WAIT_BEFORE_TIME) SetState(State.INTRO_LAND);
				break;
				
			case State.INTRO_WAIT_AFTER:
				if (m_timer > INTRO_WAIT_AFTER_TIME) SetState(State.INGAME);
				break;

			case State.OUTRO_LOSE_DARKEN:
				if (m_timer > OUTRO_TO_OBJECTIVES) SetState(State.COMPLETE);
				break;

			case State.OUTRO_WIN_EXIT:
				if (m_timer > OUTRO_EXIT_TIME) SetState(State.OUTRO_WIN_AFTER_EXIT);
				break;
			
			case State.OUTRO_WIN_AFTER_EXIT:
				if (m_timer > OUTRO_WAIT_AFTER_EXIT) SetState(State.COMPLETE);
				break;
			
			case State.INGAME:
				UpdateLevelGoals();
				// Win is tested before lose within the same frame. When both pass, the win stands.
				if (TestWinConditions()) 
				{
					m_conclusion = LevelConclusion.WIN;
					SetState(State.OUTRO_WIN);
				}
				else if (TestLoseConditions()) 
				{
					m_conclusion = LevelConclusion.LOSE;
					SetState(State.OUTRO_LOSE);
				}
				break;
			
			case State.REVIVE_PENDING:
				// Raising the declined event calls HandleReviveDeclined, which moves the state to
				// OUTRO_LOSE_DARKEN. That is what stops this check from firing again on later
				// frames.
				if (m_timer > REVIVE_TIMEOUT)
				{
					EventManager.RaiseReviveDeclined();
				}
				break;
			
			// REVIVING already switches to INGAME inside SetState. This case only runs if the
			// state is still REVIVING when Update comes round.
			case State.REVIVING:
				SetState(State.INGAME);
				break;
			
			// COMPLETE is held for one frame only, so listeners of the outro-ended event see it
			// once before the level drops back to UNINITIALIZED.
			case State.COMPLETE:
				SetState(State.UNINITIALIZED);
				break;
			
				
		}

	}

	// Track Win/Lose Conditions /////////////////////////////////////////////////////////////////////

	private bool TestWinConditions()
	{
		// All win conditions must complete for winning to be true
		foreach (GoalBase goal in m_winConditions)
		{
			if (!goal.Complete) return false;
		}
		return true;
	}

	private bool TestLoseConditions()
	{
		// only needs one lose condition to pass to trigger a lose
		foreach (GoalBase goal in m_loseConditions)
		{
			if (goal.Complete) return true;
		}
		return false;
	}

	private void UpdateLevelGoals()
	{
		// Goals are advanced only while INGAME. Time spent in intro, revive or outro is not
		// counted towards them.
		foreach (GoalBase goal in m_winConditions)
		{
			goal.Update(Time.deltaTime);
		}
		foreach (GoalBase goal in m_loseConditions)
		{
			goal.Update(Time.deltaTime);
		}
	}

	// Cleanup /////////////////////////////////////////////////////////////////////

	private void LevelAssetCleanup()
	{
		ResourcePool.ClearPool();
	}


	// Level Setup /////////////////////////////////////////////////////////////////////

	private void SetupSkybox()
	{
		// Instantiate skybox
		ResourcePool.GetResource(m_skyboxId);
		
		// The fog settings come from FromJSON or FromXML. This must run after one of them has
		// filled m_fogSettings.
		RenderSettings.fogMode = m_fogSettings.m_fogMode;
		RenderSettings.fogColor = m_fogSettings.m_fogColor;
		RenderSettings.fogDensity = m_fogSettings.m_fogDensity;
		RenderSettings.fogStartDistance = m_fogSettings.m_fogStart;
		RenderSettings.fogEndDistance = m_fogSettings.m_fogEnd;
	}
	
	private void SetState(State state)
	{
		m_timer = 0;
		m_state = state;
		switch(state)
		{
			case State.INITIALIZED:
				SetupSkybox();
				Game.localTimeScale = 1f;
				m_badgesCollected = 0;
				
				// m_introOverlay is looked up once in Awake and is assumed to exist in the scene.
				m_introOverlay.Hide();
				
				EventManager.RaiseLevelInitialized(this);
				break;
			
			case State.INTRO:
				break;
			
			case State.INTRO_WAIT_BEFORE:
				break;
			
			case State.INTRO_LAND:
				m_player.PlayIntro();
				break;
			
			case State.INTRO_WAIT_AFTER:
				break;
			
			case State.INTRO_OBJECTIVES:
				break;

			case State.OUTRO_WIN_EXIT:
				m_introOverlay.FadeIn();
				EventManager.RaiseLevelOutroWinEnded(this);
				break;
			
			case State.OUTRO_LOSE_DARKEN:
				m_introOverlay.FadeIn();
				break;
			
			case State.INGAME:
				Game.localTimeScale = 1f;
				EventManager.RaiseLevelStarted(this);
				break;

			case State.REVIVE_PENDING:
				Game.localTimeScale = 0f;
				EventManager.RaiseReviveSequenceStarted(this);
				break;

			case State.REVIVING:
				// The revive effect starts at the camera and is then parented to the player so it
				// travels with them. ResourcePool's result is used without a null check.
				GameEntity vfx = ResourcePool.GetResource(REVIVE_VFX_ASSET);
				vfx.transform.position= Camera.main.transform.position;
				vfx.transform.parent = m_player.transform;
				
				m_player.Revive();
				// This re-enters SetState from inside its own switch. The outer call then finishes
				// with the state already at INGAME and the timer at 0.
				SetState(State.INGAME);
				break;

			case State.OUTRO_WIN:
			case State.OUTRO_LOSE:
				Game.localTimeScale = 0f;
				// The id of the chunk where the run ended is cached at the start of the outro.
				// CurrentChunkId stays "NOT_SET" if no chunk was ever entered.
				if (m_lastActiveChunk)
				{
					m_cachedChunkId = m_lastActiveChunk.ChunkID;
				}
				
				EventManager.RaiseLevelOutroStarted(this);
				break;
			
			case State.COMPLETE:
				EventManager.RaiseLevelOutroEnded(this);
				break;
		}
	}


	// State Transitions /////////////////////////////////////////////////////////////////////

	private void HandlePlayerAnimationOutroEnded()
	{
		// The outro animation event is ignored in any state other than the two outro starts. This
		// keeps a late or repeated animation callback from moving the state on.
		switch (m_state)
		{
			case State.OUTRO_WIN:
				SetState(State.OUTRO_WIN_EXIT);
				break;
			
			case State.OUTRO_LOSE:
				SetState(State.OUTRO_LOSE_DARKEN);
				break;
		}
	}
	
	private void HandlePlayerAnimationEnterEnded()
	{
		// There is no state guard here, so any enter-animation end jumps to INTRO_WAIT_AFTER
		// whatever the current state.
		SetState(State.INTRO_WAIT_AFTER);
	}

	// Event Handlers ///////////////////////////////////////////////////////////////
	
	private void HandlePickupCollected(PickupBase pickup)
	{
		if (pickup.PickupType == PickupTypes.BADGE) 
		{
			// Badges are capped at TOTAL_BADGES. Extra badge pickups are ignored.
			if (m_badgesCollected < TOTAL_BADGES)
			{
				m_badgesCollected++;
			}
		}
	}
	
	private void HandleChunkEntered(Chunk chunk)
	{
		m_lastActiveChunk = chunk;
	}
	

	private void HandleReviveConsumed()
	{
		m_player.ConsumeItem(PickupTypes.LIFEORB);
		EventManager.RaiseReviveSequenceEnded(this);
		SetState(State.REVIVING);
	}
	
	private void HandleReviveDeclined()
	{
		EventManager.RaiseReviveSequenceEnded(this);
		SetState(State.OUTRO_LOSE_DARKEN);
	}
	
	private void HandlePlayerCrashed(Player player, CollideableBase other)
	{
		// Crashes only count while INGAME. Repeat collisions during revive or outro, where the
		// time scale is 0, are ignored.
		if (m_state == State.INGAME)
		{
			m_conclusion = LevelConclusion.CRASH;
			
			if (m_player.HasItem(PickupTypes.LIFEORB))
			{
				SetState(State.REVIVE_PENDING);
			}
			else
			{
				SetState(State.OUTRO_LOSE);
			}
		}
	}
	
	
	/// <summary>
	/// Order matters here. FromJSON creates m_generator, which PrePoolAssets reads for
	/// UniqueTerrains, and INITIALIZED needs the fog settings that FromJSON loads.
	/// </summary>
	private void HandleLevelSelected(string levelPath)
	{
		// Assing the initial member variables
		m_levelPath = levelPath;
		m_levelId = levelPath;
		
		// Load parameters from game ops
		JSONObject level = GameOpsManager.m_config.GetObject("game").GetObject("levels").GetObject(levelPath);
		FromJSON(level);

		CacheLevelNumber();
		CacheNextLevel();
		
		// Add all level pieces to the pool
		PrePoolAssets();

		// Generate the start of the level
		m_generator.GenerateStart();
		// The JSON generator constructor does not build a start, so GenerateStart is called here
		// after the pools are filled.
		SetState(State.INITIALIZED);
	}


	private void PrePoolAssets()
	{
		// preload all levels pieces
		ResourcePool.PreloadResource("Obstacles/Giraffe", 15);
		ResourcePool.PreloadResource("Obstacles/Larva/Larva", 15);
		ResourcePool.PreloadResource("Obstacles/Larva/MobileLarva", 15);
		ResourcePool.PreloadResource("Obstacles/Larva/Ramp", 15);
		ResourcePool.PreloadResource("Obstacles/Larva/LarvaStart", 15);
		// Mid pieces get a larger pool than the start and end pieces, 50 against 15.
		ResourcePool.PreloadResource("Obstacles/Larva/LarvaMid", 50);
		ResourcePool.PreloadResource("Obstacles/Larva/LarvaEnd", 15);
		ResourcePool.PreloadResource("Obstacles/Larva/MobileLarvaStart", 15);
		ResourcePool.PreloadResource("Obstacles/Larva/MobileLarvaMid", 50);
		ResourcePool.PreloadResource("Obstacles/Larva/MobileLarvaEnd", 15);
		ResourcePool.PreloadResource("Obstacles/ObstacleRockAlien", 15);
		ResourcePool.PreloadResource("Obstacles/MineralRock", 15);
		ResourcePool.PreloadResource("Obstacles/MineralRockB", 15);
		ResourcePool.PreloadResource("Obstacles/Wall", 15);
		ResourcePool.PreloadResource("Obstacles/WallB", 15);
		
		ResourcePool.PreloadResource("Pickups/Coin1", 200);
		ResourcePool.PreloadResource("Pickups/Badge", TOTAL_BADGES);
		ResourcePool.PreloadResource("Pickups/Magnet", 15);
		ResourcePool.PreloadResource("Pickups/Multiplier", 2);
		ResourcePool.PreloadResource("Pickups/TimeWarp", 2);
		
		ResourcePool.PreloadResource("VFX/StarBadgePickupVFX", 1);
		ResourcePool.PreloadResource("VFX/MagnetGlow", 1);
		
		// Preload terrain
		List<string> terrainList = m_generator.UniqueTerrains;
		
		foreach(string terrain in terrainList)
		{
			ResourcePool.PreloadResource(terrain, 5);
		}
	}

	// API /////////////////////////////////

	// called when player chooses to quit level through the cancel UI
	public void Abort()
	{
		// This only records the conclusion. The state and the outro sequence are left unchanged.
		m_conclusion = LevelConclusion.ABORT;
	}
	
	// called from player.cs
	public void StartLevel()
	{
		// Set the state, which activates a timer to play intro + start the level
		SetState(State.INTRO_WAIT_BEFORE);
	}
	
	// called from player.cs
	public void StartIntro()
	{
		// Set the state, which activates a timer to play intro + start the level
		SetState(State.INTRO_OBJECTIVES);
	}
	
	// called from player.cs
	public void EndLevel()
	{
		EventManager.RaiseLevelEnded(this);
		LevelAssetCleanup();
	}

	// File Loading /////////////////////////////////////////////////////////////////
	
	public void FromJSON(JSONObject json)
	{
		// A replaced generator must stop listening to chunk events, or the old one keeps
		// generating track alongside the new one.
		if (m_generator != null)
		{
			m_generator.UnregisterEvents();
		}
		
		m_generator = new LevelGenerator(json);
		
		m_levelName = json.GetString("name");
		// GetNumber returns double, so the value is narrowed to float.
		m_gravity   = (float)json.GetNumber("gravity");
		m_skyboxId  = json.GetString("skybox");
		
		// Speed
		JSONArray speedGradient = json.GetArray("speed");
		m_speed = new ValueGradient();
		m_speed.FromJSON(speedGradient);
		
		// Path
		JSONArray curveArray = json.GetArray("path");
		m_bendHandler.FromJSON(curveArray);
		
		m_fogSettings = new LevelFogSettings();
		JSONObject fogSettingsNode = json.GetObject("fog");
		// Fog is optional. Without a "fog" node, LevelFogSettings keeps its constructor defaults.
		if (fogSettingsNode != null)
		{
			m_fogSettings.FromJSON(fogSettingsNode);
		}
		
		// Win Conditions
		JSONArray winNodes = json.GetArray("win");
		m_winConditions = ParseGoalConditionsJSON(winNodes);
		
		// Lose Conditions, called `limits` in standard parlance
		JSONArray limitNodes = json.GetArray("limits");
		m_loseConditions = ParseGoalConditionsJSON(limitNodes);
		
		// Transfer any parameters that are held in the level instance and not the generator
		m_player.Gravity = m_gravity;
	}

	public void FromXML(XmlDocument xml)
	{
		if (m_generator != null)
		{
			m_generator.UnregisterEvents();
		}
		
		m_generator = new LevelGenerator(xml);
		
		XmlNode node = xml.SelectSingleNode("Level/Speed");
		m_speed = new ValueGradient();
		m_speed.FromXML(node);
		
		node = xml.SelectSingleNode("Level/Path");
		m_bendHandler.FromXML(node);

		node = xml.SelectSingleNode("Level");
		XMLParser.GetString(node, "name", out m_levelName, DEFAULT_LEVEL_NAME);
		XMLParser.GetString(node, "id", out m_levelId);
		XMLParser.GetFloat(node, "gravity", out m_gravity, DEFAULT_GRAVITY);
		XMLParser.GetString(node, "skybox", out m_skyboxId, DEFAULT_SKYBOX_RESOURCE);
		
		m_fogSettings = new LevelFogSettings();
		node = xml.SelectSingleNode("Level/Fog");
		m_fogSettings.FromXML(node);

		node = xml.SelectSingleNode("Level/Win");
		// This assumes the Win and Limits nodes exist. SelectSingleNode returns null when they are
		// missing.
		m_winConditions = ParseGoalConditions(node.ChildNodes);
		node = xml.SelectSingleNode("Level/Limits");
		m_loseConditions = ParseGoalConditions(node.ChildNodes);
		
		// Transfer any parameters that are held in the level instance and not the generator
		m_player.Gravity = m_gravity;
	}

	// Caching /////////////////////////////////////////////
	// (intentional methods so that its clear when we are refreshing these numbers)

	void CacheNextLevel()
	{
		m_nextLevelPath = WorldManager.GetNextLevelByPath(m_levelPath);
	}
	
	void CacheLevelNumber()
	{
		m_levelNumber = WorldManager.GetLevelNumberByPath(m_levelPath);
	}

    
	/////////////////////////////////////////////////////////////////////////////////
	
	GoalBase[] ParseGoalConditionsJSON(JSONArray json)
	{
		List<GoalBase> result = new List<GoalBase>();
		
		foreach(JSONValue goalValue in json)
		{
			JSONObject node = goalValue.Obj;
			string type = node.GetString("type");
			GoalBase newGoal;
			switch (type)
			{
				case "time":
					newGoal = new TimeGoal();
					break;
				
				case "distance":
					newGoal = new DistanceGoal();
					break;
				
				case "action":
					newGoal = new ActionGoal();
					break;
				
				case "interaction":
					newGoal = new InteractionGoal();
					break;
					
				case "collection":
					newGoal = new CollectionGoal();
					break;
					
				// Goal types that are not recognised are skipped without error.
				default:
				    continue;
			}
			
			// only add the goal if it was able to parse correctly.
			if (newGoal.FromJSON(node))
			{
				result.Add(newGoal);
			}
		}
		
		return result.ToArray();
	}

	/////////////////////////////////////////////////////////////////////////////////
	
	GoalBase[] ParseGoalConditions(XmlNodeList nodes)
	{
		List<GoalBase> result = new List<GoalBase>();
		
		foreach(XmlNode node in nodes)
		{
			GoalBase newGoal;
			// XML goal names are matched case-insensitively. The JSON "type" values are matched
			// exactly.
			switch (node.Name.ToLower())
			{
				case "time":
					newGoal = new TimeGoal();
					break;
				
				case "distance":
					newGoal = new DistanceGoal();
					break;
				
				case "action":
					newGoal = new ActionGoal();
					break;
				
				case "interaction":
					newGoal = new InteractionGoal();
					break;
					
				case "collection":
					newGoal = new CollectionGoal();
					break;
					
				default:
				    continue;
			}
			
			// only add the goal if it was able to parse correctly.
			if (newGoal.FromXML(node))
			{
				result.Add(newGoal);
			}
		}
		
		return result.ToArray();
	}
}
