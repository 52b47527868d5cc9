using System.Collections.Generic;

namespace FrameworkNs
{
    /// <summary>
    /// 持有若干个子模块
    /// </summary>
    public interface IHoldSubModule
    {
        /// <summary>
        /// 子模块
        /// </summary>
        IReadOnlyList<ISubModule> SubModules { get; }
    }
}
