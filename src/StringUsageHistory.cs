/*
 * Wraps an array of strings whose last element is the newest and presents it as a read-only list
 * ordered newest first. Current and ToString read that last element, and the enumerator walks the
 * list through the reversed indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FrameworkNs
{
    public struct StringUsageHistory : IEquatable<StringUsageHistory>, IReadOnlyList<string>
    {
        public string[] History;

        /// <summary>
        /// 获取最新的结果
        /// </summary>
        public string Current => History[History.Length - 1];

        /// <summary>
        /// Current throws on a null or empty array, so check IsValid first; ToString instead
        /// returns an empty string.
        /// </summary>
        public bool IsValid => History != null && History.Length > 0;
        public StringUsageHistory(params string[] history) => History = history;
        public override string ToString() => !IsValid ? "" : History[History.Length - 1];

        #region IReadOnlyList

        public int Count => History?.Length ?? 0;

        /// <summary>
        /// Index 0 is the newest entry: with History {a, b, c}, this[0] is c and this[2] is a.
        /// </summary>
        public string this[int index]
        {
            get
            {
                if (History == null)
                    throw new NullReferenceException("History没有任何历史信息");
                return History[History.Length - (index + 1)];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IEnumerator<string> GetEnumerator()
        {
            return new StringUsageHistoryEnumerator(this);
        }

        /// <summary>
        /// Holds a copy of the struct, which shares the same array, so changes to that array show
        /// up during enumeration.
        /// </summary>
        public struct StringUsageHistoryEnumerator : IEnumerator<string>
        {
            private int index;
            private StringUsageHistory stringUsageHistory;

            public StringUsageHistoryEnumerator(StringUsageHistory stringUsageHistory)
            {
                index = -1;
                this.stringUsageHistory = stringUsageHistory;
            }

            /// <summary>
            /// Index starts at -1, so the first MoveNext lands on 0, the newest entry; a null
            /// history has Count 0 and ends at once.
            /// </summary>
            public bool MoveNext()
            {
                index++;
                return index < this.stringUsageHistory.Count;
            }

            public void Reset()
            {
                index = -1;
            }

            public string Current => stringUsageHistory[index];
            object IEnumerator.Current => this.Current;

            public void Dispose()
            {
                this.stringUsageHistory = default;
                index = -1;
            }
        }

        #endregion

        /// <summary>
        /// Two histories are equal only when they hold the same array reference, because
        /// object.Equals on arrays compares references; equal contents in separate arrays are
        /// unequal.
        /// </summary>
        public bool Equals(StringUsageHistory other) => Equals(History, other.History);

        public override bool Equals(object obj)
        {
            return obj is StringUsageHistory other && Equals(other);
        }

        /// <summary>
        /// Hashes the array reference, matching the reference equality above.
        /// </summary>
        public override int GetHashCode() => (History != null ? History.GetHashCode() : 0);
    }
}
