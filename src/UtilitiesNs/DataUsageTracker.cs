/*
 * Tracks a list of items and reports, for each scope, which were used and which were not.
 * TakeScope starts a DataScope, and Record fires OnUsedData for each item passed to it. Disposing
 * the scope fires OnUnusedData for each tracked item that was never recorded. Dispose reads the
 * tracker's list at that moment, so items added after TakeScope are checked as well.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs.UtilitiesNs
{
   /// <summary>
   /// 追踪数据的使用情况, 并在使用或未使用时响应
   /// </summary>
   public class DataUsageTracker<T>
   {
      private List<T> datas;
      
      public List<T> Datas => datas;

      // 对应的类型做相应处理即可
      public event Action<T> OnUsedData;
      public event Action<T> OnUnusedData;

      /// <summary>
      /// 追踪某些数据的使用情况, 并在使用或者未使用时响应
      /// </summary>
      public DataUsageTracker(Action<T> onUsedData, Action<T> onUnusedData)
      {
         // Only this constructor subscribes handlers; after using the params constructor, callers
         // must subscribe to the events themselves.
         OnUsedData += onUsedData;
         OnUnusedData += onUnusedData;
         datas = new List<T>();
      }
      
      /// <summary>
      /// 追踪某些数据的使用情况, 并在使用或者未使用时响应
      /// </summary>
      public DataUsageTracker(params T[] datas)
      {
         if (datas != null)
         {
            // The items are copied into a new list, so later changes to the passed array do not
            // affect tracking.
            this.datas = new List<T>(datas.Length);
            foreach (var data in datas)
            {
               this.datas.Add(data);
            }
         }
         else
         {
            this.datas = new List<T>();
         }
      }

      /// <summary>
      /// 清空追踪的数据
      /// </summary>
      public void Clear()
      {
         datas.Clear();
      }

      /// <summary>
      /// 追踪数据数据使用情况
      /// </summary>
      public void AddData(T data)
      {
         datas.Add(data);
      }
      
      /// <summary>
      /// 追踪更多数据的使用情况
      /// </summary>
      public void AddData(IEnumerable<T> datas)
      {
         foreach (var data in datas)
         {
            this.datas.Add(data);
         }
      }
      
      /// <summary>
      /// 追踪更多数据的使用情况
      /// </summary>
      public void AddData(params T[] datas)
      {
         foreach (var data in datas)
         {
            this.datas.Add(data);
         }
      }

      /// <summary>
      /// 获取数据使用域
      /// </summary>
      public DataScope TakeScope()
      {
         return new DataScope(this);
      }

      /// <summary>
      /// 处理数据已使用
      /// </summary>
      public void ProcessUsedData(T data)
      {
         // With no subscriber, the null-conditional call does nothing.
         OnUsedData?.Invoke(data);
      }
      
      /// <summary>
      /// 处理数据未使用
      /// </summary>
      public void ProcessUnusedData(T data)
      {
         OnUnusedData?.Invoke(data);
      }

      public struct DataScope : IDisposable
      {
         private DataUsageTracker<T> tracker;
         private HashSet<T> usedData;
         
         internal DataScope(DataUsageTracker<T> tracker)
         {
            this.tracker = tracker;
            this.usedData = new HashSet<T>(tracker.datas.Count);
         }
        
         /// <summary>
         /// 记录已使用数据
         /// </summary>
         public T2 Record<T2>(T2 data) where T2 : T
         {
            // Recording an item that is not tracked still fires OnUsedData, and recording an item
            // twice fires it twice.
            usedData.Add(data);
            tracker.ProcessUsedData(data);
            return data;
         }
         
         public void Dispose()
         {
            // 使用Dispose, 处理未使用的数据
            foreach (var data in tracker.datas)
            {
               // A tracked item that appears twice in the list and is never recorded is reported
               // twice. Handlers must not change the tracker's list during this loop, since List
               // enumeration throws when the list is modified.
               if (!usedData.Contains(data))
               {
                  tracker.ProcessUnusedData(data);
               }
            }
         }
      }
   }
}
