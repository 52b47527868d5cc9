/*
 * Lets a callback handler register and unregister callbacks by passing them straight to its
 * callbacks collection.
 */
namespace FrameworkNs.EventNs
{
    public static partial class EventHelper
    {
        private partial class CallbackHandlerBase<T>
        {
            public void AddCallback(T callback)
            {
                callbacks.Add(callback);
            }

            public void RemoveCallback(T callback)
            {
                callbacks.Remove(callback);
            }
        }
    }
}
