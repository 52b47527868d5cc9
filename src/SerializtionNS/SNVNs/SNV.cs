/*
 * Holds one named value of type T and converts it to and from a name plus JSON text pair.
 */
using FrameworkNs.SerializtionNs;
using FrameworkNs.SerializtionNs.JsonNs;

namespace FrameworkNs.SerializtionNS.SNVNs
{
    internal class SNV<T> : ISNV<T>, ISNV
    {
        private string name;
        public string Name => this.name;
        private T value;

        public SNV(SNVItem snvItem)
        {
            // Takes both the name and the value from the item.
            this.ReadFromSNVItem(snvItem);
        }

        public SNV(string name)
        {
            this.name = name;
        }

        public T GetValue()
        {
            return this.value;
        }

        public void SetValue(T value)
        {
            this.value = value;
        }

        public void ReadFromSNVItem(SNVItem snvItem)
        {
            // The name is replaced too, so the item's Name wins over any name given to the
            // constructor.
            this.name = snvItem.Name;
            if (string.IsNullOrEmpty(snvItem.RawValue))
            {
                this.value = default;
            }
            else
            {
                // Text that does not parse as T yields default instead of an exception, so bad
                // stored data reads as an empty value.
                try
                {
                    this.value = JsonUtil.FromJson<T>(snvItem.RawValue);
                }
                catch
                {
                    this.value = default;
                }
            }
        }

        public SNVItem WriteToSNVItem()
        {
            return new SNVItem
            {
                Name = this.name,
                RawValue = JsonUtil.ToJson(this.value)
            };
        }
    }
}
