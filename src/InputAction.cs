/*
 * Input actions numbered from zero: jump, slide, left, right and activate.
 */
using UnityEngine;

public enum InputAction {
    JUMP = 0,
    SLIDE,
    LEFT,
    RIGHT,
    ACTIVATE,
}
