/*
 * Adds a float Range to System.Random. For example, NextDouble 0.25 with min 2 and max 6 lerps to
 * 3.
 */
using System.Runtime.CompilerServices;

namespace FrameworkNs.UtilitiesNs
{
	public static class RandomUtil
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static float Range(this System.Random random, float min, float max)
		{
			return UnityEngine.Mathf.Lerp(min, max, (float)random.NextDouble());
		}
	}
}
