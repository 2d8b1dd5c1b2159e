/*
 * Turns gameplay, store and startup events into analytics calls on GameOps. Handlers are attached
 * to EventManager and StoreManager in OnEnable and removed in OnDisable, so nothing is reported
 * while the component is disabled. Awake caches the scene's Level and the Player instance, and the
 * handlers read the level number, conditions, chunk and player position from them. Most reports go
 * through ReportEvent as a named event followed by alternating key and value arguments. Level
 * start and end instead use dedicated GameOps calls.
 */
using UnityEngine;
using System;

public class AnalyticsManager : MonoBehaviour {
	private const string ANALYTICS_EVENT_GAME_STARTED = "game_opened";
	private const string ANALYTICS_EVENT_GAME_FIRST_LAUNCH = "game_first_launch";
	private const string ANALYTICS_EVENT_GAME_LOCKED_LEVEL_SELECTED = "game_locked_level_selected";
	private const string ANALYTICS_EVENT_LEVEL_REVIVE = "level_revive_decision";
	private const string ANALYTICS_EVENT_LEVEL_ENDED_METADATA = "level_ended_meta";
	private const string ANALYTICS_EVENT_PLAYER_CRASHED = "player_crashed";
	private const string ANALYTICS_EVENT_POWERUP_ACTIVATED = "powerup_activated";
	private const string ANALYTICS_EVENT_PURCHASE_ENDED = "purchase_ended";

	/// <summary>
	/// Cached in Awake and read by the handlers for the level number, win and lose conditions, and
	/// current chunk.
	/// </summary>
	private Level m_level;
	private Player m_player;

	public AnalyticsManager() {}

	private void Awake() {
		m_level = FindObjectOfType(typeof(Level)) as Level;
		// Read once from Player.m_instance; GetPlayerTile uses this player's z position.
		m_player = Player.m_instance;
	}

	private void OnEnable() {
		EventManager.OnLevelStarted += HandleLevelStarted;
		EventManager.OnLevelEnded += HandleLevelEnded;
		EventManager.OnReviveConsumed += HandleReviveConsumed;
		EventManager.OnReviveDeclined += HandleReviveDeclined;
		EventManager.OnPlayerCrashed += HandlePlayerCrashed;
		EventManager.OnPickupCollected += HandlePickupCollected;

		EventManager.OnGameLoadComplete += HandleGameLoadComplete;
		EventManager.OnGameLockedLevelSelected += HandleGameLockedLevelSelected;
		EventManager.OnGameProfileCreated += HandleGameProfileCreated;

		StoreManager.OnStoreTransactionEnded += HandleStoreTransactionEnded;
	}

	private void OnDisable() {
		EventManager.OnLevelStarted -= HandleLevelStarted;
		EventManager.OnLevelEnded -= HandleLevelEnded;
		EventManager.OnReviveConsumed -= HandleReviveConsumed;
		EventManager.OnReviveDeclined -= HandleReviveDeclined;
		EventManager.OnPlayerCrashed -= HandlePlayerCrashed;
		EventManager.OnPickupCollected -= HandlePickupCollected;

		EventManager.OnGameLoadComplete -= HandleGameLoadComplete;
		EventManager.OnGameLockedLevelSelected -= HandleGameLockedLevelSelected;
		EventManager.OnGameProfileCreated -= HandleGameProfileCreated;

		StoreManager.OnStoreTransactionEnded -= HandleStoreTransactionEnded;
	}

	//--------------------------------------------------------------------------------

	private void HandleLevelStarted( Level level ) {
		// Level start reports only the level number, through GameOps.LevelStarted.
		GameOps.LevelStarted( level.LevelNumber );
	}

	private void HandleLevelEnded( Level level ) {
		int itValue;

		// Each win or lose condition takes six slots: three key/value pairs for type, target and
		// progress.
		int winCondCount = m_level.WinConditions.Length*6;
		int lossCondCount = m_level.LoseConditions.Length*6;

		// Layout example with 2 win and 1 lose condition: winCondCount is 12 and lossCondCount is
		// 6, so the length is 2+12+6+6 = 26. Indexes 0..1 hold the level pair, 2..13 the goals,
		// 14..19 the limits, and 20..25 the badges, duration and quit pairs.
		object[] extraArgs = new object[2
			+ winCondCount
			+ lossCondCount
			+ 2 // badges number
			+ 2 // duration
			+ 2 // quit
			];

		extraArgs[0] = "level";
		extraArgs[1] = m_level.LevelNumber;

		for ( int i=0; i<m_level.WinConditions.Length; ++i ) {
			// Win condition i starts after the two level slots, so condition 1 starts at index
			// 2+1*6 = 8.
			itValue = 2+i*6;
			extraArgs[itValue+0] = "goal_type_"+i; 
			extraArgs[itValue+1] = m_level.WinConditions[i].ToString();

			extraArgs[itValue+2] = "goal_target_"+i; 
			// Targets and progress are sent as double values, while the type and the trailing
			// fields are sent as strings.
			extraArgs[itValue+3] = (double)m_level.WinConditions[i].TargetValue;

			extraArgs[itValue+4] = "goal_progress_"+i;
			extraArgs[itValue+5] = (double)m_level.WinConditions[i].Progress;
		}

		for ( int i=0; i<m_level.LoseConditions.Length; ++i ) {
			// Lose conditions follow all win slots; with 2 win conditions, limit 0 starts at 2+12
			// = 14.
			itValue = 2+winCondCount+i*6;
			extraArgs[itValue+0] = "limit_type_"+i; 
			extraArgs[itValue+1] = m_level.LoseConditions[i].ToString();

			extraArgs[itValue+2] = "limit_target_"+i; 
			extraArgs[itValue+3] = (double)m_level.LoseConditions[i].TargetValue;

			extraArgs[itValue+4] = "limit_progress_"+i;
			extraArgs[itValue+5] = (double)m_level.LoseConditions[i].Progress;
		}

		extraArgs[2+winCondCount+lossCondCount+0] = "badges_collected";
		extraArgs[2+winCondCount+lossCondCount+1] = level.Badges.ToString();
		extraArgs[2+winCondCount+lossCondCount+2] = "level_duration";
		// Duration is the GameTimer time with one decimal, so 73.46 is sent as "73.5".
		extraArgs[2+winCondCount+lossCondCount+3] = GameTimer.Instance.time.ToString("0.0");
		extraArgs[2+winCondCount+lossCondCount+4] = "is_quit";
		// Sent as the bool's text, "True" only for an ABORT conclusion.
		extraArgs[2+winCondCount+lossCondCount+5] = (level.Conclusion == LevelConclusion.ABORT).ToString();
		// The won flag is true only for a WIN conclusion; any other conclusion, ABORT included,
		// reports a loss.
		GameOps.LevelEnded( 
			level.LevelNumber, 
			level.Conclusion == LevelConclusion.WIN, 
			extraArgs 
		);
	}

	private void HandleReviveConsumed() {
		// Both revive handlers share one event name and differ only in the accepted flag.
		ReportEvent( ANALYTICS_EVENT_LEVEL_REVIVE, "level", m_level.LevelNumber, "accepted", true );
	}

	private void HandleReviveDeclined() {
		ReportEvent( ANALYTICS_EVENT_LEVEL_REVIVE, "level", m_level.LevelNumber, "accepted", false );
	}

	private void HandlePlayerCrashed( Player player, CollideableBase obstacle ) {
		// Gets -1 when the level has no current chunk object.
		float tileZPos = GetPlayerTile();
		ReportEvent( 
			ANALYTICS_EVENT_PLAYER_CRASHED , 
			"level", m_level.LevelNumber , 
			"chunk_id", m_level.CurrentChunk != null ? m_level.CurrentChunk.ChunkID : m_level.CurrentChunkId ,
			"chunk_tile", (double)tileZPos ,
			"obstacle", obstacle.Type.ToString()
		);
	}

	private void HandleGameLoadComplete() {
		ReportEvent( ANALYTICS_EVENT_GAME_STARTED );
	}

	private void HandleGameLockedLevelSelected( LevelData level ) {
		int levelNumber = WorldManager.GetLevelNumberByPath( level.LevelPath );
		ReportEvent( ANALYTICS_EVENT_GAME_LOCKED_LEVEL_SELECTED , "level", levelNumber );
	}

	private void HandlePickupCollected( PickupBase pickup ) {
		// Coins, life orbs, teleporters and NONE are not reported; every other pickup type is
		// logged as an activated powerup.
		if ( pickup.PickupType == PickupTypes.COIN || pickup.PickupType == PickupTypes.NONE 
			|| pickup.PickupType == PickupTypes.LIFEORB || pickup.PickupType == PickupTypes.TELEPORTER ) 
		{
			return;
		}
		float tileZPos = GetPlayerTile();
		ReportEvent( 
			ANALYTICS_EVENT_POWERUP_ACTIVATED , 
			"level", m_level.LevelNumber , 
			"chunk_id", m_level.CurrentChunk != null ? m_level.CurrentChunk.ChunkID : m_level.CurrentChunkId , 
			"chunk_tile", (double)tileZPos,
			"powerup", pickup.PickupType.ToString()
		);
	}

	private void HandleStoreTransactionEnded( bool success, IAPProduct product ) {
		// A null product still produces an event, with empty strings for product, price and
		// currency.
		ReportEvent( ANALYTICS_EVENT_PURCHASE_ENDED, 
			"success", success, 
			"product", product != null ? product.productId : string.Empty, 
			"price", product != null ? product.price : string.Empty, 
			"currency", product != null ? product.currency : string.Empty
		);
	}

	private void HandleGameProfileCreated() {
		ReportEvent( ANALYTICS_EVENT_GAME_FIRST_LAUNCH );
	}

	//--------------------------------------------------------------------------------

	private void ReportEvent( string eventName, params object[] args ) {
		// args is passed on unchanged as alternating key and value entries.
		GameOps.ReportEvent( eventName, args );
	}

	/// <summary>
	/// The result is the player's z distance from the current chunk's origin; a player at z 112.5
	/// in a chunk at z 100 gives 12.5.
	/// </summary>
	private float GetPlayerTile() {
		if( m_level.CurrentChunk != null ) {
			return m_player.transform.position.z - m_level.CurrentChunk.transform.position.z;
		}
		return -1;
	}

}
