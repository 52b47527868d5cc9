/*
 * Converts a whole group to and from JSON mapping each name to its item, whose RawValue is itself
 * JSON text.
 */
using FrameworkNs.SerializtionNs;
using FrameworkNs.SerializtionNs.JsonNs;
using System.Collections.Generic;

namespace FrameworkNs.SerializtionNS.SNVNs
{
    public static class SNVUtil
    {
        public static SNVGroup Parse(string str)
        {
            var snvItemMap = JsonUtil.FromJson<Dictionary<string, SNVItem>>(str);
            // Input that deserializes to null gives an empty group instead.
            if (snvItemMap == null)
            {
                snvItemMap = new Dictionary<string, SNVItem>();
            }

            return new SNVGroup(snvItemMap);
        }

        public static string ToString(SNVGroup snvGroup)
        {
            // Must run first, otherwise values set since parsing would not be in the output.
            snvGroup.WriteToSnvItemMap();
            return JsonUtil.ToJson(snvGroup.SnvItemDict);
        }
    }
}
