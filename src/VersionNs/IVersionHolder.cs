/*
 * Reports the oldest compatible version and the latest version.
 */
namespace FrameworkNs.VersionNs
{
    public interface IVersionHolder
    {
        ulong CompatibleVersion { get; }
        ulong LatestVersion { get; }
    }
}
