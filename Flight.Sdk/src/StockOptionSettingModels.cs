/*
 * Defines the stock-option settings tree with built-in defaults. StockOptionConfig holds one
 * section object per settings area, and each section sets its own starting values, so a newly
 * constructed config is fully populated. Many property names match the suffixes of keys in
 * ConfigureKeys, such as OrderConfirm, DefaultOrderPrice, LotsPercent, FollowingPrice and
 * TipRiskRate. Values are a mix of bools, integer selections and strings.
 */
using System.Collections.Generic;

namespace Flight.Sdk
{
    /// <summary>
    /// Every section property starts as a new instance, so sections are non-null after construction
    /// unless a setter assigns null.
    /// </summary>
    public class StockOptionConfig
    {
        /// <summary>
        /// 常规设置
        /// </summary>
        public GeneralSettingConfig GeneralSetting { get; set; } = new GeneralSettingConfig();

        /// <summary>
        /// 基本设置
        /// </summary>
        public StockOptionBasicSettingConfig StockOptionBasicSetting { get; set; } = new StockOptionBasicSettingConfig();

        /// <summary>
        /// 默认手数
        /// </summary>
        public StockOptionDefalutLotsSettingConfig StockOptionDefaultLotsSettingConfig { get; set; } = new StockOptionDefalutLotsSettingConfig();
        /// <summary>
        /// 超价设置
        /// </summary>
        public StockOptionOverPriceSettingConfig StockOptionOverPriceSettingConfig { get; set; } = new StockOptionOverPriceSettingConfig();
        /// <summary>
        /// 自动追价设置
        /// </summary>
        public StockOptionFollowPriceSetting StockOptionFollowPriceSetting { get; set; } = new StockOptionFollowPriceSetting();
        /// <summary>
        /// 股票
        /// </summary>
        public StockSettingConfig StockSettingConfig { get; set; } = new StockSettingConfig();

        /// <summary>
        /// 智能风控
        /// </summary>
        public TradeSecuritySetting TradeSecuritySetting { get; set; } = new TradeSecuritySetting();
    }

    /// <summary>
    /// All flags start true, and SoundType starts as a fixed text value rather than a code.
    /// </summary>
    public class GeneralSettingConfig
    {
        public bool SoundNotify { get; set; } = true;
        public string SoundType { get; set; } = "明亮";
        public bool ClickMaxNum { get; set; } = true;
        public bool DoubleCllickOp { get; set; } = true;
        public bool SuccessWindowTip { get; set; } = true;
        public bool OrderWinPosition { get; set; } = true;
        public bool PlaceAnOrder { get; set; } = true;
        public bool PositionDissection { get; set; } = true;
        public bool LinkCode { get; set; } = true;
    }

    public class StockOptionBasicSettingConfig
    {
        public bool OrderConfirm { get; set; } = true;
        public bool CloseAvailableConfirm { get; set; } = true;
        public bool BackHandConfirm { get; set; } = true;
        public bool ModifyPriceConfirm { get; set; } = true;
        public bool ThreeKeyDoubleClickFastClose { get; set; } = true;
        /// <summary>
        /// 默认平仓价格
        /// </summary>
        public int DefaultCloseOrderPrice { get; set; } = 1;
        /// <summary>
        /// 默认开仓价格
        /// </summary>
        public int DefaultOrderPrice { get; set; } = 5;
        /// <summary>
        /// 反手价格形式
        /// </summary>
        public int BackhandOrderType { get; set; } = 1;
        /// <summary>
        /// 合约界面一栏显示
        /// </summary>
        public int PointPositionListNum { get; set; }
        /// <summary>
        /// These integer selections start at 1, while PointPositionListNum has no initializer and
        /// so starts at 0.
        /// </summary>
        public int RatioPingCang { get; set; } = 1;
        public int AccountClearOrderType { get; set; } = 1;
        public int LockOrderType { get; set; } = 1;
        public int CoverLockPrice { get; set; } = 1;
    }

    /// <summary>
    /// Stock-side counterpart with fewer options. Automatic stock login starts off, and the default
    /// order quantity starts at 100 rather than 1.
    /// </summary>
    public class StockSettingConfig
    {
        public bool AutoLoginStock { get; set; } = false;

        public bool OrderConfirm { get; set; } = true;
        public bool CloseAvailableConfirm { get; set; } = true;
        public bool ModifyPriceConfirm { get; set; } = true;
        public bool ThreeKeyDoubleClickFastClose { get; set; } = true;
        public int DefaultCloseOrderPrice { get; set; } = 1;
        public int DefaultOrderPrice { get; set; } = 1;
        public int AccountClearOrderType { get; set; } = 1;
        public int DefaultOrderVolumn { get; set; } = 100;
    }

    /// <summary>
    /// DefalutLotsType and LotsType are separate properties that both start at 0. LotsPercent and
    /// LotsMultiple hold pipe-separated lists, so "30|50|80|100" stands for four percentages.
    /// DicMarketVarietyPoint maps string keys to string values and starts empty.
    /// </summary>
    public class StockOptionDefalutLotsSettingConfig
    {
        /// <summary>
        /// 默认下单方式
        /// </summary>
        public int DefalutLotsType { get; set; }
        /// <summary>
        /// 默认手数
        /// </summary>
        public int DefaultLotsGlobalPoint { get; set; } = 1;

        /// <summary>
        /// 分品种手数
        /// </summary>
        public Dictionary<string, string> DicMarketVarietyPoint { get; set; } = new Dictionary<string, string>();


        /// <summary>
        /// This name matches the suffix of the ConfigureKeys.LotsType key; DefalutLotsType does
        /// not.
        /// </summary>
        public int LotsType { get; set; }

        /// <summary>
        /// 比例
        /// </summary>
        public int MoneyPercent { get; set; } = 5;

        /// <summary>
        /// 快捷加减手下单设置
        /// </summary>
        public string LotsPercent { get; set; } = "30|50|80|100";

        /// <summary>
        /// 快捷加减手下单设置
        /// </summary>
        public string LotsMultiple { get; set; } = "1|2|3|5";
    }
    /// <summary>
    /// 超价
    /// </summary>
    public class StockOptionOverPriceSettingConfig
    {
        /// <summary>
        /// BuyOver and SellOver have no initializer and start null, unlike every other string in
        /// this file, which starts non-null.
        /// </summary>
        public string BuyOver { get; set; }
        public string SellOver { get; set; }
        /// <summary>
        /// 基准价
        /// </summary>
        public string BasicPrice { get; set; } = "对手价";
        /// <summary>
        /// 点击合约的超价设置
        /// </summary>
        public List<OverPrice> OverPriceList { get; set; } = new List<OverPrice>();
    }

    /// <summary>
    /// 自动追价
    /// </summary>
    public class StockOptionFollowPriceSetting
    {
        /// <summary>
        /// 追价触发条件
        /// </summary>
        public string FollowPriceTriggeringConditions { get; set; } = "3";
        /// <summary>
        /// 追价类型
        /// </summary>
        public string FollowingPrice { get; set; } = "阶梯追价";
        /// <summary>
        /// 终止追价步骤
        /// </summary>
        public string StopFollowPriceStep { get; set; } = "不终止";
    }

    /// <summary>
    /// Holds a flag and numbers as text: "true", "70" and "false" are strings, so readers must
    /// parse them. The property names match the "Security-" keys in ConfigureKeys.
    /// </summary>
    public class TradeSecuritySetting
    {
        /// <summary>
        /// 风险度等级提醒
        /// </summary>
        public string TipRiskRate { get; set; } = "true";
        /// <summary>
        /// 客户风险控制(输入框)
        /// </summary>
        public string RiskRateLimit { get; set; } = "70";
        /// <summary>
        /// 自动确认结算
        /// </summary>
        public string AutoComfirmSettlement { get; set; } = "false";
    }
}
