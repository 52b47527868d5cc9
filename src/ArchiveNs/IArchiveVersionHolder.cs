/*
 * Marks a version holder as belonging to archives, adding no members to IVersionHolder.
 */
using FrameworkNs.VersionNs;

namespace FrameworkNs.ArchiveNs
{
    public interface IArchiveVersionHolder : IVersionHolder
    {
    }
}
