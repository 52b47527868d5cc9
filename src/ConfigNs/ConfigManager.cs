/*
 * Service that collects configs from the injected loader and keeps one per concrete config type.
 * InitAsync passes AddConfig as the per-config callback and yields a frame at a time until the
 * loader reports completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrameworkNs.IoC;

namespace FrameworkNs.ConfigNs
{
    [Service(true)]
    public class ConfigManager
    {
        [DependencyInjection] private IConfigLoader configLoader;

        private UnityEngine.ILogger logger => UnityEngine.Debug.unityLogger;

        private Dictionary<Type, IConfig> configDict = new Dictionary<Type, IConfig>();

        internal ConfigManager()
        {
        }

        public IEnumerator InitAsync()
        {
            bool isCompleted = false;
            // If the loader never calls the completion action this coroutine never ends.
            configLoader.LoadAllConfig(this.AddConfig, () => isCompleted = true);
            while (isCompleted == false)
            {
                yield return null;
            }
        }

        void AddConfig(IConfig config)
        {
            if (config == null) return;

            // Stored before OnLoad, so a config whose OnLoad throws is still registered; a second
            // config of the same runtime type replaces the first.
            configDict[config.GetType()] = config;
            try
            {
                if (config is ILoadableConfig loadableConfig)
                {
                    loadableConfig.OnLoad();
                }
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
        }

        public T GetConfig<T>() where T : IConfig
        {
            // Keys are runtime types, so asking by an interface or base type returns default.
            if (configDict.TryGetValue(typeof(T), out IConfig config))
            {
                return (T)config;
            }

            return default;
        }
    }
}
