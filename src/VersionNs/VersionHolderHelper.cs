/*
 * Version checks against a holder's compatible and latest numbers; version 0 passes every check
 * except IsCompatible.
 */
using UnityEngine;

namespace FrameworkNs.VersionNs
{
    public static class VersionHolderHelper
    {
        public static bool IsCompatible(this IVersionHolder versionHolder, ulong version)
        {
            return version >= versionHolder.CompatibleVersion;
        }

        public static bool IsZeroOrCompatible(this IVersionHolder versionHolder, ulong version)
        {
            return version == 0 || version >= versionHolder.CompatibleVersion;
        }

        public static bool UpgradeRequired(this IVersionHolder versionHolder, ulong version)
        {
            // && binds tighter than ||, so this reads 0 or (compatible and older than latest):
            // with CompatibleVersion 3 and LatestVersion 5, versions 0, 3 and 4 need an upgrade
            // while 2 and 5 do not.
            return version == 0 || version >= versionHolder.CompatibleVersion && version < versionHolder.LatestVersion;
        }

        public static bool UpgradeRequired(this IVersionHolder versionHolder, ulong curVersion, ulong tarVersion)
        {
            return curVersion == 0 || curVersion >= versionHolder.CompatibleVersion && curVersion < tarVersion;
        }

        public static bool IsLatest(this IVersionHolder versionHolder, ulong version)
        {
            return version == 0 || version == versionHolder.LatestVersion; 
        }
    }
}
