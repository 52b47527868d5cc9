/*
 * Marks an instance field that the container fills with a registered service when it builds the
 * owning object.
 */
using System;

namespace FrameworkNs.IoC
{
    [AttributeUsage(
        AttributeTargets.Field,
        AllowMultiple = false,
        Inherited = true)]
    public class DependencyInjectionAttribute : Attribute
    {
        public DependencyInjectionAttribute()
        {
        }
    }
}
