/*
 * Class-level attribute giving a setting a unique name and a local flag; allowed once per class
 * and not inherited by subclasses.
 */
using System;

namespace FrameworkNs.SettingNs
{
    [AttributeUsage(
        AttributeTargets.Class,
        Inherited = false,
        AllowMultiple = false)]
    public class SettingAttribute : Attribute
    {
        public string UniqueName { get; }
        /// <summary>
        /// True unless the two-argument constructor passes false.
        /// </summary>
        public bool IsLocal { get; } = true;

        public SettingAttribute(string uniqueName)
        {
            this.UniqueName = uniqueName;
        }

        public SettingAttribute(string uniqueName, bool isLocal)
        {
            this.UniqueName = uniqueName;
            this.IsLocal = isLocal;
        }
    }
}
