using System;

namespace FrameworkNs.SettingNs
{
    /// <summary>
    /// 设置装入器
    /// </summary>
    public interface ISettingLoader
    {
        /// <summary>
        /// 读取设置
        /// </summary>
        ISetting ReadSetting(Type settingType, out bool isNewSetting);

        /// <summary>
        /// 写入设置
        /// </summary>
        void WriteSetting(ISetting setting);
    }
}
