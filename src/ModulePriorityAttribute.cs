/*
 * Attribute carrying one integer priority for a module class; a class may carry it once, and
 * subclasses inherit it.
 */
using System;

namespace FrameworkNs
{
    /// <summary>
    /// 优先级属性，你可以标记在模块类型前，这样SortedLoadableModule<TModule>将会使用这个优先级排序。
    /// 相同优先级的模块将使用添加顺序进行排序（在确保相互引用的模块顺序无误的情况下）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ModulePriorityAttribute : Attribute
    {
        public int Priority { get; }

        public ModulePriorityAttribute(int priority)
        {
            Priority = priority;
        }
    }
}
