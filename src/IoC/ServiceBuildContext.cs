/*
 * Collects one registration: the concrete type to create, every type it can be looked up by, and
 * whether one shared instance is kept, possibly supplied up front.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs.IoC
{
    public class ServiceBuildContext : IServiceBuildContext
    {
        public Type RawType;
        public bool IsSingleton;
        public object SingletonObject;

        public HashSet<Type> services = new HashSet<Type>();

        public ServiceBuildContext(Type type)
        {
            this.RawType = type;
            // The concrete type always resolves to itself, and the set makes repeated AsService
            // calls with the same type harmless.
            this.services.Add(type);
        }

        public IServiceBuildContext AsSingleton(object singletonObject)
        {
            this.IsSingleton = true;
            this.SingletonObject = singletonObject;

            return this;
        }

        public IServiceBuildContext AsService(Type type)
        {
            this.services.Add(type);
            return this;
        }
    }
}
