/*
 * Wraps a culture-style language name in a value type that compares case-insensitively for
 * equality and hashing, but ordinally and case-sensitively for sorting.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs.LocalizationNs
{
    public readonly struct Language : IComparable<Language>, IEquatable<Language>
    {
        /// <summary>
        /// Has an empty name. default(Language) has a null name and is not equal to Undefined,
        /// though IsValid is false for both.
        /// </summary>
        public static readonly Language Undefined = new Language(string.Empty);
        public readonly string Name;
        public Language(string name)
        {
            this.Name = name;
        }

        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(this.Name);
            }
        }

        public static bool operator ==(Language a, Language b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Language a, Language b)
        {
            return !(a == b);
        }

        public bool Equals(Language other)
        {
            return string.Equals(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (obj is Language lang)
            {
                return this.Equals(lang);
            }
            return false;
        }
        public override int GetHashCode()
        {
            if(Name == null)
            {
                return 0;
            }
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
        }

        /// <summary>
        /// This comparison is case-sensitive, so "en" and "EN" are equal under == yet give a
        /// nonzero CompareTo.
        /// </summary>
        public int CompareTo(Language other)
        {
            return string.Compare(Name, other.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// Compares names exactly and case-sensitively, unlike the struct's own equality; for
        /// example, "en" and "EN" differ here.
        /// </summary>
        public static IEqualityComparer<Language> Comparer { get; } = new EqualityComparer();
        private sealed class EqualityComparer : IEqualityComparer<Language>
        {
            public bool Equals(Language x, Language y)
            {
                return x.Name == y.Name;
            }

            public int GetHashCode(Language obj)
            {
                if (obj.Name == null)
                {
                    return 0;
                }
                return obj.Name.GetHashCode();
            }
        }
    }
}
