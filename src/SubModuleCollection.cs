/*
 * Holds a list of submodules, created lazily, with a struct enumerator; the derived class adds an
 * owner that it hands to each added submodule implementing ISetOwner. Adding is the only change
 * the collection offers, and a subclass hook runs after each add.
 */
using System.Collections;
using System.Collections.Generic;

namespace FrameworkNs
{
    public class SubModuleCollection<TSubModule> : IReadOnlyList<TSubModule> where TSubModule : class, ISubModule
    {
        /// <summary>
        /// Stays null until the first add, so while empty Count is 0 and both indexers return null.
        /// </summary>
        [Sirenix.OdinInspector.LabelText("子模块")]
        private List<TSubModule> subModules;

        public T AddSubModule<T>() where T : class, TSubModule, new()
        {
            var instance = new T();
            AddSubModule(instance);
            return instance;
        }

        /// <summary>
        /// Duplicates are not checked, so adding the same instance twice stores it twice and runs
        /// the hook twice.
        /// </summary>
        public void AddSubModule<T>(T subModule) where T : TSubModule
        {
            if (subModules == null)
                subModules = new List<TSubModule>();

            subModules.Add(subModule);
            OnAddSubModule(subModule);
        }

        protected virtual void OnAddSubModule(TSubModule subModule)
        {
        }

        public TSubModule this[int index] => subModules?[index];

        public Enumerator GetEnumerator()
        {
            return new Enumerator(subModules);
        }

        IEnumerator<TSubModule> IEnumerable<TSubModule>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Walks the list by index without detecting changes; items added during enumeration are
        /// still reached because Count is reread on each MoveNext.
        /// </summary>
        public struct Enumerator : IEnumerator<TSubModule>
        {
            private List<TSubModule> list;

            private int index;

            private TSubModule current;

            internal Enumerator(List<TSubModule> list)
            {
                this.list = list;
                index = 0;
                current = default;
            }

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                // A null list or an exhausted index goes to MoveNextRare, which parks index at
                // Count + 1 so the non-generic Current can tell that the end was reached.
                if (list == null || index >= list.Count)
                    return MoveNextRare();

                current = list[index];
                index++;
                return true;
            }

            private bool MoveNextRare()
            {
                index = (list?.Count ?? 0) + 1;
                current = default;
                return false;
            }

            public TSubModule Current => current;

            object IEnumerator.Current
            {
                get
                {
                    // Returns null before the first MoveNext (index 0) and after the end (index
                    // Count + 1).
                    if (list == null || index == 0 || index == list.Count + 1)
                        return null;
                    return Current;
                }
            }

            /// <summary>
            /// Rewinds only the index; the list reference is kept.
            /// </summary>
            void IEnumerator.Reset()
            {
                index = 0;
                current = default;
            }
        }

        public int Count => subModules?.Count ?? 0;

        TSubModule IReadOnlyList<TSubModule>.this[int index] => subModules?[index];
    }

    /// <summary>
    /// Variant that remembers an owner and passes it to submodules as they are added.
    /// </summary>
    public class SubModuleCollection<TSubModule, TOwner> : SubModuleCollection<TSubModule>
        where TSubModule : class, ISubModule
    {
        private TOwner owner;
        public TOwner Owner => owner;

        public SubModuleCollection()
        {
        }

        public SubModuleCollection(TOwner owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Affects only later adds; submodules already in the collection keep whatever owner they
        /// were given.
        /// </summary>
        public void SetOwner(TOwner owner)
        {
            this.owner = owner;
        }

        protected override void OnAddSubModule(TSubModule subModule)
        {
            base.OnAddSubModule(subModule);
            // With no owner set, submodules are added without being given one.
            if (Owner == null)
                return;

            if (subModule is ISetOwner<TOwner> setOwner)
                setOwner.SetOwner(Owner);
        }
    }
}
