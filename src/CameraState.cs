/// <summary>
/// Camera modes numbered from zero; COUNT is 12, the number of modes before it.
/// </summary>
public enum CameraState {
    INTRO = 0,
    OUTRO,
    DEATH,

    RUN,
    RUN_HIGH,
    ROLL,
    ROLL_GIRAFFE,
    LAUNCHED,
    GIANT,

    TELEPORT,
    TRANSITION,

    DEFAULT,

    COUNT
}
