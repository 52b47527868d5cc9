/*
 * Moves a ScrollRect's normalized position on each axis that has a scrollbar, clamping it into a
 * range that UIUtility.GetNormalizeValue computes for the target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FrameworkNs.UtilitiesNs
{
   public class FocusScrollElement : MonoBehaviour
   {
      [SerializeField] private ScrollRect scrollRect;

      public void Focus(RectTransform target)
      {
         if (scrollRect == null)
         {
            return;
         }

         // Unity's overloaded bool conversion also treats destroyed objects as missing.
         if (!scrollRect.viewport)
         {
            return;
         }

         if (!scrollRect.content)
         {
            return;
         }

         if (!target)
         {
            return;
         }

         if (scrollRect.horizontalScrollbar)
         {
            var rate = UIUtility.GetNormalizeValue(scrollRect.viewport, scrollRect.content, target, 0, 0);
            // Min and Max put the two returned values in order, so either order works; a position
            // already inside the range is left unchanged.
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp(scrollRect.horizontalNormalizedPosition, 
               Mathf.Min(rate.x, rate.y), Mathf.Max(rate.x, rate.y));
         }

         if (scrollRect.verticalScrollbar)
         {
            // The vertical case passes 1 where the horizontal case passes 0.
            var rate = UIUtility.GetNormalizeValue(scrollRect.viewport, scrollRect.content, target, 1, 0);
            scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, 
               Mathf.Min(rate.x, rate.y), Mathf.Max(rate.x, rate.y));
         }
      }
   }
}
