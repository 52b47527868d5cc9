using System;
using System.Collections.Generic;

namespace FrameworkNs
{
    /// <summary>
    /// Module scope is a plain int; SortModules reports each type's priority through the callback
    /// rather than returning a list.
    /// </summary>
    public interface IModuleRepertory
    {
        /// <summary>
        /// 获取模块类型
        /// </summary>
        /// <param name="moduleScene">模块的作用域</param>
        /// <returns>模块类型集合</returns>
        ICollection<Type> GetModuleTypes(int moduleScene);

        /// <summary>
        /// 对模块类型进行排序
        /// </summary>
        /// <param name="types">待排序的类型集合</param>
        /// <param name="typePriority">确定相同类型的优先级</param>
        void SortModules(IEnumerable<Type> types, Action<Type, int> typePriority);
    }
}
