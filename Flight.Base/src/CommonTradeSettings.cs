using System.Collections.Generic;

namespace Flight.Base
{
    /// <summary>
    /// 新版通用配置模型
    /// </summary>
    public class CommonTradeSettings
    {
        #region 期货
        /// <summary>
        /// Futures notifications; these bools default to false when absent from the saved file.
        /// </summary>
        public bool OrderSoundNotify { get; set; }//下单提示音
        public bool TradeSoundNotify { get; set; }//成交通知

        #endregion

        #region 期权
        /// <summary>
        /// Defaults to false, so automatic open or close is off until the user turns it on.
        /// </summary>
        public bool AutoOpenClose { get; set; } = false;//是否自动开平 股票
            #endregion

        #region 股票
        /// <summary>
        /// Stock settlement confirmation; defaults to false when the saved data lacks it.
        /// </summary>
        public bool SecurityAutoComfirmSettlement { get; set; }//自动确认结算


        /// <summary>
        /// Defaults to false, so market-value ordering stays off until enabled.
        /// </summary>
        public bool MarketEquity { get; set; } = false;//股票市值页面下单可以计算支持股票标的
        #endregion

        #region 期权
        /// <summary>
        /// Option search lock; defaults to false when missing from the saved data.
        /// </summary>
        public bool SecuritySearchLock { get; set; }//期权一键锁定
            #endregion

        /// <summary>
        /// 设置-系统-智能交易状况显示在主界面最右边
        /// </summary>
        public int MainSmartTradeStatus { get; set; }//0:关闭详情 1:打开详情

        /// <summary>
        /// This flag covers the title bar; the settings panel has its own flag below, so the two
        /// can differ.
        /// </summary>
        public bool AutoStopTipShowTitleBar { get; set; }//期货智能交易更新止损止盈单状态提示-运行中是否一直显示(标题栏)
        /// <summary>
        /// Defaults to false unless it is set or loaded.
        /// </summary>
        public bool OverPriceTip { get; set; }//智能交易状况默认主动委托超价幅度提示
        /// <summary>
        /// When on, conditional orders are keyed by account, contract, lots, side and open or close
        /// flag, as the trailing note lists.
        /// </summary>
        public bool CondiOrderSigned { get; set; }//条件单签名模式(资金账号_合约代码_手数_买卖标识_开平标志)
        /// <summary>
        /// Defaults to false, so the smart trade window stays open after an order succeeds.
        /// </summary>
        public bool StopCloseWindowWhenInsertOrder { get; set; }//是否下单成功后关闭智能交易窗口        

        /// <summary>
        /// Settings panel counterpart of the title bar flag above; it is stored separately.
        /// </summary>
        public bool AutoStopTipShowSettingPage { get; set; } = false;//期货智能交易更新止损止盈单状态提示-运行中是否一直显示(设置面板)

        /// <summary>
        /// Futures red point flags default to false, while the option and combined red point flags
        /// further down default to true.
        /// </summary>
        public bool FuturesRedPointShow { get; set; }//期货合并委托红点
        public bool FuturesStopOrderRedPointShow { get; set; }//期货条件单红点

        /// <summary>
        /// 智能交易运行中是否显示角标
        /// </summary>
        public string SmartTradeRunningState { get; set; }

        /// <summary>
        /// 策略运行中是否显示角标
        /// </summary>
        public int StrategyRunningState { get; set; } = 0;

        /// <summary>
        /// 网格策略-停止时需要确认
        /// </summary>
        public bool GridStrategyStopNeedConfirm { get; set; }


        /// <summary>
        /// 网格策略-自动平仓
        /// </summary>
        public bool GridStrategyAutoClosePosition { get; set; } = false;

        /// <summary>
        /// 网格策略-方式
        /// </summary>
        public string GridStrategyCloseOrderType { get; set; }

        /// <summary>
        /// 网格策略-上次试算日期
        /// </summary>
        public string GridStrategyLastTestDate { get; set; }

        /// <summary>
        /// 网格策略-条件单显示开关
        /// </summary>
        public bool GridStrategyShowOrderLine { get; set; }

        /// <summary>
        /// 网格策略-持仓显示开关
        /// </summary>
        public bool GridStrategyShowPositionLine { get; set; }

        /// <summary>
        /// 期货自动合并下单
        /// </summary>
        public bool MergeOrder { get; set; }

        /// <summary>
        /// 关闭软件界面前最后一个品种
        /// </summary>
        public string LastSymbolBeforeExit { get; set; }


        /// <summary>
        /// 模拟交易服务器
        /// </summary>
        public string NewSimulateMath { get; set; }
        /// <summary>
        /// 期权价格查询锁定
        /// </summary>
        public bool StockOptionSecuritySearchLock { get; set; }


        /// <summary>
        /// 股票价格查询锁定
        /// </summary>
        public bool StockSecuritySearchLock { get; set; }



        #region 通用
        //声音提示设置
        /// <summary>
        /// 声音提示开启
        /// </summary>
        public bool SoundNotify { get; set; } = true;
        /// <summary>
        /// 提示音类型
        /// </summary>
        public string SoundType { get; set; } = "柔和";
        #endregion

        #region 通用设置
        /// <summary>
        /// 报单窗口位置跟随3.0
        /// </summary>
        public bool OrderWinPosition { get; set; } = true;
        /// <summary>
        /// 行情联动
        /// </summary>
        public bool LinkCode { get; set; } = true;

        /// <summary>
        /// 双击行情下单
        /// </summary>
        public bool DoubleCllickOp { get; set; } = true;
        /// <summary>
        /// 买卖盘双击自动换码
        /// </summary>
        public bool AutoSwitchCode { get; set; } = true;
        #endregion

        #region 期货
        /// <summary>
        /// 快捷键提示
        /// 9GrouPage
        /// </summary>
        public bool HotKeyTip { get; set; } = true;
        /// <summary>
        /// 下单成功弹窗
        /// 9GrouPage
        /// </summary>
        public bool SuccessWindowTip { get; set; } = true;
        /// <summary>
        /// 点击最大可开
        /// 下得报单窗口
        /// </summary>
        public bool ClickMaxNum { get; set; } = true;
        /// <summary>
        /// 自动清空报单信息
        /// </summary>
        public bool PlaceAnOrder { get; set; } = true;

        /// <summary>
        /// 新版通用配置-特殊配置-持仓拆解是否启用
        /// </summary>
        public bool PositionDissection { get; set; } = true;

        /// <summary>
        /// 新版大额拆分委托
        /// </summary>
        public bool BigOrderSplit { get; set; } = true;
        #endregion

        #region 期权
        /// <summary>
        /// 自动撤单
        /// </summary>
        public bool AutoCancelOrder { get; set; } = true;

        #endregion

        #region  股票
        /// <summary>
        /// 切换交易风险提示（两融/转换账户分对应链接）等
        /// </summary>
        public bool SwitchTradeWarn { get; set; } = true;

        #endregion

        /// <summary>
        /// 股票风险率
        /// </summary>
        public bool SecurityTipRiskRate { get; set; } = true;

        /// <summary>
        /// 股票风险率预警值
        /// </summary>
        public int SecurityRiskRateLimit { get; set; } = 70;

        /// <summary>
        /// 当前登录账号资金账号ID
        /// </summary>
        public string LoginAccountID { get; set; } = string.Empty;


        /// <summary>
        /// 智能交易协议类型
        /// </summary>
        public int SmartTradeAgreement { get; set; } = 1;

        /// <summary>
        /// 止损止盈价格默认止损策略
        /// </summary>
        public string StopLossWindowDefaultStopStrategy { get; set; } = "限价止损止盈";

        /// <summary>
        /// 期权合并委托红点
        /// </summary>
        public bool MergedOrderRedPointShow { get; set; } = true;

        /// <summary>
        /// 综合交易合并委托红点
        /// </summary>
        public bool GeneralMergeRedPointShow { get; set; } = true;

        /// <summary>
        /// 超价记录
        /// </summary>
        public List<VarietyPointRecord> OverPriceSet { get; set; } = new List<VarietyPointRecord>();

        /// <summary>
        /// 止损止盈记录
        /// </summary>
        public List<VarietyPointRecord> StopLossProfitPointSet { get; set; } = new List<VarietyPointRecord>();

        /// <summary>
        /// 默认手数记录
        /// </summary>
        public List<VarietyPointRecord> DefaultLotsPointSet { get; set; } = new List<VarietyPointRecord>();

        /// <summary>
        /// 熔断数据
        /// </summary>
        public string SMCert { get; set; } = string.Empty;
    }
}
