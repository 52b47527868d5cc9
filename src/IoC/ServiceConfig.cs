/*
 * Resolved registration record: type to create, cached singleton, and fields to inject.
 */
using System;
using System.Reflection;

namespace FrameworkNs.IoC
{
    internal class ServiceConfig
    {
        public Type RawType;
        public bool IsSingleton;
        public object singleObject;
        public FieldInfo[] DependencyProperty;
    }
}
