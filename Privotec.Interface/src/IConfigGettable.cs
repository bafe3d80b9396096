namespace Privotec.Interface
{
    /// <summary>
    /// 获取一些设置，不局限
    /// 选中精灵参数
    /// </summary>
    public interface IConfigGettable
    {
        /// <summary>
        /// Returns the chosen search args.
        /// </summary>
        KeyboardElfResultCastArgs GetElfArgs();
    }
}
