using UnityEngine;

/// <summary>
/// GENERIC is 0 and therefore the default value of an unset field.
/// </summary>
public enum PickupTypes {
    GENERIC = 0,
    COIN,
    TIMEWARP,
    TELEPORTER,
    MAGNET,
    MULTIPLIER,
    LIFEORB,

    // Generic because not placeable in a path, tied to an achievement
    BADGE,

    // Sentinels that match no pickup
    NONE,
    ERROR,
}
