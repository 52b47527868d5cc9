/*
 * Serializable form of one named value: its name and the value as JSON text.
 */
namespace FrameworkNs.SerializtionNS.SNVNs
{
    internal struct SNVItem
    {
        public string Name;
        public string RawValue;

        /// <summary>
        /// Field-by-field copy of another item.
        /// </summary>
        public SNVItem(SNVItem snvItem)
        {
            this.Name = snvItem.Name;
            this.RawValue = snvItem.RawValue;
        }

        public SNVItem(string name, string rawValue)
        {
            this.Name = name;
            this.RawValue = rawValue;
        }
    }
}
