/*
 * Pairs a value with an Enable flag for Unity serialization; assigning a plain T converts
 * implicitly to an enabled Optional, while default(Optional<T>) is disabled.
 */
using System.Runtime.CompilerServices;
namespace FrameworkNs
{
    [System.Serializable]
    public struct Optional<T>
    {
        public bool Enable;
        public T Value;

        public Optional(T value)
        {
            this.Enable = true;
            this.Value = value;
        }

        public Optional(bool enable,T value)
        {
            this.Enable = enable;
            this.Value = value;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator Optional<T>(T v)
        {
            return new Optional<T>(v);
        }
    }

}
