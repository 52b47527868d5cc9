/*
 * Configures a registration as a given singleton instance or service type.
 */
using System;

namespace FrameworkNs.IoC
{
    public interface IServiceBuildContext
    {
        IServiceBuildContext AsSingleton(object singletonObject);
        IServiceBuildContext AsService(Type type);
    }
}
