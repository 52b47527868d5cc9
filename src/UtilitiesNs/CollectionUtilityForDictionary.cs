/*
 * Null-tolerant dictionary lookups and updates. Each lookup turns a null dictionary or a null key
 * into a "not found" result before calling TryGetValue, so a null key is never passed on. The
 * helpers share no state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace FrameworkNs.UtilitiesNs
{
   /// <summary>
   /// 这个文件夹的所有函数都尽量不会触发装箱
   /// </summary>
   public static partial class CollectionUtility
   {
      /// <summary>
      /// 尝试安全从字典中取值, 任何条件不满足(包括取值失败)时返回false并把value置默认值
      /// </summary>
      public static bool TryGetValueSafe<TValue>(this Dictionary<string, TValue> dict, string key, 
         out TValue value)
      {
         if (dict == null)
         {
            value = default;
            return false;
         }
            
         // The empty string is treated like null, so an entry stored under "" is never found
         // through this method.
         if (string.IsNullOrEmpty(key))
         {
            value = default;
            return false;
         }

         return dict.TryGetValue(key, out value);
      }
      
      /// <summary>
      /// 从字典中安全取元素, 失败时返回默认值
      /// </summary>
      public static TValue GetValueSafe<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
      {
         if (dict == null)
         {
            return default;
         }
            
         // For value-type keys this test is always false; for reference keys it keeps null away
         // from TryGetValue.
         if (key == null)
         {
            return default;
         }

         if (dict.TryGetValue(key, out var value))
         {
            return value;
         }

         return default;
      }
      
      /// <summary>
      /// 从字典中安全取元素, 失败时返回制定的默认值
      /// </summary>
      public static TValue GetValueOrDefaultValue<TKey, TValue>(this IDictionary<TKey, TValue> dict,TKey key, TValue defaultValue)
      {
         if (dict == null)
         {
            return defaultValue;
         }
            
         if (key == null)
         {
            return defaultValue;
         }

         // Unlike GetValueSafe, a miss yields the caller's fallback: GetValueOrDefaultValue(d,
         // "hp", 100) returns 100 when "hp" is absent.
         if (dict.TryGetValue(key, out var value))
         {
            return value;
         }

         return defaultValue;
      }
      
      public static void AddRange<K, V>(this Dictionary<K, V> dict, IEnumerable<V> collection, Func<V, K> getKey)
      {
         if (dict == null || collection == null || getKey == null)
         {
            return;
         }

         foreach (var item in collection)
         {
            // The key comes from each item and the indexer overwrites, so if two items map to key
            // 1 the later one wins. Items whose key is null are skipped.
            var key = getKey(item);
            if (key == null)
            {
               continue;
            }

            dict[key] = item;
         }
      }
      
      /// <summary>
      /// 往字典的某个键添加值
      /// </summary>
      public static void AddValue<K>(this Dictionary<K, int> dict, K key, int value) where K : class
      {
         if (key == null)
         {
            return;
         }
         
         // A missing key leaves originValue at 0, so the first add stores the value itself:
         // AddValue("x", 3) on an empty dictionary stores 3, and a later AddValue("x", 2) stores
         // 5. The dictionary must be non-null.
         dict.TryGetValue(key, out var originValue);
         dict[key] = originValue + value;
      }
      
      /// <summary>
      /// 往字典的某个键添加值(不判键空)
      /// </summary>
      public static void AddValueUnsafe<K>(this Dictionary<K, int> dict, K key, int value)
      {
         // Neither the key nor the dictionary is checked; a null key makes TryGetValue throw.
         dict.TryGetValue(key, out var originValue);
         dict[key] = originValue + value;
      }
      
      /// <summary>
      /// 返回集合是否为空 (Null也算空)
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsNullOrEmpty<K, V>(this IDictionary<K, V> source)
      {
         return source == null || source.Count <= 0;
      }
      
      /// <summary>
      /// 是否正常的集合
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static bool IsNotNullOrEmpty<K, V>(this IDictionary<K, V> source)
      {
         return source != null && source.Count > 0;
      }
   }
}
