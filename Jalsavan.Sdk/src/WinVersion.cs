namespace Jalsavan.Sdk
{
    /// <summary>
    /// window系统类型
    /// </summary>
    public enum WinVersion
    {
        /// <summary>
        /// windows xp
        /// </summary>
        WindowsXp,
        /// <summary>
        /// windows vista
        /// </summary>
        Windowsvista,
        /// <summary>
        /// windows 7
        /// </summary>
        Windows7,
        /// <summary>
        /// windows 8
        /// </summary>
        Windows8,
        /// <summary>
        /// windows 8.1
        /// </summary>
        Windows8_1,
        /// <summary>
        /// windows 10
        /// </summary>
        Windows10,
        /// <summary>
        /// Any Windows version newer than those listed.
        /// </summary>
        WindowsNext
    }
}
