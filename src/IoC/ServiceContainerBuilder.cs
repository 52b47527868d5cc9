/*
 * Accumulates registrations and turns them into a container in two passes. The first makes one
 * config per registration and maps each of its lookup types to it, a later registration of the
 * same type replacing an earlier one. The container is then mapped as IServiceContainer, and the
 * second pass records for each config the marked fields whose type is in the finished map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FrameworkNs.IoC
{
    internal class ServiceContainerBuilder : IServiceContainerBuilder
    {
        private List<ServiceBuildContext> serviceBuildContexts = new List<ServiceBuildContext>();

        public IServiceBuildContext Register(Type type)
        {
            var context = new ServiceBuildContext(type);
            // The context is kept by reference, so AsService and AsSingleton calls made on it
            // after Register still count when Builder runs.
            this.serviceBuildContexts.Add(context);
            return context;
        }

        public IServiceContainer Builder()
        {
            var serviceContainer = new ServiceContainer();

            HashSet<ServiceConfig> serviceConfigs = new HashSet<ServiceConfig>();
            Dictionary<Type, ServiceConfig> services = new Dictionary<Type, ServiceConfig>();
            for (int i = 0; i < this.serviceBuildContexts.Count; i++)
            {
                var serviceBuildContext = this.serviceBuildContexts[i];
                var serviceConfig = new ServiceConfig();
                serviceConfig.RawType = serviceBuildContext.RawType;
                serviceConfig.IsSingleton = serviceBuildContext.IsSingleton;
                serviceConfig.singleObject = serviceBuildContext.SingletonObject;

                serviceConfigs.Add(serviceConfig);
                foreach (var type in serviceBuildContext.services)
                {
                    services[type] = serviceConfig;
                }
            }

            // Added after user registrations, so it replaces any entry for IServiceContainer;
            // since it is not in serviceConfigs, its own fields are never scanned.
            services[typeof(IServiceContainer)] = new ServiceConfig
            {
                singleObject = serviceContainer,
                DependencyProperty = null,
                IsSingleton = true,
                RawType = typeof(ServiceContainer)
            };

            var dependencyInjectionType = typeof(DependencyInjectionAttribute);

            var fields = new List<FieldInfo>();
            foreach (var serviceConfig in serviceConfigs)
            {
                fields.Clear();
                foreach (var fieldInfo in serviceConfig.RawType.GetFields(BindingFlags.Public | BindingFlags.NonPublic |BindingFlags.Instance))
                {
                    // Scanning waits for the full map so a marked field may name a type registered
                    // later; marked fields of unregistered types are skipped instead of failing.
                    if (fieldInfo.IsDefined(dependencyInjectionType) && services.TryGetValue(fieldInfo.FieldType, out _))
                    {
                        fields.Add(fieldInfo);
                    }
                }

                // Configs with no matching fields keep a null array, which the container checks
                // for.
                if (fields.Count > 0)
                {
                    serviceConfig.DependencyProperty = fields.ToArray();
                }
            }

            serviceContainer.InitServiceMap(services);
            return serviceContainer;
        }
    }
}
