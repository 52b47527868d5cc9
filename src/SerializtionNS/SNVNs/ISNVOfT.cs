/*
 * Typed named-value contract whose default members implement the untyped ISNV by forwarding to
 * GetValue and SetValue.
 */
using System;

namespace FrameworkNs.SerializtionNS.SNVNs
{
    internal interface ISNV<T> : ISNV
    {
        Type ISNV.ValueType => typeof(T);

        T GetValue();
        void SetValue(T value);

        object ISNV.GetObject()
        {
            return this.GetValue();
        }

        void ISNV.SetObject(object obj)
        {
            // A null obj fails this test even when T is a reference type, so setting null throws.
            if (obj is T t)
            {
                this.SetValue(t);
            }
            else
            {
                throw new InvalidCastException($"类型转换失败，无法将{obj}转换为{typeof(T)}");
            }
        }
    }
}
