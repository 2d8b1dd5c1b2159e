/*
 * How a level concluded, and whether a level is locked, unlocked or complete.
 */
using UnityEngine;

public enum LevelConclusion {
    WIN = 0,
    LOSE,
    CRASH,
    ABORT,
};

public enum LevelLockState {
    LOCKED = 0,
    UNLOCKED,
    COMPLETE,
};
