using UnityEngine;

/// <summary>
/// MOVE_LEFT is 0 and therefore the default value of an unset field.
/// </summary>
public enum PlayerCharacterActions {
    MOVE_LEFT = 0,
    MOVE_RIGHT,
    JUMP,
    LAUNCH,
    SLIDE,
    DROP,
    STUMBLE,

    // Sentinel that matches no action
    ERROR,
}
