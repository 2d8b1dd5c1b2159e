/*
 * Tween disable conditions signed like Direction, and a choice of doing nothing or enabling then
 * playing.
 */
namespace AnimationOrTween {
	public enum DisableCondition {
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	public enum EnableCondition {
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
