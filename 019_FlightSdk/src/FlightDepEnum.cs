namespace Flight.Sdk
{
    /// <summary>
    /// 埋点类型
    /// </summary>
    public enum FBurying
    {
        action,//事件
        status,//状态
        show,//显示
        dis//消失
    }
    /// <summary>
    /// 鼠标动作
    /// </summary>
    public enum FMouseInput
    {
        click,
        d_click,//double
        c_roll,//center_roll
        hover,
        none,
        up_roll,
        down_roll,
        TradeList,
        // names the trade windows spell
        None = none, LeftDown = click,
    }
    /// <summary>
    /// 键盘按键动作
    /// </summary>
    public enum FKeyInput
    {
        Ctrl,
        Shift,
        Alt, none,
        TradeCenter,
        // names the trade windows spell
        None = none, Order, SerialKey,
        Enter, // 013's trade login
    }
}
