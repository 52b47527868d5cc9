/*
 * Loads every config, calling back per config and then once when finished.
 */
using System;

namespace FrameworkNs.ConfigNs
{
    public interface IConfigLoader
    {
        void LoadAllConfig(Action<IConfig> onLoadConfigCallback, Action onLoadCompleted);
    }
}
