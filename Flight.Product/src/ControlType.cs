using System.ComponentModel;

namespace Flight.Product
{

    /// <summary>
    /// 条件单 操作类型
    /// </summary>
    public enum CondOrderOpType
    {
        /// <summary>
        /// 暂停
        /// </summary>
        [Description("暂停")]
        Pause = 1,
        /// <summary>
        /// 启动
        /// </summary>
        [Description("启动")]
        Start,
        /// <summary>
        /// 修改
        /// </summary>
        [Description("修改")]
        Modify,
        /// <summary>
        /// 取消
        /// </summary>
        [Description("取消 ")]
        Cancel,
        /// <summary>
        /// 合约条件单暂停
        /// </summary>
        [Description("暂停该合约条件单")]
        PauseContract = 6,
        /// <summary>
        /// 合约条件单启动
        /// </summary>
        [Description("启动该合约条件单")]
        StartContract,
        /// <summary>
        /// 合约条件单取消
        /// </summary>
        [Description("取消该合约条件单")]
        CancelContract,
        /// <summary>
        /// 全部暂停
        /// </summary>
        [Description("暂停全部")]
        PauseAll = 11,
        /// <summary>
        /// 全部启动
        /// </summary>
        [Description("启动全部")]
        StartAll,
        /// <summary>
        /// 全部取消
        /// </summary>
        [Description("取消全部")]
        CancelAll,
        /// <summary>
        /// 重新激活
        /// </summary>
        [Description("重新激活")]
        ReActive = 15,
        /// <summary>
        /// 删除
        /// </summary>
        [Description("删除")]
        Delete,
        /// <summary>
        /// 删除全部
        /// </summary>
        [Description("删除全部")]
        DeleteAll,
        /// <summary>
        /// 刷新
        /// </summary>
        [Description("刷新")]
        Refresh = 21

    }

    /// <summary>
    /// Account scope used to pick which trading accounts an action applies to. ALL is zero, so a
    /// default-initialized field of this type means every account rather than no account. The
    /// values are explicit, so they can be stored or compared as integers without depending on
    /// member order.
    /// </summary>
    public enum ContolTradeType
    {
        /// <summary>
        /// 期货及期权交易账户
        /// </summary>
        [Description("所有账户")]
        ALL = 0,

        /// <summary>
        /// 期货交易账户
        /// </summary>
        [Description("期货账户")]
        Future = 1,

        /// <summary>
        /// 股票期权及交易账户
        /// </summary>
        [Description("股票期权账户")]
        StockOption = 2,

        // the account selector's name for every account
        [Description("所有账户")]
        Both = ALL,
    }

    /// <summary>
    /// 订单筛选
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// 全部
        /// </summary>
        All = 0,
        /// <summary>
        /// 未成交
        /// </summary>
        IsOpen = 1,
        /// <summary>
        /// 已撤单
        /// </summary>
        Canceled = 2,
        /// <summary>
        /// 已成交
        /// </summary>
        Filled = 3
    }

    /// <summary>
    /// 下单源类型
    /// </summary>
    public enum MainTradeOriSourceType
    {
        /// <summary>
        /// 正常主窗体
        /// </summary>
        [Description("正常主窗体")]
        TradeMainWindow = 0,

        /// <summary>
        /// 点价下单
        /// </summary>
        [Description("点价下单")]
        HitPriceOrder = 1,

        /// <summary>
        /// 下单工具条
        /// </summary>
        [Description("下单工具条")]
        TradeToolBar = 2,

        /// <summary>
        /// 双向开仓
        /// </summary>
        [Description("双向开仓")]
        TwoOpenOrder = 3,

        /// <summary>
        /// 画线下单
        /// </summary>
        [Description("画线下单")]
        ConditionLine = 4,

        /// <summary>
        /// 键盘下单
        /// </summary>
        [Description("键盘下单")]
        KeyBoardOrder = 5,

        /// <summary>
        /// 旋风下单
        /// </summary>
        [Description("旋风下单")]
        MouseOrder = 6,

        /// <summary>
        /// 移仓助手
        /// </summary>
        [Description("移仓助手")]
        Reposition = 7,

        /// <summary>
        /// 股票期权代码交易主界面
        /// </summary>
        [Description("股票期权交易主界面")]
        StockOptionTradeMainWidget=8,
    }

    /// <summary>
    /// 我的订单跟价类型
    /// </summary>
    public enum OpenOrderBtnType
    {
        /// <summary>
        /// 撤单
        /// </summary>
        [Description("撤单")]
        CancelOrder = 1,
        /// <summary>
        /// 对价跟
        /// </summary>
        [Description("对价跟")]
        CptFollow = 2,
        /// <summary>
        /// 排队跟
        /// </summary>
        [Description("排队跟")]
        LineFollow = 3,
        /// <summary>
        /// 连续追
        /// </summary>
        [Description("连续追")]
        KeepFollow = 4,
        /// <summary>
        /// 全撤
        /// </summary>
        [Description("全撤")]
        CancelAll = 5,
        /// <summary>
        /// 市价跟
        /// </summary>
        [Description("市价跟")]
        MarketFollow = 6
    }

    /// <summary>
    /// 持仓右键菜单类型
    /// </summary>
    public enum PositionRightType
    {
        /// <summary>
        /// 对手价
        /// </summary>
        [Description("对手价")]
        CptClose = 0,
        /// <summary>
        /// 超价
        /// </summary>
        [Description("超价")]
        OverClose = 1,
        /// <summary>
        /// 市价
        /// </summary>
        [Description("市价")]
        MktClose = 2,
        /// <summary>
        /// The members from here on carry no Description attribute, so any code that builds menu
        /// text from Description finds no text for them. Those labels have to come from somewhere
        /// else.
        /// </summary>
        ModifyPrice = 3,
        /// <summary>
        /// The values from ModifyPrice to Refresh continue the explicit numbering of the described
        /// members above. Renumbering any of them changes the integer that callers may store or
        /// switch on.
        /// </summary>
        OldShangHaiClose = 4,
        /// <summary>
        /// BackHand, OverBackHand and MktBackHand follow the same counterparty, over-price and
        /// market pattern as the three close commands at 0 to 2. A new command should keep this
        /// grouping consistent.
        /// </summary>
        BackHand = 5,
        OverBackHand = 6,
        MktBackHand = 7,
        CloseAll = 8,
        Refresh = 9
    }

    /// <summary>
    /// 我的订单右键菜单类型
    /// </summary>
    public enum OpenOrderRightType
    {
        /// <summary>
        ///刷新
        /// </summary>
        [Description("刷新")]
        Refresh = 0,
        /// <summary>
        /// 撤单
        /// </summary>
        [Description("撤单")]
        CancelOrder = 1,
        /// <summary>
        /// 对价跟
        /// </summary>
        [Description("对价跟")]
        CptFollow = 2,
        /// <summary>
        /// 排队跟
        /// </summary>
        [Description("排队跟")]
        LineFollow = 3,
        /// <summary>
        /// 连续跟
        /// </summary>
        [Description("连续跟")]
        KeepFollow = 4,
        /// <summary>
        /// 超价跟
        /// </summary>
        [Description("超价跟")]
        SuperFollow = 5,
        /// <summary>
        /// 市价跟
        /// </summary>
        [Description("市价跟")]
        MarketFollow = 6,
        /// <summary>
        /// 撤销所有挂单
        /// </summary>
        [Description("撤销所有挂单")]
        CancelAllOrder = 7,
        /// <summary>
        /// 全追
        /// </summary>
        [Description("全追")]
        AllFollow = 8,
        /// <summary>
        /// 改价
        /// </summary>
        [Description("改价")]
        ModifyPrice = 9,
        /// <summary>
        /// 撤卖
        /// </summary>
        [Description("撤卖")]
        CancelSell = 10,
        /// <summary>
        /// 撤买
        /// </summary>
        [Description("撤买")]
        CancelBuy = 11
    }

    /// <summary>
    /// 条件单列表
    /// </summary>
    public enum OperateType
    {
        /// <summary>
        /// 默认状态
        /// </summary>
        Defualt = 0,
        /// <summary>
        /// 增加
        /// </summary>
        Add = 1,
        /// <summary>
        /// 修改
        /// </summary>
        Update = 2,
        /// <summary>
        /// 删除
        /// </summary>
        Delete = 3
    }

    /// <summary>
    /// 操作类型
    /// </summary>
    public enum OprateButtonType
    {
        /// <summary>
        /// 全平
        /// </summary>
        [Description("全平")]
        CloseAll = 0,
        /// <summary>
        /// 反手
        /// </summary>
        [Description("反手")]
        BackHand,
        /// <summary>
        /// 平3成
        /// </summary>
        [Description("平30%")]
        Close30,
        /// <summary>
        /// 平5成
        /// </summary>
        [Description("平50%")]
        Close50,
        /// <summary>
        /// 止损止盈
        /// </summary>
        [Description("损盈")]
        Stop,
        /// <summary>
        /// 行权
        /// </summary>
        [Description("行权")]
        ExecOrder,
        /// <summary>
        /// 撤单
        /// </summary>
        [Description("撤单")]
        CancelOrder,
        /// <summary>
        /// 改价
        /// </summary>
        [Description("改价")]
        ModifyPrice,
        /// <summary>
        /// 连续追
        /// </summary>
        [Description("连续追")]
        KeepFollow,
        /// <summary>
        /// 排队跟
        /// </summary>
        [Description("排队跟")]
        LineFollow,
        /// <summary>
        /// 市价跟
        /// </summary>
        [Description("市价跟")]
        MarketFollow,
        /// <summary>
        /// 对价跟
        /// </summary>
        [Description("对价跟")]
        CptFollow,
        /// <summary>
        /// 超价跟
        /// </summary>
        [Description("超价跟")]
        OverFollow,
        /// <summary>
        /// 暂停
        /// </summary>
        [Description("暂停")]
        Pause,
        /// <summary>
        /// 启动
        /// </summary>
        [Description("启动")]
        Start,
        /// <summary>
        /// 结束
        /// </summary>
        [Description("结束")]
        End,
        /// <summary>
        /// 删除
        /// </summary>
        [Description("删除")]
        Delete,
        /// <summary>
        /// 对价平仓
        /// </summary>
        [Description("对价平仓")]
        CptClose,
        /// <summary>
        /// 市价平仓
        /// </summary>
        [Description("市价平仓")]
        MarketClose,
        /// <summary>
        /// 备兑锁定
        /// </summary>
        [Description("备兑锁定")]
        CoveredLock,
        /// <summary>
        /// 备兑解锁
        /// </summary>
        [Description("备兑解锁")]
        CoveredUnLock,
    }

    /// <summary>
    /// 移仓助手状态类型说明
    /// </summary>
    public enum RepositionStatusType
    {
        /// <summary>
        /// 进行中
        /// </summary>
        [Description("进行中")]
        IsRunning = 0,
        /// <summary>
        /// 已暂停
        /// </summary>
        [Description("已暂停")]
        Stop = 1,
        /// <summary>
        /// 已结束
        /// </summary>
        [Description("已结束")]
        End = 2
    }

    /// <summary>
    /// 比例类型选项
    /// </summary>
    public enum RidioType
    {
        /// <summary>
        /// 价差
        /// </summary>
        [Description("价差")]
        Spread = 0,
        /// <summary>
        /// 比例
        /// </summary>
        [Description("比例")]
        Proportion,
        /// <summary>
        /// 金额
        /// </summary>
        [Description("金额")]
        Amount
    }

    /// <summary>
    /// 标的控件选择模式
    /// </summary>
    public enum SelectType
    {
        /// <summary>
        /// 单选按钮
        /// </summary>
        [Description("单选按钮")]
        Radio = 0,
        /// <summary>
        /// 多选下拉框
        /// </summary>
        [Description("复选框")]
        Combox = 1,
        // the query panels' names: wide enough, the radio dock panel beside the grid; else the combo box above it
        [Description("单选按钮")] DockPanelRadio = Radio, [Description("单选按钮")] LeftRight = Radio, [Description("复选框")] ComBox = Combox, [Description("复选框")] TopDown = Combox,
    }

    /// <summary>
    /// This enum is internal, so only this assembly can use it to switch between a summary view and
    /// a detail view. Sumary is zero, so an uninitialized value shows the summary.
    /// </summary>
    internal enum ShowType
    {
        /// <summary>
        /// The member name is spelled as it stands. Renaming it breaks any XAML or binding that
        /// refers to it by name.
        /// </summary>
        Sumary = 0,
        Detail = 1
    }

    /// <summary>
    /// 止盈止损按钮类型
    /// </summary>
    public enum StopLossButtonType
    {
        /// <summary>
        /// 止损
        /// </summary>
        Loss = 0,
        /// <summary>
        /// 止盈
        /// </summary>
        Profit = 1,
    }

    /// <summary>
    /// 损盈单操作类型
    /// </summary>
    public enum StopOrderOpType
    {
        /// <summary>
        /// 暂停
        /// </summary>
        [Description("暂停")]
        Pause = 1,
        /// <summary>
        /// 启动
        /// </summary>
        [Description("启动")]
        Start,
        /// <summary>
        /// 修改
        /// </summary>
        [Description("修改")]
        Modify,
        /// <summary>
        /// 取消
        /// </summary>
        [Description("取消 ")]
        Cancel,
        /// <summary>
        /// 合约损盈单暂停
        /// </summary>
        [Description("暂停该合约损盈单")]
        PauseContract = 6,
        /// <summary>
        /// 合约损盈单启动
        /// </summary>
        [Description("启动该合约损盈单")]
        StartContract,
        /// <summary>
        /// 合约损盈单取消
        /// </summary>
        [Description("取消该合约损盈单")]
        CancelContract,
        /// <summary>
        /// 全部暂停
        /// </summary>
        [Description("暂停全部")]
        PauseAll = 11,
        /// <summary>
        /// 全部启动
        /// </summary>
        [Description("启动全部")]
        StartAll,
        /// <summary>
        /// 全部取消
        /// </summary>
        [Description("取消全部")]
        CancelAll,
        /// <summary>
        /// 删除
        /// </summary>
        [Description("删除")]
        Delete = 16,
        /// <summary>
        /// 删除全部
        /// </summary>
        [Description("删除全部")]
        DeleteAll,
        /// <summary>
        /// 刷新
        /// </summary>
        [Description("刷新")]
        Refresh = 21

    }

    /// <summary>
    /// 策略操作类型
    /// </summary>
    internal enum StrategyOperateType
    {
        /// <summary>
        /// Unlike the other operation enums, this one starts at zero and has no Description
        /// attributes. So zero here means Start, whereas zero is not a defined member of
        /// CondOrderOpType or StopOrderOpType.
        /// </summary>
        Start = 0,
        Stop = 1,
        End = 2,
        Delete = 3,
        StartAll = 4,
        StopAll = 5,
        EndAll = 6,
        DeleteAll = 7,
        /// <summary>
        /// Setting and ReFillClame come after the bulk commands. Adding a new bulk command in the
        /// middle would shift their integer values unless explicit numbers are kept.
        /// </summary>
        Setting = 8,
        ReFillClame = 9
    }

    /// <summary>
    /// 打开多品种交易中心右键菜单类型
    /// </summary>
    public enum MultiTradeOperation
    {
        /// <summary>
        /// 交易设置
        /// </summary>
        [Description("交易设置")]
        TransactionSetting,
        /// <summary>
        /// 切换席位
        /// </summary>
        [Description("切换席位")]
        SwitchingSeat,
        /// <summary>
        /// 切换网关
        /// </summary>
        [Description("切换网关")]
        SwitchingGateWay,
        /// <summary>
        /// 银期转账
        /// </summary>
        [Description("银期转账")]
        BankTransfer,
        /// <summary>
        /// 账单查询及密码修改
        /// </summary>
        [Description("账单查询及密码修改")]
        BillAndPassword,
        /// <summary>
        /// 中国保证金市场监控中心
        /// </summary>
        [Description("中国保证金市场监控中心")]
        ChinaMarginMarketMonitoring,
        /// <summary>
        /// 更新交易密码
        /// </summary>
        [Description("更新交易密码")]
        UpdatePassword,
        /// <summary>
        /// 设为主账号
        /// </summary>
        [Description("设为主账号")]
        Topping,
        /// <summary>
        /// 移出交易组
        /// </summary>
        [Description("移出交易组")]
        RemoveTransactionGroup,
        /// <summary>
        /// 移除账户
        /// </summary>
        [Description("移除账户")]
        RemoveAccount,
    }

    /// <summary>
    /// 多级折叠数据分组表示类型
    /// </summary>
    public enum MultiDataGroupType
    {
        /// <summary>
        /// 集合体 汇总全品种
        /// </summary>
        Collection,
        /// <summary>
        /// product  期货 汇总当前品种下所有合约 比如汇总沪铝2212.2301.2303
        /// 期权 汇总当前品种下所有认购和认沽 比如汇总50ETF 2311K1190C & 50ETF 2311K1190P
        /// </summary>
        Detail,
        /// <summary>
        /// 代码  期货 单个合约 比如 沪铝2212
        /// 期权 单个认购或者认沽期权 比如 50ETF 2311K1190C
        /// </summary>
        Specified
    }
}
