/*
 * Resolves services by lookup type from the map the builder supplies. A cached singleton is
 * returned as is; otherwise the concrete type is created and its marked fields are filled
 * recursively through one pooled per-call cache, so each type is built at most once per call and
 * circular references close on the same instance. Singletons are stored only after their fields
 * are filled.
 */
using System;
using System.Collections.Generic;
using FrameworkNs.PoolNs;

namespace FrameworkNs.IoC
{
    internal class ServiceContainer : IServiceContainer
    {
        internal Dictionary<Type, ServiceConfig> services;

        public void InitServiceMap(Dictionary<Type, ServiceConfig> services)
        {
            this.services = services;
        }

        public object GetService(Type serviceType)
        {
            // Before InitServiceMap runs, and for an unregistered type, the result is null rather
            // than an exception.
            if (this.services == null)
            {
                return null;
            }

            if (!this.services.TryGetValue(serviceType, out var serviceConfig))
            {
                return null;
            }

            // Besides a null reference, an object whose Equals(null) returns true counts as
            // absent, and a new instance is created.
            if (serviceConfig.singleObject is { } && !serviceConfig.singleObject.Equals(null))
            {
                return serviceConfig.singleObject;
            }

            return this.CreateObject(serviceType, serviceConfig);
        }

        private object CreateObject(Type serviceType, ServiceConfig serviceConfig)
        {
            var objectCache = CollectionPool.GetCollection<Dictionary<Type, object>>();

            var result = this.DependencyInjection(serviceType, serviceConfig, objectCache);

            CollectionPool.Recycle(objectCache);

            return result;
        }

        private object DependencyInjection(Type serviceType, ServiceConfig serviceConfig, Dictionary<Type, object> objectCache)
        {
            // The true argument lets non-public parameterless constructors be used.
            var service = Activator.CreateInstance(serviceConfig.RawType, true);
            // Cached before any field is filled so that a dependency pointing back to this type
            // gets this same instance: for A with a field of B whose field is A, B receives the A
            // still under construction.
            objectCache[serviceType] = service;

            if (serviceConfig.DependencyProperty != null && serviceConfig.DependencyProperty.Length > 0)
            {
                for (int i = 0; i < serviceConfig.DependencyProperty.Length; i++)
                {
                    var fieldInfo = serviceConfig.DependencyProperty[i];
                    // Within one GetService call a type is built once, so two fields of the same
                    // non-singleton type share one instance.
                    if (objectCache.TryGetValue(fieldInfo.FieldType, out var value))
                    {
                        fieldInfo.SetValue(service, value);
                        continue;
                    }

                    // The builder kept only fields whose type is in the map, so this lookup finds
                    // an entry.
                    var dependencyConfig = this.services[fieldInfo.FieldType];
                    if (dependencyConfig.singleObject is { } && !dependencyConfig.singleObject.Equals(null))
                    {
                        fieldInfo.SetValue(service, dependencyConfig.singleObject);
                    }
                    else
                    {
                        value = this.DependencyInjection(fieldInfo.FieldType, dependencyConfig, objectCache);
                        fieldInfo.SetValue(service, value);
                    }
                }
            }

            if (serviceConfig.IsSingleton)
            {
                serviceConfig.singleObject = service;
            }

            return service;
        }
    }
}
