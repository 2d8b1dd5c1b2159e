/// <summary>
/// Easing curves: eight families from quadratic to bounce, each with in, out and in-out forms
/// numbered consecutively, so OUT_SINE is 7, and LINEAR comes last at 24.
/// </summary>
public enum EasingType {
    // Quadratics
    IN_QUADRATIC = 0,
    OUT_QUADRATIC,
    IN_OUT_QUADRATIC,

    // Cubics
    IN_CUBIC,
    OUT_CUBIC,
    IN_OUT_CUBIC,

    // Sine
    IN_SINE,
    OUT_SINE,
    IN_OUT_SINE,

    // Exponential
    IN_EXPONENTIAL,
    OUT_EXPONENTIAL,
    IN_OUT_EXPONENTIAL,

    // Circular
    IN_CIRCULAR,
    OUT_CIRCULAR,
    IN_OUT_CIRCULAR,

    // Elastic
    IN_ELASTIC,
    OUT_ELASTIC,
    IN_OUT_ELASTIC,

    // Back
    IN_BACK,
    OUT_BACK,
    IN_OUT_BACK,

    // Bounce
    IN_BOUNCE,
    OUT_BOUNCE,
    IN_OUT_BOUNCE,

    // Linear
    LINEAR,
}
