/*
 * Holds the Random instance shared by this class's random helpers, plus a capacity helper that
 * only ever grows a list.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs.UtilitiesNs
{
   public static partial class CollectionUtility
   {
      private static System.Random rand = new System.Random();
      
      /// <summary>
      /// 扩容, 不会改变已存在的数据
      /// </summary>
      public static void ExpansionCapacity<T>(this List<T> list, int capacity)
      {
         if (list == null)
         {
            return;
         }

         // Requests at or below the current capacity return here, so the list is never shrunk and
         // its items stay in place.
         if (capacity <= list.Capacity)
         {
            return;
         }

         list.Capacity = capacity;
      }
   }
}
