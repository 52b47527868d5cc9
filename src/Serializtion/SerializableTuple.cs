/*
 * Pair and triple structs with public fields and the Serializable attribute so that field-based
 * serializers can store them; Deconstruct lets them be unpacked with tuple syntax. The value-tuple
 * variants also compare by content and hash consistently with that comparison, so they can serve
 * as dictionary keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.Serializtion
{
    /// <summary>
    /// With no equality override, comparisons fall back to the default field-by-field struct
    /// equality.
    /// </summary>
    [Serializable]
    public struct SerializableTuple<T1, T2>
    {
        public T1 item1;
        public T2 item2;

        public SerializableTuple(T1 item1, T2 item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        /// <summary>
        /// Allows var (a, b) = tuple; the lower-case field names do not affect this.
        /// </summary>
        public void Deconstruct(out T1 item1, out T2 item2)
        {
            item1 = this.item1;
            item2 = this.item2;
        }
    }

    [Serializable]
    public struct SerializableValueTuple<T1, T2> : IEquatable<SerializableValueTuple<T1, T2>>
    {
        public T1 Item1;
        public T2 Item2;
        public SerializableValueTuple(T1 item1, T2 item2)
        {
            this.Item1 = item1;
            this.Item2 = item2;
        }

        public void Deconstruct(out T1 item1, out T2 item2)
        {
            item1 = this.Item1;
            item2 = this.Item2;
        }

        /// <summary>
        /// Each item uses its type's default comparer, so two null items count as equal; (1, "a")
        /// equals (1, "a") but not (1, "b").
        /// </summary>
        public bool Equals(SerializableValueTuple<T1, T2> other)
        {
            return EqualityComparer<T1>.Default.Equals(Item1, other.Item1) && EqualityComparer<T2>.Default.Equals(Item2, other.Item2);
        }

        public override bool Equals(object obj)
        {
            return obj is SerializableValueTuple<T1, T2> other && Equals(other);
        }

        /// <summary>
        /// Combines the same items that Equals compares, so equal tuples yield equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Item1, Item2);
        }
    }

    [Serializable]
    public struct SerializableValueTuple<T1, T2, T3> : IEquatable<SerializableValueTuple<T1, T2, T3>>
    {
        public T1 Item1;
        public T2 Item2;
        public T3 Item3;

        public SerializableValueTuple(T1 item1, T2 item2, T3 item3)
        {
            this.Item1 = item1;
            this.Item2 = item2;
            this.Item3 = item3;
        }

        public void Deconstruct(out T1 item1, out T2 item2, out T3 item3)
        {
            item1 = this.Item1;
            item2 = this.Item2;
            item3 = this.Item3;
        }

        /// <summary>
        /// Same rule as the pair applied to all three items in order, stopping at the first
        /// mismatch.
        /// </summary>
        public bool Equals(SerializableValueTuple<T1, T2, T3> other)
        {
            return EqualityComparer<T1>.Default.Equals(Item1, other.Item1) && EqualityComparer<T2>.Default.Equals(Item2, other.Item2) && EqualityComparer<T3>.Default.Equals(Item3, other.Item3);
        }

        public override bool Equals(object obj)
        {
            return obj is SerializableValueTuple<T1, T2, T3> other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Item1, Item2, Item3);
        }
    }
}
