/*
 * Hooks called before and after serializing and before and after deserializing.
 */
namespace FrameworkNs.SerializtionNs
{
    public interface ISerializtionCallback
    {
        void OnSerializing();
        void OnSerialized();
        void OnDeserializing();
        void OnDeserialized();
    }
}
