/*
 * Helpers that change lists in place: nulling out matches, shuffling, appending, sorting by a key
 * or by chained comparisons, random removal, and a search by type. The shuffle and the random
 * removal share the class's Random.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FrameworkNs.UtilitiesNs
{
   /// <summary>
   /// 这个文件夹的所有函数都尽量不会触发装箱
   /// </summary>
   public static partial class CollectionUtility
   {
      /// <summary>
      /// 移除数组中与目标对象相等的元素. 要求该数组中的所有元素都不为空
      /// </summary>
      public static void RemoveAll<T>(this IList<T> array, T obj) where T : class
      {
         if (array == null)
         {
            return;
         }
         
         for (int i = 0; i < array.Count; i++)
         {
            // The class constraint makes == compare references. Matching slots are set to null,
            // not removed, so Count is unchanged: [a, b, a] with obj a becomes [null, b, null].
            if (array[i] == obj)
            {
               array[i] = default;
            }
         }
      }
      
      /// <summary>
      /// 随机排序数组
      /// </summary>
      public static void RandomSort<T>(this IList<T> arr)
      {
         // Fisher–Yates shuffle from the end: Next(i + 1) picks k in 0..i, so an element may swap
         // with itself. Lists with fewer than two items are left unchanged.
         for (int i = arr.Count - 1; i > 0; i--)
         {
            int k = rand.Next(i + 1);
            (arr[k], arr[i]) = (arr[i], arr[k]);
         }
      }
      
      /// <summary>
      /// 将enumerable的对象添加至list
      /// </summary>
      public static List<T> AddRange<T>(this List<T> list, IEnumerable<T> enumerable)
      {
         if (list == null)
         {
            return null;
         }
         if (enumerable == null)
         {
            return list;
         }
         // Stops a list from being appended to itself, which would change it while it is being
         // enumerated.
         if (list.Equals(enumerable))
         {
            return list;
         }

         foreach (var t in enumerable)
         {
            if (t == null)
            {
               continue;
            }
            list.Add(t);
         }

         return list;
      }

      public static void SortWithGC<T, C>(this List<T> list, Func<T, C> getCompareObject)
      {
         if (list == null || getCompareObject == null)
         {
            return;
         }
         
         // Both keys are recomputed on every comparison. List.Sort is not stable, so items with
         // equal keys may change order.
         list.Sort((a, b) =>
         {
            var ca = getCompareObject(a);
            var cb = getCompareObject(b);
            return Comparer<C>.Default.Compare(ca, cb);
         });
      }

      public static void SortWithGC<T>(this List<T> list, params Func<T, T, int>[] sorts)
      {
         if (list == null || sorts == null)
         {
            return;
         }

         list.Sort((a, b) =>
         {
            // The comparisons are tried in order and the first non-zero result decides; an empty
            // array makes every pair compare equal.
            for (int i = 0; i < sorts.Length; ++i)
            {
               var cmp = sorts[i](a, b);
               if (cmp != 0)
               {
                  return cmp;
               }
            }

            return 0;
         });
      }

      /// <summary>
      /// 随机移除list中的一个对象
      /// </summary>
      public static T RandomRemoveItem<T>(this IList<T> list)
      {
         if (list == null || list.Count == 0)
         {
            return default;
         }

         var index = rand.Next(0, list.Count);
         var res = list[index];
         list.RemoveAt(index);
         return res;
      }
      
      /// <summary>
      /// 获取列表里的第一个对象 (不会触发GC)
      /// </summary>
      public static T FirstT<T>(this IList collection) where T : class
      {
         if (collection == null)
         {
            return null;
         }
         
         // Count is read once, so the list must not shrink during the scan; null entries never
         // match the type test.
         int count = collection.Count;
         for (int i = 0; i < count; i++)
         {
            if (collection[i] is T t)
            {
               return t;
            }
         }

         return null;
      }
   }
}
