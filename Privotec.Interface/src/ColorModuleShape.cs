namespace Privotec.Interface
{
    /// <summary>
    /// 颜色函数类型
    /// </summary>
    public enum ColorModuleShape
    {
        /// <summary>
        /// 跟条件变的,如COLORRED和COLORUP
        /// </summary>
        ColorModuleSetFunc,
        /// <summary>
        /// 带()的,如COLOR(RGB(255,0,0))
        /// </summary>
        ColorModuleBlockFunc
    }
}
