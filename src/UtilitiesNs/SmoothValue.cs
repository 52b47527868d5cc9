/*
 * Holds StartValue until the accumulated time reaches StartInterval. It then moves linearly to
 * TargetValue, which it reaches at TargetInterval. Feed frame time to Update, and call Reset to
 * restart.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
	/// <summary>
	/// 平滑数值
	/// </summary>
	[Serializable]
	public class SmoothValue
	{
		[LabelText("起始值")]public float StartValue;
		[LabelText("最大值")]public float TargetValue;

		[LabelText("起始间隔")]public float StartInterval;
		[LabelText("持续时间")]public float TargetInterval; 

		[NonSerialized]
		[LabelText("当前数值")]
		public float CurrentValue;

		private float timer;

		public SmoothValue()
		{
		}

		public SmoothValue(float startValue, float targetValue, float startInterval, float targetInterval)
		{
			StartValue = startValue;
			TargetValue = targetValue;
			StartInterval = startInterval;
			TargetInterval = targetInterval;
			CurrentValue = StartValue;
		}

		public void Reset()
		{
			CurrentValue = StartValue;
			timer = 0;
		}

		public float Update(float deltaTime)
		{
			timer += deltaTime;
			if (timer < StartInterval)
			{
				CurrentValue = StartValue;
			}
			else
			{
				// TargetInterval counts from zero. Example: values 0 to 10 with intervals 1 and 3,
				// at timer 2, give a fraction of 0.5, so the value is 5.
				var value = Mathf.Clamp01((timer - StartInterval) / (TargetInterval - StartInterval));
				CurrentValue = Mathf.Lerp(StartValue, TargetValue, value);
			}

			return CurrentValue;
		}
	}
}
