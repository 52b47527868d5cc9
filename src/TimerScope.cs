namespace FrameworkNs
{
    /// <summary>
    /// 计时器作用域
    /// </summary>
    public enum TimerScope
    {
        /// <summary>
        /// 全局作用域
        /// </summary>
        Global = 0,
        /// <summary>
        /// 游戏作用域
        /// </summary>
        Game = 1,
        /// <summary>
        /// 场景作用域
        /// </summary>
        Scene = 2,
        /// <summary>
        /// Explicit values keep each scope's number fixed even if members are reordered.
        /// </summary>
        Temp = 3,
        Reserved1 = 4,
        Reserved2 = 5,
        Reserved3 = 6,
        Reserved4 = 7,
        Reserved5 = 8,
    }
}
