/*
 * Registers types, then builds the service container from those registrations.
 */
using System;

namespace FrameworkNs.IoC
{
    public interface IServiceContainerBuilder
    {
        IServiceBuildContext Register(Type type);
        IServiceContainer Builder();
    }
}
