/*
 * Default IConfigLoader service that supplies no configs and reports completion at once, so
 * ConfigManager.InitAsync ends in its first step.
 */
using System;
using FrameworkNs.IoC;

namespace FrameworkNs.ConfigNs
{
    [Service(true,typeof(IConfigLoader))]
    class EmptyConfigLoader : IConfigLoader
    {
        public void LoadAllConfig(Action<IConfig> onLoadConfigCallback, Action onLoadCompleted)
        {
            onLoadCompleted?.Invoke();
        }
    }
}
