namespace Flight.Sdk
{
    /// <summary>
    /// Usage-event ids of the trade group management window (CbasCenter.SendCbas takes them as the
    /// event id); distinct values chosen here, as none are known.
    /// </summary>
    public enum CbasPoint
    {
        创建交易组按钮_按钮_进入弹窗 = 9101,
        添加账号按鈕_按钮_弹窗展示 = 9102,
        登录全部账户按钮_按钮_点击登录 = 9103,
    }
}
