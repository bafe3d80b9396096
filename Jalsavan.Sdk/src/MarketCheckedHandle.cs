namespace Jalsavan.Sdk
{
    /// <summary>
    /// 市场检查完成委托
    /// </summary>
    /// <param name="Market">市场</param>
    /// <param name="isRight">是否合法</param>
    public delegate void MarketCheckedHandle(string Market, bool isRight);
}
