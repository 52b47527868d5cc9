/*
 * Static helpers that map archive data classes to storage identities, archive names to display and
 * auto-save names, and data kinds to file extensions in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FrameworkNs.ArchiveNs
{
    public static class ArchiveUtility
    {
        /// <summary>
        /// Caches each type's identity list built from its attributes; identifyTypeDict maps each
        /// identity back to the first type that claimed it.
        /// </summary>
        private static Dictionary<Type, List<string>> identityDict = new Dictionary<Type, List<string>>();
        private static Dictionary<string, Type> identifyTypeDict = new Dictionary<string, Type>();

        /// <summary>
        /// Builds the list once per type: identities sorted by descending Priority, empty ones
        /// dropped, and the type name used when none remain. The list therefore always has at least
        /// one entry, and the first entry is the one written on save. E.g. attributes A (Priority
        /// 1) and B (Priority 5) give [B, A]. An identity another type already claimed is logged
        /// and stays mapped to that type.
        /// </summary>
        public static List<string> GetArchiveDataIdentity(Type type)
        {
            if (identityDict.TryGetValue(type, out List<string> identityList))
            {
                return identityList;
            }
            identityList = new List<string>();
            foreach (var attribute in type.GetCustomAttributes<ArchiveDataIdentityAttribute>().OrderByDescending(t => t.Priority))
            {
                if (string.IsNullOrEmpty(attribute.Identify))
                {
                    continue;
                }
                identityList.Add(attribute.Identify);
            }
            if (identityList.Count == 0)
            {
                identityList.Add(type.Name);
            }
            identityDict[type] = identityList;
            foreach (var identify in identityList)
            {
                if (!identifyTypeDict.TryAdd(identify, type))
                {
                    UnityEngine.Debug.LogError($"The ArchiveIdentity of {type.FullName} and {identifyTypeDict[identify]} conflict");
                }
            }
            return identityList;
        }

        /// <summary>
        /// Cuts at the first '-', so Slot1-Auto-... gives Slot1; names without '-' come back
        /// unchanged.
        /// </summary>
        public static string GetDisplayName(string archiveName)
        {
            string displayName = archiveName;
            int index = displayName.IndexOf("-", StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                displayName = displayName[..index];
            }
            return displayName;
        }

        public static string CreateAutoSaveName(string archiveName, long createTime)
        {
            // createTime is in ticks, matching the DateTime.Now.Ticks values stored in basic data.
            DateTime createDateTime = new DateTime(createTime);
            return $"{archiveName}-Auto-{createDateTime:yyyy-MM-dd-HHmmss}";
        }

        /// <summary>
        /// Unknown and any other value fall back to .bytes. GetArchiveDataTypeByExtension maps only
        /// the four known extensions, case-sensitively, and returns Unknown for the rest.
        /// </summary>
        public static string GetExtensionByArchiveDataType(ArchiveDataType archiveDataType)
        {
            switch (archiveDataType)
            {
                case ArchiveDataType.Bytes:
                    return ".bytes";
                case ArchiveDataType.Text:
                    return ".txt";
                case ArchiveDataType.JsonObject:
                    return ".json";
                case ArchiveDataType.Texture2D:
                    return ".png";
                default:
                    return ".bytes";
            }
        }

        public static ArchiveDataType GetArchiveDataTypeByExtension(string extension)
        {
            switch (extension)
            {
                case ".bytes":
                    return ArchiveDataType.Bytes;
                case ".txt":
                    return ArchiveDataType.Text;
                case ".json":
                    return ArchiveDataType.JsonObject;
                case ".png":
                    return ArchiveDataType.Texture2D;
                default:
                    return ArchiveDataType.Unknown;
            }
        }

        public static ArchiveDataType GetArchiveDataTypeByType(Type type)
        {
            // Checked in this order, so a type that implements several interfaces gets the first
            // match; IRawTextArchiveData maps to Bytes, not Text.
            if (typeof(IRawTextArchiveData).IsAssignableFrom(type))
            {
                return ArchiveDataType.Bytes;
            }
            else if (typeof(ITextArchiveData).IsAssignableFrom(type))
            {
                return ArchiveDataType.Text;
            }
            else if (typeof(IJsonObjectArchiveData).IsAssignableFrom(type))
            {
                return ArchiveDataType.JsonObject;
            }
            else if (typeof(ITextureArchiveData).IsAssignableFrom(type))
            {
                return ArchiveDataType.Texture2D;
            }
            return ArchiveDataType.Unknown;
        }

        /// <summary>
        /// Serialises the data and reads the bytes straight back into the same object; failures are
        /// logged, not thrown.
        /// </summary>
        public static void SaveAndRead(this IArchiveData archiveData)
        {
            try
            {
                archiveData.ReadBytes(archiveData.SaveToBytes());
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
