/*
 * Extension methods that queue an Action on the TimerManager singleton in the Game scope, to run
 * after a time delay or a number of frames.
 */
using System;

namespace FrameworkNs.UtilitiesNs
{
	public static class TimerUtility
	{
		public static void DelayCall(this Action action, float delayTime, TimeMode timeMode)
		{
			Singleton <TimerManager>.Instance.AddDelayCall(delayTime, timeMode, action, TimerScope.Game);
		}

		public static void DelayFrameCall(this Action action, int delayFrameCount)
		{
			Singleton <TimerManager>.Instance.AddDelayFrameCall(delayFrameCount, action, TimerScope.Game);
		}

		public static void NextFrameCall(this Action action, int delayFrameCount)
		{
			Singleton <TimerManager>.Instance.AddDelayFrameCall(delayFrameCount, action, TimerScope.Game);
		}
	}
}
