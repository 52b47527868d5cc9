/*
 * Growable array of structs whose indexer returns a reference, so callers can edit an element's
 * fields in place.
 */
namespace FrameworkNs.UtilitiesNs
{
   // 避免对结构体频繁使用索引器取值赋值时, 频繁调用setter/getter造成性能问题
   internal sealed class FastStructList<T> where T : struct
   {
      private int initCapacity;
      private int capacity;
      private int count;
      private T[] array;
      
      public T[] RawArray => array;

      /// <summary>
      /// Only the array bounds are checked, not Count, so slots past Count can still be read.
      /// </summary>
      public ref T this[int index] => ref array[index];

      public int Count => count;
      
      public FastStructList(int capacity)
      {
         array = new T[capacity];
         this.capacity = capacity;
         this.initCapacity = capacity;
      }

      public FastStructList(T[] array)
      {
         // The given array becomes the storage as it is, and Count starts at 0, so Add overwrites
         // it from the front.
         this.array = array;
         this.capacity = array.Length;
         this.initCapacity = this.capacity;
      }

      public void Add(T value)
      {
         if (count >= capacity)
         {
            // When full, the capacity doubles, for example from 4 to 8; a zero capacity grows to
            // 4.
            capacity = capacity > 0 ? capacity * 2 : 4;
            System.Array.Resize(ref array, capacity);
         }

         array[count++] = value;
      }

      public void Set(int index, T value)
      {
         array[index] = value;
      }

      public void Clear()
      {
         count = 0;
      }
   }
}
