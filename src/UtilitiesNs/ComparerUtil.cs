/*
 * Builds a Comparison that orders items by a derived key using that key type's default comparer,
 * calling getTarget on both items for each comparison.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs.UtilitiesNs
{
   public static class ComparerUtil
   {
      /// <summary>
      /// 创建一个Comparison, 可以根据TData 得到 TTarget 并使用TTarget的comparer比较target
      /// </summary>
      public static Comparison<TData> CreateComparison<TData, TTarget>(Func<TData, TTarget> getTarget)
      {
         return (x, y) => Comparer<TTarget>.Default.Compare(getTarget(x), getTarget(y));
      }
   }
}
