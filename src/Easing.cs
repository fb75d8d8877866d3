/*
 * Cubic ease-in-out on 0 to 1: 0.25 gives 0.0625, and 0.75 gives 0.9375.
 */
using UnityEngine;

public enum EasingType
{
	Cubic
}

public static class Easing
{
	public static float EaseInOut(float t, EasingType type)
	{
		if (t < 0.5f)
		{
			return 4f * t * t * t;
		}
		float f = 2f - 2f * t;
		return 1f - f * f * f / 2f;
	}
}
