/*
 * Keeps named values of any type in two layers: raw items holding JSON text, and typed wrappers
 * created on first access. Reads parse a raw item once and cache the wrapper, writes touch only
 * wrappers, and WriteToSnvItemMap copies wrappers over the raw items while items never accessed
 * stay as they were loaded.
 */
using System.Collections.Generic;

namespace FrameworkNs.SerializtionNS.SNVNs
{
    public class SNVGroup
    {
        private Dictionary<string, SNVItem> snvItemDict;
        internal Dictionary<string, SNVItem> SnvItemDict => this.snvItemDict;

        private Dictionary<string, ISNV> snvDict = new Dictionary<string, ISNV>();

        public SNVGroup() : this(new Dictionary<string, SNVItem>())
        {
        }

        internal SNVGroup(Dictionary<string, SNVItem> snvItemDict)
        {
            // A null map becomes an empty one so later lookups need no null checks.
            this.snvItemDict = snvItemDict ?? new Dictionary<string, SNVItem>();
        }

        public bool TryGetValue<T>(string name, out T value)
        {
            ISNV<T> snv = null;
            if (!this.snvDict.TryGetValue(name, out var snvRaw))
            {
                if (!this.snvItemDict.TryGetValue(name, out var snvItem))
                {
                    value = default;
                    return false;
                }

                snv = new SNV<T>(name);
                // Unparseable stored text still gives true here, with default as the value.
                snv.ReadFromSNVItem(snvItem);
                this.snvDict[name] = snv;
            }
            else
            {
                // The first type a name is used with stays fixed: once "volume" is read as float,
                // TryGetValue<int>("volume") returns false without parsing again.
                if (snvRaw is ISNV<T> snvT)
                {
                    snv = snvT;
                }
                else
                {
                    value = default;
                    return false;
                }
            }

            value = snv.GetValue();
            return true;
        }

        public void SetValue<T>(string name, T value)
        {
            ISNV<T> snv = null;
            if (!this.snvDict.TryGetValue(name, out var snvRaw))
            {
                snv = new SNV<T>(name);
                this.snvDict[name] = snv;
            }
            else
            {
                if (snvRaw is ISNV<T> snvT)
                {
                    snv = snvT;
                }
                else
                {
                    // Unlike reading, a write with a different type replaces the wrapper, and that
                    // type is used from then on.
                    snv = new SNV<T>(name);
                    this.snvDict[name] = snv;
                }
            }

            snv.SetValue(value);
        }

        internal void WriteToSnvItemMap()
        {
            foreach (var (name, snv) in this.snvDict)
            {
                this.snvItemDict[name] = snv.WriteToSNVItem();
            }
        }
    }
}
