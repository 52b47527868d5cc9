namespace FrameworkNs
{
    /// <summary>
    /// 更新模式
    /// </summary>
    public enum UpdateMode
    {
        /// <summary>
        /// Update
        /// </summary>
        Update = 0,

        /// <summary>
        /// FixedUpdate
        /// </summary>
        FixedUpdate = 1,

        /// <summary>
        /// LateUpdate
        /// </summary>
        LateUpdate = 2,
    }
}
