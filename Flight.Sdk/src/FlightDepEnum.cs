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
        dis,//消失
        Common = action, // the settings pages' click records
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
        // names the query, strategy, settings and multi-account windows spell
        Button1 = click, Click = click, Clk_Left = click, Confirm = click, Left = click, LeftButton = click, LeftClick = click, LeftMouseButton = click, MLeftClick = click, MouseLeftButtonDown = click, MouseUp = click, NMouseLeft = click, HandUp = click,
        SingleLeftPress = click, Trade = click, 单击 = click, 左键点击 = click, 点击 = click, Double = d_click, DoubleClick = d_click, LeftDoubleButton = d_click, 左键双击事件 = d_click,
        Default = none, NULL = none, Null = none, Normal = none, Undefine = none, UseNoAction = none, Value_0 = none, 无 = none, utc = none, F4Key = none, PressKey = none, Text_change_TabSheet = none,
        Unknown = none,
        LeftButtonDown = click,
        OtherFunction = none,
        // names Flight.Product's boards spell
        ButtonClick = click, M = click, Menu = click, Mouse_None = none, Others = none, 默认 = none,
        主窗口 = 20, // the three-key condition order opened from the main window; no known value (value chosen here)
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
        // input names the query, strategy, settings and multi-account windows spell
        Btn, Button, Click, ClickButton, CustomControl, Default, DoubleMouseRightBtn, DrawlinePanel, ETH_Clk, Enter, F3, F4, F6Key, FWidgetkey, Feature, KBShow, KNone, Keyboard, Logical, Menu, MenuMouse, Mouse, MouseClick, MultiTradeUnPwd, NULL, NUll, NormalOrder, Right,
        RightMouseButton, SecondMouseLeft, SmarkTrade, Tab, Trade, UseNoAction, UserInput, Value_3, eKeyPosition, 关键提示弹窗确认, 切换页面, 右键盘, 系统按钮, 鼠标左键, 鼠标点击,
        Code_Enter = Enter, MouseDown = MouseClick,
        ShortCut = Keyboard, Klick = MouseClick, Hotkey = Keyboard,
        CAPSLOCK = Keyboard,
        Program = none,
        KeyBoardFunction = Keyboard,
        NoKey = none,
        组合框 = 63, // the conditional-order settings' combo box; no known value (value chosen here)
        // names Flight.Product's boards spell: the keyboard and the mouse
        KeyBoard = Keyboard, Shortcut = Keyboard, key_shortcuts = Keyboard, MouseInput = Mouse,
        // the three-key (number) orders, the order box's price buttons, the stock-option trade summary; no known values (values chosen here)
        ThreeKey = 60, 数字 = ThreeKey, K_Price = 61, Q = 62,
    }
}
