/*
 * Categories of collideable things, grouped as aliens, objects and utility items, and a separate
 * two-value variant enum.
 */
using System;
using UnityEngine;

public enum CollideableType {
    // Alien
    ALIEN_WORM = 0,
    ALIEN_ROCK,
    ALIEN_GIRAFFE,
    ALIEN_DEER,
    ALIEN_ELEPHANT,
    
    // Object
    OBJECT_ROCK,
    OBJECT_ZIT,
    OBJECT_HOVERING_PLATFORM,
    OBJECT_ELEVATED_PLATFORM,
    OBJECT_WALL,

    // GameObject
    OBJECT_TRAMPOLINE,

    // Util
    COLLECTIBLE,
    BREAKABLE_CRYSTAL,

    /// <summary>
    /// Only NONE, not UNDEFINED, is marked as matching no collideable.
    /// </summary>
    UNDEFINED,

    // Sentinel that matches no collideable
    NONE,
}

public enum CollideableVariant {
    GRASSY = 0,
    ROCKY,
}
