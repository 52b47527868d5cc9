/*
 * Lookup of configs by index over a private dictionary; TryGetConfig returns false for an absent
 * index.
 */
using System.Collections.Generic;

namespace FrameworkNs.ConfigNs
{
    public class ConfigDict<TIndex, TConfig>
    {
        private Dictionary<TIndex, TConfig> dict = new Dictionary<TIndex, TConfig>();

        public bool TryGetConfig(TIndex index, out TConfig config)
        {
            return dict.TryGetValue(index, out config);
        }
    }
}
