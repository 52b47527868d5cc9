/*
 * Abstract base for archive version holders: subclasses supply CompatibleVersion and
 * LatestVersion, while Version0 is a fixed constant of zero.
 */
using FrameworkNs.VersionNs;

namespace FrameworkNs.ArchiveNs
{
    public abstract class ArchiveVersionHolder : IArchiveVersionHolder
    {
        public readonly ulong Version0 = 0;
        public abstract ulong CompatibleVersion { get; }
        public abstract ulong LatestVersion { get; }
    }
}
