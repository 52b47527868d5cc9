/*
 * Spreads work over a list across frames. Each Update either counts down a cooldown, or runs
 * updateAction on the next batch starting at currentIndex, times it, and sizes the next batch.
 * After the last element the index wraps to 0 and the cooldown restarts from updateInterval. The
 * list must be non-null, and it is read live.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
   /// <summary>
   /// 扩散更新器, 将需要定时更新的工作平均扩散到每一帧, 以减少应该性能压力.
   /// </summary>
   public class FrameSpreadUpdater<T>
   {
      protected readonly IReadOnlyList<T> listToUpdate;
      protected readonly Action<float, T> updateAction;
      // 全部元素更新一次需要的帧数
      protected int maxDurationFrame = 30;
      // 每次更新元素期望消耗的时间(秒)
      protected double updateDuration = 0.002f;
      // 根据上次更新耗时计算出的理想更新数量
      protected int idealQuantity;
      // 每次更新间隔
      protected float updateInterval;
      // 随时间计算的值, 到0时立即更新元素
      protected float updateCD;
      // 刷新当前更新的索引
      protected int currentIndex;
      // 刷新时每次更新的元素数量
      protected int elementsPerUpdate = 1;
      // 每次更新最多更新的元素数量, 不论如何基于时间的计算, 每次更新都不会让数量超过这个值
      protected int maxElementsPerUpdate = 1;

      /// <summary>
      /// 每次更新元素期望消耗的时间(秒)
      /// </summary>
      public double UpdateDuration { get => updateDuration;	set => updateDuration = value; }

      /// <summary>
      /// 全部元素更新一次需要的帧数
      /// </summary>
      public int MaxDurationFrame { get => maxDurationFrame;	set => maxDurationFrame = value; }

      /// <summary>
      /// 每次更新间隔
      /// </summary>
      public float UpdateInterval { get => updateInterval;	set => updateInterval = value; }

      /// <summary>
      /// 每次更新最多更新的元素数量, 不论如何基于时间的计算, 每次更新都不会让数量超过这个值
      /// </summary>
      public int MaxElementsPerUpdate { get => maxElementsPerUpdate;	set => maxElementsPerUpdate = value; }

      public FrameSpreadUpdater(IReadOnlyList<T> listToUpdate, Action<float, T> updateAction)
      {
         this.listToUpdate = listToUpdate;
         this.updateAction = updateAction;
      }
      
      /// <summary>
      /// 为了计时效率, 建议每帧执行, 多次执行会降低该函数本身的时间, 但不会性能压力不会上升
      /// </summary>
      public virtual void Update(float deltaTime)
      {
         if (listToUpdate.Count <= 0)
         {
            return;
         }
         
         if (updateCD > 0)
         {
            // The cooldown counts unscaled time, so it runs even when the time scale is 0; the
            // passed deltaTime is not used here.
            updateCD -= Time.unscaledDeltaTime;
            return;
         }
         
         double startTime = Time.realtimeSinceStartupAsDouble;
         int count = UpdateElements(deltaTime);
         if (count > 0)
         {
            double duration = Time.realtimeSinceStartupAsDouble - startTime;
            // Example: 10 elements in 0.001 s is 0.0001 s each, so with updateDuration 0.002
            // idealQuantity becomes 20. A measured duration of 0 gives infinity, which Math.Min
            // caps at int.MaxValue before the cast.
            idealQuantity = (int)Math.Min(Math.Round(updateDuration / (duration / count)), int.MaxValue);
         }
		 
         // 一轮更新结束
         if (currentIndex >= listToUpdate.Count)
         {
            currentIndex = 0;
            updateCD = updateInterval;
         }
         
         // With 300 elements and maxDurationFrame 30, the batch lies between 10 and 300. Its share
         // of that gap is updateDuration divided by the unscaled time since startup, so at 1 s
         // that is round(10 + 290 × 0.002) = 11. The batch is then limited to idealQuantity, and
         // always to maxElementsPerUpdate, which defaults to 1.
         var lowerBound = Mathf.Max(listToUpdate.Count / maxDurationFrame, 1);
         var upperBound = listToUpdate.Count;
         // Only when Count / maxDurationFrame is at least Count, as with a one-element list, does
         // the batch cover the whole list.
         if (lowerBound >= upperBound)
         {
            elementsPerUpdate = upperBound;
         }
         else
         {
            // 过了多少时间了
            var timeScale = updateDuration / Time.unscaledTimeAsDouble;
            // 对计算结果进行限制, 避免不直观的表现
            elementsPerUpdate = (int)Math.Round(lowerBound + (upperBound - lowerBound) *
               Math.Clamp(timeScale, 0, 1));
            
            // 如果这次耗时超出正常值, 就依据本次工作量来减少更新元素的数量
            elementsPerUpdate = Mathf.Min(elementsPerUpdate, Mathf.Max(idealQuantity, 1));
         }
         
         // 限制最大数量
         elementsPerUpdate = Mathf.Min(elementsPerUpdate, maxElementsPerUpdate);
      }

      protected virtual int UpdateElements(float deltaTime)
      {
         int count = 0;
         // currentIndex carries over between calls, so each batch resumes where the last one
         // stopped and ends early at the end of the list.
         for (; count < elementsPerUpdate && currentIndex < listToUpdate.Count; count++)
         {
            var element = listToUpdate[currentIndex++];
            updateAction(deltaTime, element);
         }

         return count;
      }
   }
}
