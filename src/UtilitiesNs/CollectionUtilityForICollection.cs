/*
 * Appends the items of a sequence to any ICollection. One version skips nulls and self-addition;
 * the other does no checks.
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
      /// 将enumerable的对象添加至collection
      /// </summary>
      public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> enumerable)
      {
         if (collection == null)
         {
            return null;
         }
         if (enumerable == null)
         {
            return collection;
         }
         // When Equals is reference equality, this stops a collection from being added to while it
         // is being enumerated, which List rejects with an exception.
         if (collection.Equals(enumerable))
         {
            return collection;
         }

         foreach (var t in enumerable)
         {
            // Null items are dropped; for value-type T this test is always false, so every item is
            // added.
            if (t == null)
            {
               continue;
            }
            collection.Add(t);
         }

         return collection;
      }
      
      /// <summary>
      /// 将enumerable的对象添加至collection
      /// </summary>
      public static ICollection<T> AddRangeUnsafe<T>(this ICollection<T> collection, IEnumerable<T> enumerable)
      {
         // Null arguments throw here, and null items are added as they are.
         foreach (var t in enumerable)
         {
            collection.Add(t);
         }

         return collection;
      }
   }
}
