/*
 * Resolves a service instance from its service type.
 */
using System;

namespace FrameworkNs.IoC
{
    public interface IServiceContainer
    {
        object GetService(Type serviceType);
    }
}
