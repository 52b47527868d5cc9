/*
 * Emptiness, index and search helpers for any IEnumerable. They take the Count shortcut when the
 * source is an ICollection and otherwise walk an enumerator, which may allocate. FilterCastWithGC
 * and FilterGetWithGC are iterator blocks, so their work runs only as the result is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkNs.UtilitiesNs
{
   public static partial class CollectionUtility
   {
      /// <summary>
      /// 返回集合是否为空 (Null也算空)
      /// </summary>
      public static bool IsNullOrEmptyWithGC<TSource>(this IEnumerable<TSource> source)
      {
         if (source == null)
         {
            return true;
         }

         // The non-generic ICollection is tested first, then ICollection<TSource>; only sources
         // that are neither fall through to enumeration.
         if (source is ICollection c1)
         {
            return c1.Count <= 0;
         }

         if (source is ICollection<TSource> c2)
         {
            return c2.Count <= 0;
         }

         // using disposes the enumerator so that iterator blocks run their finally code; at most
         // one element is pulled.
         using var iterator = source.GetEnumerator();
         if (!iterator.MoveNext())
         {
            return true;
         }

         return false;
      }
      
      /// <summary>
      /// 是否正常的集合
      /// </summary>
      public static bool IsNotNullOrEmptyWithGC<TSource>(this IEnumerable<TSource> source)
      {
         return !IsNullOrEmptyWithGC(source);
      }

      /// <summary>
      /// 索引是不是合法的
      /// </summary>
      public static bool IsValidIndexWithGC<TSource>(this IEnumerable<TSource> source, int index)
      {
         if (source == null || index < 0)
         {
            return false;
         }
         
         if (source is ICollection c1)
         {
            return index < c1.Count;
         }

         if (source is ICollection<TSource> c2)
         {
            return index < c2.Count;
         }

         using var iterator = source.GetEnumerator();
         int i = 0;
         while (iterator.MoveNext())
         {
            // Index 2 needs three elements: MoveNext succeeds with i at 0 and at 1, then on the
            // third element i equals index and the result is true.
            if (i >= index)
            {
               return true;
            }

            i++;
         }

         return false;
      }
      
      /// <summary>
      /// 索引是不是非法的
      /// </summary>
      public static bool IsInvalidIndexWithGC<TSource>(this IEnumerable<TSource> source, int index)
      {
         return !IsValidIndexWithGC(source, index);
      }
      
      /// <summary>
      /// 返回容器里第一个类型为T的对象
      /// </summary>
      public static T FirstTWithGC<T>(this IEnumerable collection) where T : class
      {
         if (collection == null)
         {
            return null;
         }

         // Elements come through the non-generic IEnumerable, so value-type elements are boxed;
         // null elements never match.
         foreach (var e in collection)
         {
            if (e is T t)
            {
               return t;
            }
         }

         return null;
      }
      
      /// <summary>
      /// 将集合中类型为T的对象挑出来
      /// </summary>
      public static IEnumerable<T> FilterCastWithGC<T>(this IEnumerable source)
      {
         // The work is deferred: a null source throws only when the returned sequence is
         // enumerated, not at the call.
         foreach (var element in source)
         {
            if (element is T t)
            {
               yield return t;
            }
         }
      }

      public static IEnumerable<T2> FilterGetWithGC<T1, T2>(this IEnumerable<T1> source, Func<T1, T2> getFunc)
      {
         foreach (var element in source)
         {
            var res = getFunc(element);
            // For a value-type T2 this test is always true, so nothing is filtered out.
            if (res != null)
            {
               yield return res;
            }
         }
      }

      /// <summary>
      /// 获取满足指定条件的最小值
      /// </summary>
      public static T MinOneWithGC<T>(this IEnumerable<T> collection, Func<T, float> eval)
      {
         // A default result can mean an empty sequence, or that no score was below float.MaxValue.
         if (!collection.TryFindMinOneWithGC(eval, out T res))
         {
            //不会触发
            return default;
         }

         return res;
      }
      
      /// <summary>
      /// 获取满足指定条件的最小值
      /// </summary>
      public static bool TryFindMinOneWithGC<T>(this IEnumerable<T> collection, Func<T, float> eval, out T minOne)
      {
         var min = float.MaxValue;
         bool valid = false;
         minOne = default;

         // Enumerates through IEnumerable<T>, so a one-shot sequence is used up. Ties keep the
         // first element, and NaN never wins.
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
      public static T MaxOneWithGC<T>(this IEnumerable<T> collection, Func<T, float> eval)
      {
         if (!collection.TryFindMaxOneWithGC(eval, out T res))
         {
            //不会触发
            return default;
         }

         return res;
      }

      /// <summary>
      /// 获取满足指定条件的最大值
      /// </summary>
      public static bool TryFindMaxOneWithGC<T>(this IEnumerable<T> collection, Func<T, float> eval, out T maxOne)
      {
         var max = float.MinValue;
         bool valid = false;
         maxOne = default;

         // Mirror of the minimum search, starting from float.MinValue.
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
