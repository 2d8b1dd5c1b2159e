using UnityEngine;


/// <summary>
/// Standard easing curves: Apply maps time in [0, totalTime] from start to end.
/// </summary>
public class Easing
{
	/// <summary>
	/// Apply the specified easing to the supplied data
	/// </summary>
	/// <param name="start">the starting value</param>
	/// <param name="end">the ending value</param>
	/// <param name="currentTime">the current time</param>
	/// <param name="totalTime">the total duration, you are willing to take</param>
	/// <param name="easingType">the easing type to use</param>
	/// <param name="param">a param to adjust the movement behavior, used by the elastic, back and bounce easings</param>
	/// <returns>The value with the current easing applied.</returns>
	public static float Apply(float start, float end, float currentTime, float totalTime, EasingType easingType = EasingType.LINEAR, float param = 1.0f)
	{
		// Zero duration jumps to end; this check comes before the time clamps, so currentTime is
		// ignored.
		if (totalTime == 0.0f) // prevent div by 0
			return end;		
		
		// Times at or before zero give start, and at or after totalTime give end exactly, which
		// callers can test for equality.
		if (currentTime < 0.0f || currentTime == 0.0f)
			return start;
		
		if (currentTime >= totalTime)
			return end;

		float change = end - start;

		switch (easingType)
		{
			case EasingType.IN_QUADRATIC:
			{
				// Inline /= turns currentTime into a 0 to 1 fraction that is reused in the same
				// expression. Example: 0.5 of 2s gives t 0.25, so start plus change times 0.0625.
				return change * (currentTime /= totalTime) * currentTime + start;
			}

			case EasingType.OUT_QUADRATIC:
			{
				return -change * (currentTime /= totalTime) * (currentTime - 2.0f) + start;
			}

			case EasingType.IN_OUT_QUADRATIC:
			{
				// Halves the time so t runs 0 to 2; the first half eases in, and the second half
				// is shifted by the pre-decrement.
				if ((currentTime /= totalTime / 2.0f) < 1.0f)
					return change / 2.0f * currentTime * currentTime + start;

				return -change / 2.0f * ((--currentTime) * (currentTime - 2.0f) - 1.0f) + start;
			}

			case EasingType.IN_CUBIC:
			{
				return change * (currentTime /= totalTime) * currentTime * currentTime + start;
			}

			case EasingType.OUT_CUBIC:
			{
				return change * ((currentTime = currentTime / totalTime - 1.0f) * currentTime * currentTime + 1.0f) + start;
			}

			case EasingType.IN_OUT_CUBIC:
			{
				if ((currentTime /= totalTime / 2.0f) < 1.0f)
					return change / 2.0f * currentTime * currentTime * currentTime + start;

				return change / 2.0f * ((currentTime -= 2.0f) * currentTime * currentTime + 2.0f) + start;
			}

			case EasingType.IN_SINE:
			{
				return change * (1.0f - Mathf.Cos(currentTime / totalTime * (Mathf.PI / 2.0f))) + start;
			}

			case EasingType.OUT_SINE:
			{
				return change * Mathf.Sin(currentTime / totalTime * (Mathf.PI / 2.0f)) + start;
			}

			case EasingType.IN_OUT_SINE:
			{
				return change / 2.0f * (1 - Mathf.Cos(Mathf.PI * currentTime / totalTime)) + start;
			}

			case EasingType.IN_EXPONENTIAL:
			{
				// Does not hit start exactly near zero: at t 0 the factor is 2^-10, about 0.001.
				return change * Mathf.Pow(2.0f, 10.0f * (currentTime / totalTime - 1.0f)) + start;
			}

			case EasingType.OUT_EXPONENTIAL:
			{
				return change * (-Mathf.Pow(2.0f, -10.0f * currentTime / totalTime) + 1.0f) + start;
			}

			case EasingType.IN_OUT_EXPONENTIAL:
			{
				if ((currentTime /= totalTime / 2.0f) < 1.0f)
					return change / 2.0f * Mathf.Pow(2.0f, 10.0f * (currentTime - 1.0f)) + start;
			
				return change / 2.0f * (-Mathf.Pow(2.0f, -10.0f * --currentTime) + 2.0f) + start;
			}

			case EasingType.IN_CIRCULAR:
			{
				return change * (1.0f - Mathf.Sqrt(1.0f - (currentTime /= totalTime) * currentTime)) + start;
			}

			case EasingType.OUT_CIRCULAR:
			{
				return change * Mathf.Sqrt(1.0f - (currentTime = currentTime / totalTime - 1.0f) * currentTime) + start;
			}

			case EasingType.IN_OUT_CIRCULAR:
			{
				if ((currentTime /= totalTime / 2.0f) < 1.0f)
					return change / 2.0f * (1.0f - Mathf.Sqrt(1.0f - currentTime * currentTime)) + start;

				return change / 2.0f * (Mathf.Sqrt(1.0f - (currentTime -= 2.0f) * currentTime) + 1.0f) + start;
			}

			case EasingType.IN_ELASTIC:
			{
				// Period is 30% of totalTime scaled by param, and s shifts the sine a quarter
				// period.
				float p = totalTime * 0.3f * param;
				float a = change;
				float s = p / 4.0f;
				
				// currentTime becomes the 0 to 1 fraction minus 1, so the curve is the same for any
				// totalTime.
				return -(a * Mathf.Pow(2.0f, 10.0f * (currentTime = currentTime / totalTime - 1.0f)) * Mathf.Sin((currentTime * totalTime - s) * (2.0f * Mathf.PI) / p)) + start;
			}

			case EasingType.OUT_ELASTIC:
			{
				float p = totalTime * 0.3f * param;
				float a = change;
				float s = p / 4.0f;

				return a * Mathf.Pow(2.0f, -10.0f * (currentTime /= totalTime)) * Mathf.Sin((currentTime * totalTime - s) * (2.0f * Mathf.PI) / p) + change + start;
			}

			case EasingType.IN_OUT_ELASTIC:
			{
				float p = totalTime * 0.3f * 1.5f * param;
				float a = change;
				float s = p / 4.0f;

				// Halves the time so t runs 0 to 2, as the other in-out easings do.
				if ((currentTime /= totalTime / 2.0f) < 1.0f)
				{
					return -0.5f * (a * Mathf.Pow(2.0f, 10.0f * (currentTime -= 1.0f)) * Mathf.Sin((currentTime * totalTime - s) * (2.0f * Mathf.PI) / p)) + start;
				}
				else
				{
					return a * Mathf.Pow(2.0f, -10.0f * (currentTime -= 1.0f)) * Mathf.Sin((currentTime * totalTime - s) * (2.0f * Mathf.PI) / p) * 0.5f + change + start;
				}
			}

			case EasingType.IN_BACK:
			{
				// 1.70158 sets about a 10% overshoot below start; param scales it.
				float s = 1.70158f * param;
				
				return change * (currentTime /= totalTime) * currentTime * ((s + 1.0f) * currentTime - s) + start;
			}

			case EasingType.OUT_BACK:
			{
				float s = 1.70158f * param;

				return change * ((currentTime = currentTime / totalTime - 1) * currentTime * ((s + 1.0f) * currentTime + s) + 1.0f) + start;
			}

			case EasingType.IN_OUT_BACK:
			{
				float s = 1.70158f * param;
				
				if ((currentTime /= totalTime / 2.0f) < 1.0f)
				{
					// 1.525 scales the overshoot for the in-out version.
					float sBis = s * 1.525f;
					return change / 2.0f * (currentTime * currentTime * ((sBis + 1.0f) * currentTime - sBis)) + start;
				}
				else
				{
					float sBis = s * 1.525f;
					return change / 2.0f * ((currentTime -= 2.0f) * currentTime * ((sBis + 1.0f) * currentTime + sBis) + 2.0f) + start;
				}
			}

			case EasingType.IN_BOUNCE:
			{
				// Mirrors OUT_BOUNCE in time and value.
				return change - Apply(0.0f, change, totalTime - currentTime, totalTime, EasingType.OUT_BOUNCE, param) + start;
			}

			case EasingType.OUT_BOUNCE:
			{
				// Four parabolic arcs split at 1, 2, 2.5 and 2.75 over 2.75. Example: t 0.2 gives
				// 7.5625 x 0.04, about 0.30 of change.
				if ((currentTime = currentTime / totalTime) < (1.0f / 2.75f))
					return change * (param * 7.5625f * currentTime * currentTime) + start;

				if (currentTime < (2.0f / 2.75f))
					return change * (param * 7.5625f * (currentTime -= (1.5f / 2.75f)) * currentTime + 0.75f) + start;

				if (currentTime < (2.5f / 2.75f))
					return change * (param * 7.5625f * (currentTime -= (2.25f / 2.75f)) * currentTime + 0.9375f) + start;

				return change * (param * 7.5625f * (currentTime -= (2.625f / 2.75f)) * currentTime + 0.984375f) + start;
			}

			case EasingType.IN_OUT_BOUNCE:
			{
				if (currentTime < totalTime / 2)
					return Apply(0.0f, change, currentTime * 2.0f, totalTime, EasingType.IN_BOUNCE, param) * 0.5f + start;

				return Apply(0.0f, change, currentTime * 2.0f - totalTime, totalTime, EasingType.OUT_BOUNCE, param) * 0.5f + change * 0.5f + start;
			}

			case EasingType.LINEAR:
			{
				return change * (currentTime / totalTime) + start;
			}
		}

		// Reached only for an EasingType not handled above.
		return 0.0f;
	}

	/// <summary>
	/// Apply the specified easing to a value of <see cref="UnityEngine.Vector3"/>
	/// </summary>
	/// <param name="start">the starting value</param>
	/// <param name="end">the ending value</param>
	/// <param name="currentTime">the current time</param>
	/// <param name="totalTime">the total duration, you are willing to take</param>
	/// <param name="easingType">the easing type to use</param>
	/// <param name="param">a param to adjust the movement behavior, used by the elastic, back and bounce easings</param>
	/// <returns>The value with the current easing applied.</returns>
	public static Vector3 Apply(Vector3 start, Vector3 end, float currentTime, float totalTime, EasingType easingType = EasingType.LINEAR, float param = 1.0f)
	{
		// Each axis is eased on its own with the same curve and timing.
		return new Vector3(Apply(start.x, end.x, currentTime, totalTime, easingType, param),
							Apply(start.y, end.y, currentTime, totalTime, easingType, param),
							Apply(start.z, end.z, currentTime, totalTime, easingType, param));
	}

	/// <summary>
	/// Apply the specified easing to a value of <see cref="UnityEngine.Quaternion"/>
	/// </summary>
	/// <param name="start">the starting value</param>
	/// <param name="end">the ending value</param>
	/// <param name="currentTime">the current time</param>
	/// <param name="totalTime">the total duration, you are willing to take</param>
	/// <param name="easingType">the easing type to use</param>
	/// <param name="param">a param to adjust the movement behavior, used by the elastic, back and bounce easings</param>
	/// <returns>The value with the current easing applied.</returns>
	public static Quaternion Apply(Quaternion start, Quaternion end, float currentTime, float totalTime, EasingType easingType = EasingType.LINEAR, float param = 1.0f)
	{
		// The curve's 0 to 1 output drives Slerp, so the end clamps give exact start and end
		// rotations.
		float value = Apply(0, 1.0f, currentTime, totalTime, easingType, param);
		return Quaternion.Slerp(start, end, value);
	}

	/// <summary>
	/// Apply the specified easing to a value of <see cref="UnityEngine.Color"/>
	/// </summary>
	/// <param name="start">the starting value</param>
	/// <param name="end">the ending value</param>
	/// <param name="currentTime">the current time</param>
	/// <param name="totalTime">the total duration, you are willing to take</param>
	/// <param name="easingType">the easing type to use</param>
	/// <param name="param">a param to adjust the movement behavior, used by the elastic, back and bounce easings</param>
	/// <returns>The value with the current easing applied.</returns>
	public static Color Apply(Color start, Color end, float currentTime, float totalTime, EasingType easingType = EasingType.LINEAR, float param = 1.0f)
	{
		float value = Apply(0.0f, 1.0f, currentTime, totalTime, easingType, param);
		return Color.Lerp(start, end, value);
	}

	public static float ApplyAngle(float start, float end, float currentTime, float totalTime, EasingType easingType = EasingType.LINEAR, float param = 1.0f)
	{
		float t = Apply(0.0f, 1.0f, currentTime, totalTime, easingType, param);
		// LerpAngle takes the short way around, so 350 to 10 moves through 0.
		return Mathf.LerpAngle(start, end, t);
		
	}
}
