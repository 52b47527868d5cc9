/*
 * Frame-spread updater that passes each element the time since its own last update instead of the
 * frame delta.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
   /// <summary>
   /// <see cref="FrameSpreadUpdater{T}"/>
   /// </summary>
   public class FrameSpreadElementUpdater<T> : FrameSpreadUpdater<T>
      where T : IFrameSpreadElement
   {
      public FrameSpreadElementUpdater(IReadOnlyList<T> listToUpdate, Action<float, T> updateAction) : 
         base(listToUpdate, updateAction)
      {
      }

      protected override int UpdateElements(float deltaTime)
      {
         float curTime = Time.time;
         int count = 0;
         for (; count < elementsPerUpdate && currentIndex < listToUpdate.Count; count++)
         {
            var element = listToUpdate[currentIndex++];
            // An element whose LastUpdateTime is zero or less gets deltaTime. Otherwise, with a
            // last time of 4.5 and a current time of 5.0, dt is 0.5 seconds of scaled time.
            float dt = element.LastUpdateTime <= 0 ? deltaTime : curTime - element.LastUpdateTime;
            element.LastUpdateTime = curTime;
            updateAction(dt, element);
         }

         return count;
      }
   }
}
