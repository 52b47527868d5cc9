/*
 * Typed shortcuts over the container and builder, plus assembly scanning that registers each
 * concrete class carrying ServiceAttribute and applies every such attribute on it.
 */
using System.Reflection;

namespace FrameworkNs.IoC
{
    public static class ServiceEx
    {
        public static T GetService<T>(this IServiceContainer serviceContainer)
        {
            return (T)serviceContainer.GetService(typeof(T));
        }

        public static IServiceBuildContext Register<T>(this IServiceContainerBuilder serviceContainerBuilder)
        {
            return serviceContainerBuilder.Register(typeof(T));
        }

        public static void RegisterAssembly(this IServiceContainerBuilder serviceContainerBuilder, Assembly assembly)
        {
            var serviceAttributeType = typeof(ServiceAttribute);
            foreach (var type in assembly.GetTypes())
            {
                // Interfaces and abstract types are skipped because the container instantiates the
                // registered type directly.
                if (type.IsAbstract || type.IsInterface || !type.IsDefined(serviceAttributeType))
                {
                    continue;
                }

                var serviceBuildContext = serviceContainerBuilder.Register(type);
                // Attributes combine: any with a true flag makes the registration a singleton, and
                // all their service types are added; [Service(true)] with [Service(false,
                // typeof(IFoo))] gives a singleton found by both the class and IFoo.
                foreach (ServiceAttribute attribute in type.GetCustomAttributes<ServiceAttribute>())
                {
                    if (attribute.IsSingleton)
                    {
                        // No object is passed, so the instance is created on first lookup and then
                        // kept.
                        serviceBuildContext.AsSingleton();
                    }

                    if (attribute.ServiceTypes != null && attribute.ServiceTypes.Length > 0)
                    {
                        for (int i = 0; i < attribute.ServiceTypes.Length; i++)
                        {
                            serviceBuildContext.AsService(attribute.ServiceTypes[i]);
                        }
                    }
                }
            }
        }

        public static IServiceBuildContext AsService<T>(this IServiceBuildContext serviceBuildContext)
        {
            serviceBuildContext.AsService(typeof(T));
            return serviceBuildContext;
        }

        public static IServiceBuildContext AsSingleton(this IServiceBuildContext serviceBuildContext, object obj= null)
        {
            serviceBuildContext.AsSingleton(obj);
            return serviceBuildContext;
        }
    }
}
