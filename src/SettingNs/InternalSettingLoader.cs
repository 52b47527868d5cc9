using FrameworkNs.FileSystemNs;
using FrameworkNs.IoC;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace FrameworkNs.SettingNs
{
    /// <summary>
    /// Registered as a singleton under ISettingLoader.
    /// </summary>
    [Service(true,typeof(ISettingLoader))]
    internal class InternalSettingLoader : ISettingLoader
    {
        private const string extension = ".json";
        private static readonly string settingsFolder = "Settings/";
        /// <summary>
        /// For example, unique name Audio maps to persistentDataPath + "/Settings/Audio.json".
        /// </summary>
        private static readonly string localSettingsFolder = Application.persistentDataPath + "/" + settingsFolder;

        /// <summary>
        /// Used only for settings whose attribute sets IsLocal to false.
        /// </summary>
        [DependencyInjection]
        private FileManager fileManager;

        internal InternalSettingLoader()
        {
        }

        /// <summary>
        /// Returns null for a null type or one not implementing ISetting. isNewSetting is true only
        /// when no stored text was found.
        /// </summary>
        public ISetting ReadSetting(Type settingType, out bool isNewSetting)
        {
            isNewSetting = false;

            if (settingType == null)
            {
                return null;
            }

            if (!typeof(ISetting).IsAssignableFrom(settingType))
            {
                return null;
            }

            string settingUniqueName = string.Empty;
            bool isLocal = true;
            var settingAttribute = settingType.GetCustomAttribute<SettingAttribute>();
            if (settingAttribute != null)
            {
                settingUniqueName = settingAttribute.UniqueName;
                isLocal = settingAttribute.IsLocal;
            }

            // A missing attribute or empty UniqueName falls back to the type name. WriteSetting
            // applies the same rule, so reads and writes resolve to one path.
            if (string.IsNullOrEmpty(settingUniqueName))
            {
                settingUniqueName = settingType.Name;
            }

            string settingString = string.Empty;
            if (isLocal)
            {
                var rawfilePath = localSettingsFolder + settingUniqueName + extension;
                if (File.Exists(rawfilePath))
                {
                    settingString = File.ReadAllText(rawfilePath, Encoding.UTF8);
                }
            }
            else
            {
                // Non-local settings use a path relative to Settings/ through the file manager,
                // not the persistent folder.
                var settingBytes = fileManager.FileSystem.LoadFileBytes(settingsFolder + settingUniqueName + extension);
                if (settingBytes != null)
                {
                    settingString = Encoding.UTF8.GetString(settingBytes);
                }
            }

            // A missing or empty file yields a new setting parsed from an empty object, so every
            // field keeps its default.
            if (string.IsNullOrEmpty(settingString))
            {
                settingString = "{}";
                isNewSetting = true;
            }

            ISetting setting = null;
            // Parse errors are logged rather than thrown.
            try
            {
                setting = (ISetting)JsonUtility.FromJson(settingString, settingType);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }

            // If stored text failed to parse, retry with an empty object so the caller still gets
            // a default instance. isNewSetting stays false in this case.
            if (setting == null && settingString != "{}")
            {
                settingString = "{}";
                try
                {
                    setting = (ISetting)JsonUtility.FromJson(settingString, settingType);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }

            return setting;
        }

        public void WriteSetting(ISetting setting)
        {
            if (setting == null)
            {
                return;
            }

            var settingType = setting.GetType();
            string settingUniqueName = string.Empty;
            bool isLocal = true;
            var settingAttribute = settingType.GetCustomAttribute<SettingAttribute>();
            if (settingAttribute != null)
            {
                settingUniqueName = settingAttribute.UniqueName;
                isLocal = settingAttribute.IsLocal;
            }

            if (string.IsNullOrEmpty(settingUniqueName))
            {
                settingUniqueName = settingType.Name;
            }

            // Compact JSON, without pretty printing.
            var settingString = JsonUtility.ToJson(setting, false);
            if (isLocal)
            {
                // Creates Settings/ on first write, and any subfolders that a unique name
                // containing slashes implies.
                var directoryName = Path.GetDirectoryName(localSettingsFolder + settingUniqueName + extension);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                File.WriteAllText(localSettingsFolder + settingUniqueName + extension, settingString, Encoding.UTF8);
            }
            else
            {
                var settingBytes = Encoding.UTF8.GetBytes(settingString);
                fileManager.FileSystem.WriteFile(settingsFolder + settingUniqueName + extension, settingBytes);
            }
        }
    }
}
