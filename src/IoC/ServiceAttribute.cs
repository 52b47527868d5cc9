/*
 * Tags a concrete class so that assembly scanning registers it in the container, optionally as a
 * singleton and under extra lookup types besides the class itself.
 */
using System;

namespace FrameworkNs.IoC
{
    [AttributeUsage(
        AttributeTargets.Class,
        AllowMultiple = true,//表示可以写一个service中写多个属性
        Inherited = true
    )]
    public class ServiceAttribute : Attribute
    {
        /// <summary>
        /// Set only by the constructors that take a flag; the parameterless one leaves this false
        /// and ServiceTypes null.
        /// </summary>
        public bool IsSingleton { get; }
        /// <summary>
        /// 需要放置的类型
        /// 也就是类型A依赖注入属性B，B可能不直接是类A,可能是类A的父类或接口
        /// </summary>
        public Type[] ServiceTypes { get; }

        public ServiceAttribute()
        {
        }

        public ServiceAttribute(bool isSingleton)
        {
            this.IsSingleton = isSingleton;
        }

        public ServiceAttribute(bool isSingleton, Type serviceType)
        {
            this.IsSingleton = isSingleton;
            this.ServiceTypes = new[] { serviceType };
        }

        public ServiceAttribute(bool isSingleton, Type[] serviceTypes)
        {
            this.IsSingleton = isSingleton;
            this.ServiceTypes = serviceTypes;
        }
    }
}
