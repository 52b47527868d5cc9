/*
 * Finds the HashSet element with the lowest or highest float score in a single pass. MinOne and
 * MaxOne return default when no element qualifies, including for an empty set.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs.UtilitiesNs
{
   /// <summary>
   /// 这个文件夹的所有函数都尽量不会触发装箱
   /// </summary>
   public static partial class CollectionUtility
   {
      /// <summary>
      /// 获取满足指定条件的最小值
      /// </summary>
      public static T MinOne<T>(this HashSet<T> collection, Func<T, float> eval)
      {
         if (!collection.TryFindMinOne(eval, out var res))
         {
            //不会触发
            return default;
         }

         return res;
      }
      
      /// <summary>
      /// 获取满足指定条件的最小值
      /// </summary>
      public static bool TryFindMinOne<T>(this HashSet<T> collection, Func<T, float> eval, out T minOne)
      {
         // The strict < keeps the first element seen on a tie, but HashSet enumeration order is
         // unspecified, so which tied element wins can vary. An element scoring NaN or
         // float.MaxValue is never picked.
         var min = float.MaxValue;
         bool valid = false;
         minOne = default;

         foreach (var element in collection)
         {
            var v = eval(element);
            if (v < min)
            {
               min = v;
               minOne = element;
               valid = true;
            }
         }
         return valid;
      }
      
      /// <summary>
      /// 获取满足指定条件的最大值
      /// </summary>
      public static T MaxOne<T>(this HashSet<T> collection, Func<T, float> eval)
      {
         if (!collection.TryFindMaxOne(eval, out var res))
         {
            //不会触发
            return default;
         }

         return res;
      }
      
      /// <summary>
      /// 获取满足指定条件的最大值
      /// </summary>
      public static bool TryFindMaxOne<T>(this HashSet<T> collection, Func<T, float> eval, out T maxOne)
      {
         // Mirror of the minimum search: elements scoring float.MinValue or NaN never win, and
         // valid stays false for an empty set.
         var max = float.MinValue;
         bool valid = false;
         maxOne = default;

         foreach (var element in collection)
         {
            var v = eval(element);
            if (v > max)
            {
               max = v;
               maxOne = element;
               valid = true;
            }
         }
         return valid;
      }
   }
}
