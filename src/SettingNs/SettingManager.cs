/*
 * Singleton service that caches setting objects by type and uses an injected loader to read and
 * write them. GetOrLoadSetting reads through the cache, GetSetting only looks in it, ReloadSetting
 * always asks the loader and overwrites the entry, and SaveSetting updates the cache before
 * writing. Loader exceptions are logged and turn into null, and the generic wrappers turn null or
 * a mismatched type into default.
 */
using System;
using System.Collections.Generic;
using FrameworkNs.IoC;
using UnityEngine;

namespace FrameworkNs.SettingNs
{
    [Service(true)]
    public class SettingManager
    {
        [DependencyInjection]
        private ISettingLoader settingLoader;

        private Dictionary<Type, ISetting> settings = new Dictionary<Type, ISetting>();

        private ILogger logger => Debug.unityLogger;

        /// <summary>
        /// Non-public, yet the container can still call it because it creates instances allowing
        /// non-public constructors.
        /// </summary>
        internal SettingManager() { }

        public T GetOrLoadSetting<T>(out bool isNewSetting) where T : ISetting
        {
            var settingType = typeof(T);
            var setting = this.GetOrLoadSetting(settingType, out isNewSetting);
            if (setting is T settingT)
            {
                return settingT;
            }

            return default(T);
        }

        public ISetting GetOrLoadSetting(Type settingType, out bool isNewSetting)
        {
            isNewSetting = false;

            if (this.settings.TryGetValue(settingType, out var setting))
            {
                return setting;
            }

            try
            {
                setting = this.settingLoader.ReadSetting(settingType, out isNewSetting);
            }
            catch (Exception exception)
            {
                // After a failure setting is still null and nothing is cached, so the next call
                // asks the loader again.
                this.logger.LogException(exception);
            }

            if (setting != null)
            {
                this.settings[settingType] = setting;
            }
            return setting;
        }

        public T GetSetting<T>() where T : ISetting
        {
            var settingType = typeof(T);
            var setting = this.GetSetting(settingType);
            if (setting is T settingT)
            {
                return settingT;
            }

            return default(T);
        }

        public ISetting GetSetting(Type settingType)
        {
            if (this.settings.TryGetValue(settingType, out var setting))
            {
                return setting;
            }

            return null;
        }

        public T ReloadSetting<T>() where T : ISetting
        {
            var settingType = typeof(T);
            var setting = this.ReloadSetting(settingType);
            if (setting is T settingT)
            {
                return settingT;
            }

            return default(T);
        }

        public ISetting ReloadSetting(Type settingType)
        {
            ISetting setting;
            try
            {
                setting = this.settingLoader.ReadSetting(settingType, out var isNewSetting);
            }
            catch (Exception exception)
            {
                this.logger.LogException(exception);
                setting = null;
            }

            // Null is stored as well, and since GetOrLoadSetting then finds that entry, it returns
            // null without asking the loader until a later reload or save.
            this.settings[settingType] = setting;
            return setting;
        }

        public void SaveSetting(ISetting setting)
        {
            if (setting == null)
            {
                return;
            }

            // Keyed by runtime type, so a subclass instance is cached under the subclass rather
            // than under a base type a caller may look up.
            var settingType = setting.GetType();
            this.settings[settingType] = setting;
            // If this write throws, the cache already holds the new object.
            this.settingLoader.WriteSetting(setting);
        }

    }
}
