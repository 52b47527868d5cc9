/*
 * Enum helpers: a typed array of all values of an enum, and an equality comparer for enum keys.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs.UtilitiesNs
{
   public static class EnumUtility
   {
      public static T[] GetEnumValues<T>() where T : Enum
      {
         // Enum.GetValues returns an array of the enum's own type, so the cast succeeds.
         return (T[])Enum.GetValues(typeof(T));
      }
      
      public static T[] GetEnumValues<T>(this T t) where T : Enum
      {
         // Only the type of t is used; its value is ignored.
         return (T[])Enum.GetValues(typeof(T));
      }

      public static IEqualityComparer<T> GetEqualityComparer<T>() where T : Enum, IConvertible
      {
         return new EqualityComparer<T>();
      }

      private sealed class EqualityComparer<T> : IEqualityComparer<T> where T : Enum, IConvertible
      {
         public bool Equals(T x, T y)
         {
            // Fully qualified because the nested class named EqualityComparer hides the framework
            // type inside this scope.
            return System.Collections.Generic.EqualityComparer<T>.Default.Equals(x, y);
         }

         public int GetHashCode(T obj)
         {
            return obj.GetHashCode();
         }
      }
   }
}
