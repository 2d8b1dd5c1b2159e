/*
 * Four move directions numbered from zero, with NONE as the fifth value.
 */
using UnityEngine;

public enum MoveDirection {
    FORWARD = 0,
    BACK,
    LEFT,
    RIGHT,
    NONE,
}
