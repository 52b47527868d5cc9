/*
 * Base for keyed tables: a subclass creates indices over a shared item list, then loads items with
 * Init, which copies them in, rebuilds every index and calls OnInit. Each index is a dictionary
 * from a key computed per item to that item.
 */
using System.Collections.Generic;

namespace FrameworkNs.TableNs
{
    public partial class Table<TItem>
    {
        private readonly List<TItem> items = new List<TItem>();
        private readonly List<ITableIndex> tableIndices = new List<ITableIndex>();

        protected ITableIndex<TKey> CreateTableIndex<TKey>(System.Func<TItem, TKey> keyGetter)
        {
            // The index holds the same list object, so when Init refills it, Rebuild sees the new
            // items; an index created after Init is filled at once by its constructor.
            var tableIndex = new TableIndex<TKey>(this.items, keyGetter);
            this.tableIndices.Add(tableIndex);
            return tableIndex;
        }

        protected void Init(IList<TItem> items)
        {
            this.items.Clear();
            this.items.AddRange(items);
            foreach (var tableIndex in this.tableIndices)
            {
                tableIndex.Rebuild();
            }

            // Runs after all indices are rebuilt, so overrides can already look items up.
            this.OnInit();
        }

        protected virtual void OnInit()
        {

        }

        protected virtual void OnDispose()
        {

        }

        public interface ITableIndex<TKey> : ITableIndex
        {
            TItem this[TKey index] { get; }
            bool TryGet(TKey key, out TItem item);
            TItem Get(TKey key);
            Dictionary<TKey, TItem>.Enumerator GetEnumerator();
        }

        private sealed class TableIndex<TKey> : ITableIndex<TKey>
        {
            private readonly Dictionary<TKey, TItem> dict = new Dictionary<TKey, TItem>();
            private readonly List<TItem> items;
            private readonly System.Func<TItem, TKey> keyGetter;

            public TableIndex(List<TItem> items, System.Func<TItem, TKey> keyGetter)
            {
                this.items = items;
                this.keyGetter = keyGetter;
                this.Rebuild();
            }

            public void Rebuild()
            {
                this.dict.Clear();
                foreach (var item in this.items)
                {
                    // A later item with a repeated key replaces the earlier one: items keyed 1, 2,
                    // 1 leave key 1 mapped to the third item. A null key throws.
                    this.dict[this.keyGetter(item)] = item;
                }
            }

            /// <summary>
            /// Throws KeyNotFoundException for an absent key; Get returns default and TryGet
            /// returns false instead.
            /// </summary>
            public TItem this[TKey index] => this.dict[index];

            public bool TryGet(TKey key, out TItem item)
            {
                return this.dict.TryGetValue(key, out item);
            }

            public TItem Get(TKey key)
            {
                return this.dict.GetValueOrDefault(key);
            }

            public Dictionary<TKey, TItem>.Enumerator GetEnumerator()
            {
                return this.dict.GetEnumerator();
            }

        }
    }
}
