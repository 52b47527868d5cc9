/*
 * Finds the dictionary entry with the lowest or highest float score. The Try methods walk the
 * dictionary once and keep the best pair, and MinOne and MaxOne unwrap that result. The dictionary
 * must be non-null, since foreach on null throws.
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
      public static KeyValuePair<K, V> MinOne<K, V>(this Dictionary<K, V> collection, Func<KeyValuePair<K, V>, float> eval)
      {
         // On false the default pair comes back, so an empty dictionary gives a default key and
         // value that look like a real entry holding those values.
         if (!collection.TryFindMinOne(eval, out KeyValuePair<K, V> res))
         {
            //不会触发
            return default;
         }

         return res;
      }
      
      /// <summary>
      /// 获取满足指定条件的最小值
      /// </summary>
      public static bool TryFindMinOne<K, V>(this Dictionary<K, V> collection, 
         Func<KeyValuePair<K, V>, float> eval, out KeyValuePair<K, V> minOne)
      {
         // The comparison is strict against float.MaxValue, so a score equal to float.MaxValue, or
         // NaN, is never chosen. On a tie, the entry enumerated first is kept.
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
      public static KeyValuePair<K, V> MaxOne<K, V>(this Dictionary<K, V> collection, 
         Func<KeyValuePair<K, V>, float> eval)
      {
         if (!collection.TryFindMaxOne(eval, out KeyValuePair<K, V> res))
         {
            //不会触发
            return default;
         }

         return res;
      }
      
      /// <summary>
      /// 获取满足指定条件的最大值
      /// </summary>
      public static bool TryFindMaxOne<K, V>(this Dictionary<K, V> collection, 
         Func<KeyValuePair<K, V> , float> eval, out KeyValuePair<K, V> maxOne)
      {
         // float.MinValue is the most negative finite float, so a score of exactly float.MinValue,
         // or NaN, never wins; ties keep the first entry.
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
