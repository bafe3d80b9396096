namespace Privotec.Interface
{
    /// <summary>
    /// 指标参数设置属性
    /// </summary>
    public interface IIndicatorSetting
    {
        /// <summary>
        /// Loads indicator settings.
        /// </summary>
        void Init();
    }
}
