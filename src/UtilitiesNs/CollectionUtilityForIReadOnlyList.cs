/*
 * Index-based helpers for IReadOnlyList: bounds checks, safe reads, clamped reads, predicate
 * searches, min and max by a float score, and random picks. They loop by index up to Count rather
 * than through an enumerator. The random helpers draw from the class's shared Random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
   /// <summary>
   /// 这个文件夹的所有函数都尽量不会触发装箱
   /// </summary>
   public static partial class CollectionUtility
   {
      /// <summary>
      /// 返回集合是否为空 (Null也算空)
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public static bool IsNullOrEmpty<TSource>(this IReadOnlyList<TSource> source)
      {
         return source == null || source.Count <= 0;
      }
      
      /// <summary>
      /// 是否正常的集合
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public static bool IsNotNullOrEmpty<TSource>(this IReadOnlyList<TSource> source)
      {
         return source != null && source.Count > 0;
      }

      /// <summary>
      /// 索引是不是合法的
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public static bool IsValidIndex<TSource>(this IReadOnlyList<TSource> source, int index)
      {
         // Valid indexes run from 0 to Count - 1: with Count 3, the indexes 0, 1 and 2 pass, and 3
         // or -1 fail.
         return source != null && index >= 0 && index < source.Count;
      }
      
      /// <summary>
      /// 索引是不是非法的
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
      public static bool IsInvalidIndex<TSource>(this IReadOnlyList<TSource> source, int index)
      {
         // Exact negation of IsValidIndex, so it is true for a null list.
         return source == null || index < 0 || index >= source.Count;
      }

      /// <summary>
      /// 取值失败时, value为默认值
      /// </summary>
      public static bool TryGetValue<T>(this IReadOnlyList<T> list, int index, out T value)
      {
         if (list == null)
         {
            value = default;
            return false;
         }

         // Uses the same bounds rule as IsValidIndex. On failure value is default, so check the
         // result before using the value.
         if (index < 0 || index >= list.Count)
         {
            value = default;
            return false;
         }

         value = list[index];
         return true;
      }

      /// <summary>
      /// 安全取值, 失败时返回默认值
      /// </summary>
      public static T GetValueSafe<T>(this IReadOnlyList<T> list, int index)
      {
         if (list == null)
         {
            return default;
         }

         if (index < 0 || index >= list.Count)
         {
            return default;
         }

         return list[index];
      }
      
      /// <summary>
      /// 获取元素(自动防止超出数组索引范围). 数组为空时返回默认值
      /// </summary>
      public static T GetClamped<T>(this IReadOnlyList<T> array, int i)
      {
         if (array == null || array.Count <= 0)
         {
            return default;
         }

         // An out-of-range index snaps to the nearest end: with Count 3, i = -2 reads index 0 and
         // i = 7 reads index 2.
         return array[Mathf.Clamp(i, 0, array.Count - 1)];
      }

      public static int FirstIndexOf<T>(this IReadOnlyList<T> list, Func<T, bool> predict)
      {
         // The list must be non-null. Elements are tested front to back, and the scan stops at the
         // first match; -1 means nothing matched.
         for (int i = 0; i < list.Count; ++i)
         {
            if (predict(list[i]))
            {
               return i;
            }
         }

         return -1;
      }
      
      public static int LastIndexOf<T>(this IReadOnlyList<T> list, Func<T, bool> predict)
      {
         // Scans back to front, so with matches at 1 and 4 this returns 4.
         for (var i = list.Count - 1; i >= 0; --i)
         {
            if (predict(list[i]))
            {
               return i;
            }
         }

         return -1;
      }

      /// <summary>
      /// 获取满足指定条件的最小值
      /// </summary>
      public static T MinOne<T>(this IReadOnlyList<T> collection, Func<T, float> eval)
      {
         // An empty list, or one where no score is below float.MaxValue, yields default.
         if (!collection.TryFindMinOne(eval, out T res))
         {
            //不会触发
            return default;
         }

         return res;
      }
      
      /// <summary>
      /// 获取满足指定条件的最小值
      /// </summary>
      public static bool TryFindMinOne<T>(this IReadOnlyList<T> collection, Func<T, float> eval, out T minOne)
      {
         var min = float.MaxValue;
         bool valid = false;
         minOne = default;

         // Ties keep the lowest index because the comparison is strict; NaN scores never win.
         for (int i = 0; i < collection.Count; i++)
         {
            var element = collection[i];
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
      /// 获取最小元素的索引
      /// </summary>
      public static int MinIndex<T>(this IReadOnlyList<T> collection, out float min, Func<T, float> eval)
      {
         min = float.MaxValue;
         int minIndex = -1;
         if (collection == null)
         {
            return minIndex;
         }
         // Example: scores 3, 1, 1 give index 1 with min 1. A null or empty list returns -1 and
         // leaves min at float.MaxValue.
         for (int i = 0; i < collection.Count; i++)
         {
            var v = eval(collection[i]);
            if (v < min)
            {
               min = v;
               minIndex = i;
            }
         }
         return minIndex;
      }

      /// <summary>
      /// 获取满足指定条件的最大值
      /// </summary>
      public static T MaxOne<T>(this IReadOnlyList<T> collection, Func<T, float> eval)
      {
         if (!collection.TryFindMaxOne(eval, out T res))
         {
            //不会触发
            return default;
         }

         return res;
      }
      
      /// <summary>
      /// 获取满足指定条件的最大值
      /// </summary>
      public static bool TryFindMaxOne<T>(this IReadOnlyList<T> collection, Func<T, float> eval, out T maxOne)
      {
         var max = float.MinValue;
         bool valid = false;
         maxOne = default;

         // Mirror of the minimum search, starting from float.MinValue; ties keep the lowest index.
         for (int i = 0; i < collection.Count; i++)
         {
            var element = collection[i];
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
      
      /// <summary>
      /// 获取一个随机值
      /// </summary>
      public static T RandomItem<T>(this IReadOnlyList<T> list)
      {
         if (list == null || list.Count == 0)
         {
            return default;
         }
         // The upper bound of Random.Next is exclusive, so the pick lies in 0 to Count - 1.
         return list[rand.Next(0, list.Count)];
      }
      
      /// <summary>
      /// 获取一个随机值
      /// </summary>
      public static int RandomIndex<T>(this IReadOnlyList<T> list)
      {
         if (list == null || list.Count == 0)
         {
            // A null or empty list also gives 0, so the result can only be used as an index once
            // the list is known to be non-empty.
            return 0;
         }
         return rand.Next(0, list.Count);
      }
   }
}
