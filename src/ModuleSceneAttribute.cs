/*
 * Attribute listing scene numbers for a module class; several may be stacked on one class, and
 * subclasses inherit them.
 */
using System;

namespace FrameworkNs
{
    /// <summary>
    /// 允许运行的场景，你可以标记在模块类型前，这样框架将会在你的模块只会在指定场景中启动，其他场景中关闭。
    /// 如果没有设置这个特性，则模块为全场景模块，永远运行。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ModuleSceneAttribute : Attribute
    {
        public int[] Scenes { get; }

        /// <summary>
        /// Passing no numbers gives an empty array, not null.
        /// </summary>
        public ModuleSceneAttribute(params int[] scenes)
        {
            Scenes = scenes;
        }
    }
}
