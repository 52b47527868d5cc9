namespace FrameworkNs
{
    /// <summary>
    /// 条件检查器
    /// </summary>
    public interface IConditionChecker<in T> where T : IConditionInfo
    {
        /// <summary>
        /// 注册条件
        /// </summary>
        void Register(T conditionInfo);

        /// <summary>
        /// 注销条件
        /// </summary>
        void UnRegister(T conditionInfo);

        /// <summary>
        /// 检查条件
        /// </summary>
        void Check(T conditionInfo);
    }
}
