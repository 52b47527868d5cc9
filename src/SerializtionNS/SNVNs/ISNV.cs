/*
 * Named typed value that converts to and from an SNVItem and gets or sets untyped.
 */
using System;

namespace FrameworkNs.SerializtionNS.SNVNs
{
    internal interface ISNV
    {
        string Name { get; }
        Type ValueType { get; }
        object GetObject();
        void SetObject(object obj);
        void ReadFromSNVItem(SNVItem snvItem);
        SNVItem WriteToSNVItem();
    }
}
