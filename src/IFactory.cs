using System;

namespace FrameworkNs
{
    /// <summary>
    /// 工厂
    /// </summary>
    public interface IFactory
    {
        /// <summary>
        /// 产品类型
        /// </summary>
        public Type ProductType { get; }
    }
}
