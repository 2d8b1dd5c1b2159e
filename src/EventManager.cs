/*
 * Central publish/subscribe hub for game-wide notifications: each notification has a delegate type
 * fixing its arguments, a static event holding the subscribers, and a Raise method that invokes
 * the event only when at least one handler is attached. Publishers call a Raise method, and
 * subscribers attach with += and detach with -=, so neither side holds a reference to the other.
 * In the shown code, Game subscribes to data-load completion and raises the load-complete and
 * pause notifications, and InputManager raises one input notification per recognised key or
 * gesture. Handlers run synchronously inside the Raise call, in the order they were attached.
 */
using UnityEngine;

/// <summary>
/// Because the class is static, the events and their subscriber lists live for the whole run of the
/// app, across scene loads. A subscriber stays referenced until it detaches, which is why Game
/// pairs += in OnEnable with -= in OnDisable.
/// </summary>
public static class EventManager
{
    // ---------------------------------------------------------------------------
    // Common delegates
    // ---------------------------------------------------------------------------
    public delegate void MenuScreenShown(MenuScreen screen);
    /// <summary>
    /// Each delegate in this block fixes the argument list a handler must accept; a method with a
    /// different signature will not compile when attached to the matching event.
    /// </summary>
    public delegate void MenuScreenHidden(MenuScreen screen);
    /// <summary>
    /// buttonName is a plain string, so handlers must compare it against the exact text the raiser
    /// passes.
    /// </summary>
    public delegate void MenuButtonPressed(MenuScreen screen, string buttonName);
    /// <summary>
    /// Takes no arguments. Game reacts to it by advancing its load state, running profile
    /// initialisation and marking the game loaded, all before the Raise call returns.
    /// </summary>
    public delegate void DataLoadComplete();
    /// <summary>
    /// Raised from Game.Update once data is loaded and the store is either unavailable or ready.
    /// Game has already switched to its ready state by then, so Game.Loaded reads true inside
    /// handlers.
    /// </summary>
    public delegate void GameLoadComplete();
    public delegate void GameProfileCreated();
    public delegate void GameLockedLevelSelected(LevelData level);
    /// <summary>
    /// InputManager passes LEFT, RIGHT, JUMP, SLIDE or ACTIVATE here, raising at most one per
    /// frame.
    /// </summary>
    public delegate void InputEvent(InputAction action);
    /// <summary>
    /// Both tutorial delegates carry the InputAction meant to dismiss the tutorial, which is the
    /// same type InputEvent reports.
    /// </summary>
    public delegate void TutorialTriggered(InputAction dismissAction);
    public delegate void TutorialActivated(InputAction dismissAction);
    public delegate void TutorialDismissed();
    // ---------------------------------------------------------------------------
    // Game
    // ---------------------------------------------------------------------------
    public delegate void ChunkEntered(Chunk chunk);
    public delegate void ChunkRemoved(Chunk chunk);

    // Level
    public delegate void LevelStarted(Level level);
    /// <summary>
    /// The level delegates all take the Level concerned; the order in which they fire is decided by
    /// their raisers, not by this class.
    /// </summary>
    public delegate void LevelEnded(Level level);
    public delegate void LevelInitialized(Level level);
    public delegate void LevelOutroStarted(Level level);
    public delegate void LevelOutroEnded(Level level);
    public delegate void LevelOutroWinEnded(Level level);
    public delegate void GoalComplete(GoalBase goal);

    // Player Character
    public delegate void PlayerAnimationStarted(string clipName);
    /// <summary>
    /// The animation start notification identifies the clip only by its name string, and this and
    /// the other ended delegates take no arguments at all.
    /// </summary>
    public delegate void PlayerAnimationEnterEnded();
    public delegate void PlayerAnimationExitEnded();
    public delegate void PlayerAnimationOutroEnded();
    /// <summary>
    /// PlayerLanded and PlayerGroundChanged share one signature but are separate delegate types, so
    /// one handler method can be attached to both events while each event keeps its own subscriber
    /// list.
    /// </summary>
    public delegate void PlayerLanded(Player player, CollideableBase groundObject);
    public delegate void PlayerGroundChanged(Player player, CollideableBase groundObject);
    public delegate void PlayerJumpStarted(Player player);
    public delegate void PlayerAirborne(Player player);
    public delegate void PlayerStumbledSideways(Player player, CollideableBase obstacle);
    public delegate void PlayerCrashed(Player player, CollideableBase other);
    public delegate void PlayerPerformedAction(Player player, PlayerCharacterActions action);

    // Environment
    public delegate void PickupCollected(PickupBase pickup);
    public delegate void ObjectBroken(CollideableBase obj);

    // Powerups
    public delegate void MagnetPowerupStarted(PowerupMagnet magnet);
    public delegate void MagnetPowerupEnded(PowerupMagnet magnet);
    /// <summary>
    /// MagnetPullUpdated also passes a Vector3 point. Vector3 is a struct, so each handler gets its
    /// own copy, and changing it does not affect the raiser.
    /// </summary>
    public delegate void MagnetPullUpdated(PowerupMagnet magnet, Vector3 point);
    public delegate void MultiplierPowerupStarted(PowerupMultiplier multiplier);
    public delegate void MultiplierPowerupEnded(PowerupMultiplier multiplier);
    public delegate void TimewarpPowerupStarted(PowerupTimewarp timewarp);
    public delegate void TimewarpPowerupEnded(PowerupTimewarp timewarp);
    public delegate void TeleporterPowerupStarted(PowerupTeleporter teleporter);
    public delegate void TeleporterPowerupEnded(PowerupTeleporter teleporter);

    // Miscellaneous
    public delegate void LevelSelected(string levelPath);
    public delegate void ReviveSequenceStarted(Level level);
    public delegate void ReviveSequenceEnded(Level level);
    public delegate void ReviveConsumed();
    public delegate void ReviveDeclined();
    /// <summary>
    /// GamePaused carries true when pausing and false when resuming; Game raises it only after it
    /// has already set Time.timeScale to 0 or 1.
    /// </summary>
    public delegate void GamePaused(bool pause);
    public delegate void UnlockAllLevels();
    
    // ---------------------------------------------------------------------------
    // Events
    // ---------------------------------------------------------------------------
    public static event MenuScreenShown OnMenuScreenShown;
    /// <summary>
    /// Declaring these as events lets outside code only attach and detach handlers. Only code
    /// inside this class can invoke them, which is why each one has a Raise method below.
    /// </summary>
    public static event MenuScreenHidden OnMenuScreenHidden;
    public static event MenuButtonPressed OnMenuButtonPressed;
    /// <summary>
    /// Game attaches its data-load handler here in OnEnable and detaches it in OnDisable.
    /// </summary>
    public static event DataLoadComplete OnDataLoadComplete;
    public static event GameLoadComplete OnGameLoadComplete;
    public static event GameProfileCreated OnGameProfileCreated;
    public static event GameLockedLevelSelected OnGameLockedLevelSelected;
    /// <summary>
    /// Carries every recognised input action from InputManager, whether it came from the keyboard
    /// or a gesture.
    /// </summary>
    public static event InputEvent OnInputEvent;
    public static event TutorialTriggered OnTutorialTriggered;
    public static event TutorialActivated OnTutorialActivated;
    public static event TutorialDismissed OnTutorialDismissed;
    // ---------------------------------------------------------------------------
    // Game
    // ---------------------------------------------------------------------------
    public static event ChunkEntered OnChunkEntered;
    public static event ChunkRemoved OnChunkRemoved;

    // Level
    public static event LevelStarted OnLevelStarted;
    public static event LevelEnded OnLevelEnded;
    public static event LevelInitialized OnLevelInitialized;
    public static event LevelOutroStarted OnLevelOutroStarted;
    public static event LevelOutroEnded OnLevelOutroEnded;
    public static event LevelOutroWinEnded OnLevelOutroWinEnded;
    public static event GoalComplete OnGoalComplete;

    // Player Character
    public static event PlayerAnimationStarted OnPlayerAnimationStarted;
    public static event PlayerAnimationEnterEnded OnPlayerAnimationEnterEnded;
    public static event PlayerAnimationExitEnded OnPlayerAnimationExitEnded;
    public static event PlayerAnimationOutroEnded OnPlayerAnimationOutroEnded;
    public static event PlayerLanded OnPlayerLanded;
    public static event PlayerGroundChanged OnPlayerGroundChanged;
    public static event PlayerJumpStarted OnPlayerJumpStarted;
    public static event PlayerAirborne OnPlayerAirborne;
    public static event PlayerStumbledSideways OnPlayerStumbledSideways;
    public static event PlayerCrashed OnPlayerCrashed;
    public static event PlayerPerformedAction OnPlayerPerformedAction;

    // Environment
    public static event PickupCollected OnPickupCollected;
    public static event ObjectBroken OnObjectBroken;

    // Powerups
    public static event MagnetPowerupStarted OnMagnetPowerupStarted;
    public static event MagnetPowerupEnded OnMagnetPowerupEnded;
    public static event MagnetPullUpdated OnMagnetPullUpdated;
    public static event MultiplierPowerupStarted OnMultiplierPowerupStarted;
    public static event MultiplierPowerupEnded OnMultiplierPowerupEnded;
    public static event TimewarpPowerupStarted OnTimewarpPowerupStarted;
    public static event TimewarpPowerupEnded OnTimewarpPowerupEnded;
    public static event TeleporterPowerupStarted OnTeleporterPowerupStarted;
    public static event TeleporterPowerupEnded OnTeleporterPowerupEnded;

    // Miscellaneous
    public static event LevelSelected OnLevelSelected;
    public static event ReviveSequenceStarted OnReviveSequenceStarted;
    public static event ReviveSequenceEnded OnReviveSequenceEnded;
    public static event ReviveConsumed OnReviveConsumed;
    public static event ReviveDeclined OnReviveDeclined;
    /// <summary>
    /// Handlers receive the new paused state, so one handler can serve both pause and resume.
    /// </summary>
    public static event GamePaused OnGamePaused;
    public static event UnlockAllLevels OnUnlockAllLevels;
    
    // ---------------------------------------------------------------------------
    // RaiseOn___ functions
    // Invokes the relevant event if there are any listeners
    // ---------------------------------------------------------------------------
    public static void RaiseOnMenuScreenShown(MenuScreen screen)
    {
        // An event with no handlers attached is null, and invoking a null delegate throws
        // NullReferenceException. This check turns a raise with no listeners into a no-op, and
        // every Raise method below uses the same guard.
        if (OnMenuScreenShown != null)
        {
            // Invokes every attached handler synchronously, in attach order. If one handler
            // throws, the rest are skipped and the exception propagates to whoever called the
            // Raise method.
            OnMenuScreenShown(screen);
        }
    }

    public static void RaiseOnMenuScreenHidden(MenuScreen screen)
    {
        if (OnMenuScreenHidden != null)
        {
            OnMenuScreenHidden(screen);
        }
    }

    public static void RaiseOnMenuButtonPressed(MenuScreen screen, string buttonName)
    {
        if (OnMenuButtonPressed != null)
        {
            OnMenuButtonPressed(screen, buttonName);
        }
    }

    /// <summary>
    /// Game's handler for this runs PlayerProfile.Initialize inside this call, so the caller does
    /// not continue until the profile has been initialised.
    /// </summary>
    public static void RaiseDataLoadComplete()
    {
        if (OnDataLoadComplete != null)
        {
            OnDataLoadComplete();
        }
    }

    /// <summary>
    /// Game calls this from Update just after leaving its loaded state, so one pass through that
    /// state raises it only once.
    /// </summary>
    public static void RaiseGameLoadComplete()
    {
        if (OnGameLoadComplete != null)
        {
            OnGameLoadComplete();
        }
    }

    public static void RaiseGameProfileCreated()
    {
        if (OnGameProfileCreated != null)
        {
            OnGameProfileCreated();
        }
    }
    
    public static void RaiseGameLockedLevelSelected(LevelData level)
    {
        if (OnGameLockedLevelSelected != null)
        {
            OnGameLockedLevelSelected(level);
        }
    }
    
    /// <summary>
    /// InputManager calls this from its Update. As in every Raise method here, the argument is
    /// passed through unchecked.
    /// </summary>
    public static void RaiseInputEvent(InputAction action)
    {
        if (OnInputEvent != null)
        {
            OnInputEvent(action);
        }
    }

    /// <summary>
    /// Triggered and Activated are separate notifications with the same argument; this class
    /// neither orders them nor links one to the other.
    /// </summary>
    public static void RaiseTutorialTriggered(InputAction dismissAction)
    {
        if (OnTutorialTriggered != null)
        {
            OnTutorialTriggered(dismissAction);
        }
    }

    public static void RaiseTutorialActivated(InputAction dismissAction)
    {
        if (OnTutorialActivated != null)
        {
            OnTutorialActivated(dismissAction);
        }
    }

    /// <summary>
    /// Carries no action, unlike the triggered and activated notifications.
    /// </summary>
    public static void RaiseTutorialDismissed()
    {
        if (OnTutorialDismissed != null)
        {
            OnTutorialDismissed();
        }
    }
    // ------------------------------------------------------------------------
    // Game
    // ------------------------------------------------------------------------
    public static void RaiseChunkEntered(Chunk chunk)
    {
        if (OnChunkEntered != null)
        {
            OnChunkEntered(chunk);
        }
    }

    public static void RaiseChunkRemoved(Chunk chunk)
    {
        if (OnChunkRemoved != null)
        {
            OnChunkRemoved(chunk);
        }
    }

    // Level
    public static void RaiseLevelStarted(Level level)
    {
        if (OnLevelStarted != null)
        {
            OnLevelStarted(level);
        }
    }

    public static void RaiseLevelEnded(Level level)
    {
        if (OnLevelEnded != null)
        {
            OnLevelEnded(level);
        }
    }

    public static void RaiseLevelInitialized(Level level)
    {
        if (OnLevelInitialized != null)
        {
            OnLevelInitialized(level);
        }
    }

    public static void RaiseLevelOutroStarted(Level level)
    {
        if (OnLevelOutroStarted != null)
        {
            OnLevelOutroStarted(level);
        }
    }

    public static void RaiseLevelOutroEnded(Level level)
    {
        if (OnLevelOutroEnded != null)
        {
            OnLevelOutroEnded(level);
        }
    }

    /// <summary>
    /// This is a separate notification from RaiseLevelOutroEnded with the same argument; a handler
    /// attached to one is not called by the other.
    /// </summary>
    public static void RaiseLevelOutroWinEnded(Level level)
    {
        if (OnLevelOutroWinEnded != null)
        {
            OnLevelOutroWinEnded(level);
        }
    }

    /// <summary>
    /// Hands over the GoalBase instance that finished, unchanged.
    /// </summary>
    public static void RaiseGoalComplete(GoalBase goal)
    {
        if (OnGoalComplete != null)
        {
            OnGoalComplete(goal);
        }
    }


    // Player Character
    public static void RaisePlayerAnimationStarted(string clipName)
    {
        if (OnPlayerAnimationStarted != null)
        {
            OnPlayerAnimationStarted(clipName);
        }
    }

    public static void RaisePlayerAnimationEnterEnded()
    {
        if (OnPlayerAnimationEnterEnded != null)
        {
            OnPlayerAnimationEnterEnded();
        }
    }

    public static void RaisePlayerAnimationExitEnded()
    {
        if (OnPlayerAnimationExitEnded != null)
        {
            OnPlayerAnimationExitEnded();
        }
    }

    public static void RaisePlayerAnimationOutroEnded()
    {
        if (OnPlayerAnimationOutroEnded != null)
        {
            OnPlayerAnimationOutroEnded();
        }
    }

    public static void RaisePlayerLanded(Player player, CollideableBase groundObject)
    {
        if (OnPlayerLanded != null)
        {
            OnPlayerLanded(player, groundObject);
        }
    }

    public static void RaisePlayerGroundChanged(Player player, CollideableBase groundObject)
    {
        if (OnPlayerGroundChanged != null)
        {
            OnPlayerGroundChanged(player, groundObject);
        }
    }

    public static void RaisePlayerJumpStarted(Player player)
    {
        if (OnPlayerJumpStarted != null)
        {
            OnPlayerJumpStarted(player);
        }
    }

    public static void RaisePlayerAirborne(Player player)
    {
        if (OnPlayerAirborne != null)
        {
            OnPlayerAirborne(player);
        }
    }

    public static void RaisePlayerStumbledSideways(Player player, CollideableBase obstacle)
    {
        if (OnPlayerStumbledSideways != null)
        {
            OnPlayerStumbledSideways(player, obstacle);
        }
    }

    public static void RaisePlayerCrashed(Player player, CollideableBase other)
    {
        if (OnPlayerCrashed != null)
        {
            OnPlayerCrashed(player, other);
        }
    }

    /// <summary>
    /// The action value is forwarded unchanged; this class does not filter which
    /// PlayerCharacterActions reach handlers.
    /// </summary>
    public static void RaisePlayerPerformedAction(Player player, PlayerCharacterActions action)
    {
        if (OnPlayerPerformedAction != null)
        {
            OnPlayerPerformedAction(player, action);
        }
    }

    // Environment
    public static void RaisePickupCollected(PickupBase pickup)
    {
        if (OnPickupCollected != null)
        {
            OnPickupCollected(pickup);
        }
    }

    public static void RaiseObjectBroken(CollideableBase obj)
    {
        if (OnObjectBroken != null)
        {
            OnObjectBroken(obj);
        }
    }

    // Powerups
    public static void RaiseMagnetPowerupStarted(PowerupMagnet magnet)
    {
        // Each powerup type has its own start and end pair, so a handler for one powerup is not
        // called for another.
        if (OnMagnetPowerupStarted != null)
        {
            OnMagnetPowerupStarted(magnet);
        }
    }

    public static void RaiseMagnetPowerupEnded(PowerupMagnet magnet)
    {
        if (OnMagnetPowerupEnded != null)
        {
            OnMagnetPowerupEnded(magnet);
        }
    }

    public static void RaiseMagnetPullUpdated(PowerupMagnet magnet, Vector3 point)
    {
        if (OnMagnetPullUpdated != null)
        {
            OnMagnetPullUpdated(magnet, point);
        }
    }

    public static void RaiseMultiplierPowerupStarted(PowerupMultiplier multiplier)
    {
        if (OnMultiplierPowerupStarted != null)
        {
            OnMultiplierPowerupStarted(multiplier);
        }
    }

    public static void RaiseMultiplierPowerupEnded(PowerupMultiplier multiplier)
    {
        if (OnMultiplierPowerupEnded != null)
        {
            OnMultiplierPowerupEnded(multiplier);
        }
    }

    public static void RaiseTimewarpPowerupStarted(PowerupTimewarp timewarp)
    {
        if (OnTimewarpPowerupStarted != null)
        {
            OnTimewarpPowerupStarted(timewarp);
        }
    }

    public static void RaiseTimewarpPowerupEnded(PowerupTimewarp timewarp)
    {
        if (OnTimewarpPowerupEnded != null)
        {
            OnTimewarpPowerupEnded(timewarp);
        }
    }

    public static void RaiseTeleporterPowerupStarted(PowerupTeleporter teleporter)
    {
        if (OnTeleporterPowerupStarted != null)
        {
            OnTeleporterPowerupStarted(teleporter);
        }
    }

    public static void RaiseTeleporterPowerupEnded(PowerupTeleporter teleporter)
    {
        if (OnTeleporterPowerupEnded != null)
        {
            OnTeleporterPowerupEnded(teleporter);
        }
    }

    // Miscellaneous
    public static void RaiseLevelSelected(string levelPath)
    {
        if (OnLevelSelected != null)
        {
            OnLevelSelected(levelPath);
        }
    }

    /// <summary>
    /// Revive start and end both take the Level, but consumed and declined take none, so handlers
    /// that need the level must keep it from the start notification.
    /// </summary>
    public static void RaiseReviveSequenceStarted(Level level)
    {
        if (OnReviveSequenceStarted != null)
        {
            OnReviveSequenceStarted(level);
        }
    }

    public static void RaiseReviveSequenceEnded(Level level)
    {
        if (OnReviveSequenceEnded != null)
        {
            OnReviveSequenceEnded(level);
        }
    }

    public static void RaiseReviveConsumed()
    {
        if (OnReviveConsumed != null)
        {
            OnReviveConsumed();
        }
    }

    public static void RaiseReviveDeclined()
    {
        if (OnReviveDeclined != null)
        {
            OnReviveDeclined();
        }
    }

    /// <summary>
    /// Game.PauseGame calls this with true after setting paused and Time.timeScale to 0, and
    /// Game.ResumeGame calls it with false after restoring them, so handlers see the new state
    /// already in place.
    /// </summary>
    public static void RaiseGamePaused(bool pause)
    {
        if (OnGamePaused != null)
        {
            OnGamePaused(pause);
        }
    }

    /// <summary>
    /// Raised with no arguments; nothing in this class tracks whether the levels were unlocked.
    /// </summary>
    public static void RaiseUnlockAllLevels()
    {
        if (OnUnlockAllLevels != null)
        {
            OnUnlockAllLevels();
        }
    }
}
