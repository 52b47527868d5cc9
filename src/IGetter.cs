/*
 * Typed getter and setter interfaces supply their untyped, object-based members by default,
 * forwarding to Get and Set through boxing or a cast.
 */
using System;
namespace FrameworkNs
{

    public interface IGetter<out T> : IGetter
    {
        T Get();
        
        object IGetter.GetObject()
        {
            return Get();
        }
    }



    public interface ISetter<in T> : ISetter
    {
        void Set(T value);
        
          void ISetter.SetObject(object o)
          {
            // Throws InvalidCastException when o is not a T.
            Set((T) o);
          }
    }


    [Serializable]
    public struct TextGetter : ITextGetter
    {
        public string Value;

        public string Get()
        {
            return Value;
        }
    }
}
