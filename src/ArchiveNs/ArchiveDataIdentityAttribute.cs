/*
 * Tags an archive data class with storage identities; several may be stacked, and ArchiveUtility
 * ranks them by descending Priority.
 */
using System;

namespace FrameworkNs.ArchiveNs
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ArchiveDataIdentityAttribute : Attribute
    {
        public string Identify { get; }

        public int Version { get; set; }
        public int Priority { get; set; }

        public ArchiveDataIdentityAttribute(string identify)
        {
            this.Identify = identify;
        }
    }
}
