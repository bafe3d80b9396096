/*
 * Supplies the string keys under which trading settings are stored and looked up. Keys that never
 * vary are const or static readonly fields. Product-scoped keys are properties that rebuild their
 * string on every read by inserting the static CurrentProduct, so DefaultOrderPrice reads
 * "Basic-Future-DefaultOrderPrice" by default and "Basic-Option-DefaultOrderPrice" after
 * SetBasicSettingssProduct(ProductClass.Options). The Get* methods build some of the same keys for
 * an explicit ProductClass without touching CurrentProduct, and GetProductKey converts an already
 * built key between the Future and Option forms. Because CurrentProduct is shared static state,
 * set the product before reading product-scoped keys.
 */
using Flight.Base;
using Jalsavan.Sdk;

namespace Flight.Sdk
{
    /// <summary>
    /// 配置的类型，在这申明后使用
    /// 唯一key请定义在这下面
    /// </summary>
    public class ConfigureKeys
    {
        /// <summary>
        /// Static readonly fields such as this one are read at run time, so unlike the const keys
        /// they cannot appear in switch case labels or attribute arguments. The text after the
        /// "Basic-" prefix matches a property name in GeneralSettingConfig.
        /// </summary>
        public readonly static string OrderWinPosition = "Basic-OrderWinPosition";
        /// <summary>
        /// 启动时打开的窗口 (DefaultOpenType)
        /// </summary>
        public const string DefaultOpen = "SmallWindow-DefaultOpen";
        /// <summary>
        /// 小窗口不透明度
        /// </summary>
        public const string Opacity = "SmallWindow-Opacity";
        /// <summary>
        /// 声音提示
        /// </summary>
        public const string SoundNotify = "Basic-SoundNotify";
        /// <summary>
        /// 声音类型
        /// </summary>
        public const string SoundType = "Basic-SoundType";
        public readonly static string SuccessWindowTip = "Basic-SuccessWindowTip";
        /// <summary>
        /// //大单拆分，拆成多个订单提交。
        /// </summary>
        public const string BigOrderSplit = "Basic-BigOrderSplit";
        /// <summary>
        /// 合并下单，相同合约合并为一个订单提交服务器。
        /// </summary>
        public const string MergedOrder = "Basic-MergedOrder";
        /// <summary>
        /// These two keys, like several red-point and lock keys below, carry no section prefix such
        /// as "Basic-" and no product segment, so GetProductKey leaves them unchanged.
        /// </summary>
        public const string GeneralMergeRedPointShow = "GeneralMergeRedPointShow";
        public const string MergedOrderRedPointShow = "MergedOrderRedPointShow";
        /// <summary>
        /// 点击最大手数
        /// </summary>
        public readonly static string ClickMaxNum = "Basic-ClickMaxNum";
        /// <summary>
        /// 双击下单
        /// </summary>
        public readonly static string PlaceAnOrder = "Basic-PlaceAnOrder";
        /// <summary>
        /// 双击合约切换期权方向
        /// </summary>
        public readonly static string DoubleCllickOp = "Basic-DoubleCllickOp";
        /// <summary>
        /// This fixed key is shared by every product; it is not the per-product
        /// "DefaultLots-{product}-LotsType" key that LotsType and GetDefaultLots return.
        /// </summary>
        public const string DefaultLots = "DefaultLots-TypeLots";
        /// <summary>
        /// 持仓分析
        /// </summary>
        public readonly static string PositionDissection = "Basic-PositionDissection";
        /// <summary>
        /// 自动开平仓
        /// </summary>
        public readonly static string AutoOpenClose = "Basic-AutoOpenClose";
        /// <summary>
        /// 超价设置
        /// </summary>
        public const string OverPriceSet = "OverPrice-OverPriceSet";
        /// <summary>
        /// 自动取消
        /// </summary>
        public readonly static string AutoCancelOrder = "Basic-AutoCancelOrder";
        /// <summary>
        /// 自动确认结算结果
        /// </summary>
        public const string AutoComfirmSettlement = "Security-AutoComfirmSettlement";
        //风险设置提示
        public const string TipRiskRate = "Security-TipRiskRate";
        //平仓风险度
        public const string RiskRateLimit = "Security-RiskRateLimit";
        //切换交易提醒
        public static readonly string SwitchTradeWarn = "Basic-SwitchTradeWarn";

        /// <summary>
        /// 联动记忆
        /// </summary>
        public readonly static string LinkCode = "Basic-LinkCode";
        /// <summary>
        /// 最大止损止盈点位
        /// </summary>
        public const string StopLossProfitPointSet = "Stop-LossProfitPointSet";
        public const string StopLossProfitPoint_Market_Search = "Stop-LossProfitPointSet[@market='{0}']";
        public const string StopLossProfitPoint_Market_Variety_Search = "Stop-LossProfitPointSet[@market='{0}'][@kind='{1}']";
        /// <summary>
        /// 下单成功自动关闭下单窗口
        /// </summary>
        public const string StopCloseWindowWhenInsertOrder = "Stop-CloseWindowWhenInsertOrder";
        /// <summary>
        /// 新法模拟数学信号
        /// </summary>
        public const string NewSimulateMath = "SimulateMath-New";
        /// <summary>
        /// Product segment used by every product-scoped property below. It starts as "Future" and
        /// is changed by either SetBasicSettingssProduct overload or by the public setter. Keys
        /// read earlier keep the old segment, because each read builds a new string.
        /// </summary>
        public static string CurrentProduct { get; set; } = "Future";

        /// <summary>
        /// 最近交易的合约
        /// </summary>
        public static readonly string MarketEquity = "Basic-MarketEquity";

        /// <summary>
        /// 记住最后一次的期权标品合约
        /// </summary>
        public const string LastSymbolBeforeExit = "LastSymbol";

        /// <summary>
        /// 智选锁
        /// </summary>
        public const string SecuritySearchLock = "SecuritySearchLock";

        /// <summary>
        /// 期权智选锁
        /// </summary>
        public const string StockOptionSecuritySearchLock = "StockOptionSecuritySearchLock";

        /// <summary>
        /// 股票智选锁
        /// </summary>
        public const string StockSecuritySearchLock = "StockSecuritySearchLock";

        public const string AutoStopTipShowTitleBar = "AutoStopTipShowTitleBar";

        public const string AutoStopTipShowSettingPage = "AutoStopTipShowSettingPage";

        /// <summary>
        /// 专业资讯
        /// </summary>
        public const string FuturesRedPointShow = "FuturesRedPointShow";
        /// <summary>
        /// 行权新单红点
        /// </summary>
        public const string FuturesStopOrderRedPointShow = "FuturesStopOrderRedPointShow";
        /// <summary>
        /// 访问测试接
        /// </summary>
        public const string VisitTestApi = "VisitTestApi";
        public const string SMCert = "SMCert";
        /// <summary>
        /// Stores the name as given, without checking it. A name other than "Future" or "Option"
        /// yields keys that GetProductKey cannot convert, because it only looks for "-Future-" and
        /// "-Option-".
        /// </summary>
        public static void SetBasicSettingssProduct(string name)
        {
            CurrentProduct = name;
        }

        public static void SetBasicSettingssProduct(ProductClass product)
        {
            // Folds every value other than Options into Futures before the lookup, so this
            // overload only ever sets "Future" or "Option".
            product = product == ProductClass.Options ? ProductClass.Options : ProductClass.Futures;

            CurrentProduct = GetProductSettingsName(product);
        }

        /// <summary>
        /// Maps Futures to "Future" and Options to "Option". Any other value matches no case and
        /// returns CurrentProduct unchanged, so the Get* methods below then build keys for whatever
        /// product is current.
        /// </summary>
        private static string GetProductSettingsName(ProductClass product)
        {
            string name = CurrentProduct;
            switch (product)
            {
                case ProductClass.Futures:
                    name = "Future";
                    break;
                case ProductClass.Options:
                    name = "Option";
                    break;
            }

            return name;
        }

        /// <summary>
        /// Grid strategy keys are const and share one "Strategy-Grid-" prefix with no product
        /// segment. Several member names differ from their key text (StopNeedConfirm holds
        /// "Strategy-Grid-StopConfirm"), and lookups go by the text.
        /// </summary>
        public class Strategy
        {
            public class Grid
            {
                public const string StopNeedConfirm = "Strategy-Grid-StopConfirm";
                public const string AutoClosePosition = "Strategy-Grid-AutoClosePosition";
                public const string CloseOrderType = "Strategy-Grid-CloseOrderType";
                public const string LastTestDate = "Strategy-Grid-TestDate";
                public const string ShowOrderLine = "Strategy-Grid-OrderLine";
                public const string ShowPositionLine = "Strategy-Grid-PosLine";
            }
        }


        #region 基本设置
        /// <summary>
        /// 默认下单价格
        /// </summary>
        public static string DefaultCloseOrderPrice
        {
            get
            {
                // Recomputed on every read: with CurrentProduct "Option" this returns
                // "Basic-Option-DefaultCloseOrderPrice", so a value stored in a variable before a
                // product switch still names the old product.
                return string.Format("Basic-{0}-DefaultCloseOrderPrice", CurrentProduct);
            }
        }
        /// <summary>
        /// 默认开仓价格
        /// </summary>
        public static string DefaultOrderPrice
        {
            get
            {
                return string.Format("Basic-{0}-DefaultOrderPrice", CurrentProduct);
            }
        }
        /// <summary>
        /// 下单窗口价格形式一栏显示
        /// </summary>
        public static string PointPositionListNum
        {
            get
            {
                return string.Format("Basic-{0}-PointPositionListNum", CurrentProduct);
            }
        }
        /// <summary>
        /// 反手下单价格形式
        /// </summary>
        public static string BackhandOrderType
        {
            get
            {
                return string.Format("Basic-{0}-BackhandOrderType", CurrentProduct);
            }
        }

        /// <summary>
        /// 当天开当天平仓价格形式
        /// </summary>
        public static string RatioPingCang
        {
            get
            {
                return string.Format("Basic-{0}-RatioPingCang", CurrentProduct);
            }
        }

        /// <summary>
        /// 一键平仓
        /// </summary>
        public static string AccountClearOrderType
        {
            get
            {
                return string.Format("Basic-{0}-AccountClearOrderType", CurrentProduct);
            }
        }

        /// <summary>
        /// 套保下单默认价格
        /// </summary>
        public static string LockOrderType
        {
            get
            {
                return string.Format("Basic-{0}-LockOrderType", CurrentProduct);
            }
        }


        public static string FirstTypeList
        {
            get
            {
                return string.Format("Basic-{0}-FirstTypeList", CurrentProduct);
            }
        }

        /// <summary>
        /// 下单确认
        /// </summary>
        public static string OrderConfirm
        {
            get
            {
                // The key text uses "Order-Confirm" with a hyphen. GetProductKey still converts
                // it, because it only matches the "-Future-" or "-Option-" segment.
                return string.Format("Basic-{0}-Order-Confirm", CurrentProduct);
            }
        }

        /// <summary>
        /// 提高平仓速度
        /// </summary>
        public static string ThreeKeyDoubleClickFastClose
        {
            get
            {
                return string.Format("Basic-{0}-ThreeKey-DoubleClickFastClose", CurrentProduct);
            }
        }
        /// <summary>
        /// 反手确定
        /// </summary>
        public static string BackHandConfirm
        {
            get
            {
                return string.Format("Basic-{0}-BackHand-Confirm", CurrentProduct);
            }
        }

        /// <summary>
        /// 修改挂单价格
        /// </summary>
        public static string ModifyPriceConfirm
        {
            get
            {
                return string.Format("Basic-{0}-ModifyPrice-Confirm", CurrentProduct);
            }
        }

        /// <summary>
        /// 可平后确认
        /// </summary>
        public static string CloseAvailableConfirm
        {
            get
            {
                return string.Format("Basic-{0}-CloseAvailable-Confirm", CurrentProduct);
            }
        }
        #endregion
        #region 系数设置
        /// <summary>
        /// 是否使用资金比例
        /// </summary>
        public static string MoneyPercent
        {
            get
            {
                // Interpolated form of the same pattern; while CurrentProduct is "Future" this
                // equals GetMoneyPercent(ProductClass.Futures).
                return $"DefaultLots-{CurrentProduct}-MoneyPercent";
            }
        }
        /// <summary>
        /// 根据手数/资金比例调整下单方式
        /// </summary>
        public static string LotsType
        {
            get
            {
                 // Same key text that GetDefaultLots builds for a product, not the fixed
                 // DefaultLots key.
                 return $"DefaultLots-{CurrentProduct}-LotsType";
            }
        }

        /// <summary>
        /// 加减手数固定手数
        /// </summary>
        public static string LotsMultiple
        {
            get
            {
                  return $"DefaultLots-{CurrentProduct}-LotsMultiple";
            }
        }
        /// <summary>
        /// 快捷下单比例
        /// </summary>
        public static string LotsPercent
        {
            get
            {
                return $"DefaultLots-{CurrentProduct}-LotsPercent";
            }
        }
        /// <summary>
        /// 默认全局手数
        /// </summary>
        public static string DefaultLotsGlobalPoint
        {
            get
            {
                // Ends in "-Global-Point", an extra hyphenated part; StopGlobalPoint uses the same
                // ending under the "Stop-" prefix.
                return $"DefaultLots-{CurrentProduct}-Global-Point";
            }
        }
        #endregion
        #region 超价设置
        /// <summary>
        /// 基准价
        /// </summary>
        public static string BasicPrice
        {
            get
            {
                // Base-price key for the over-price section; its suffix matches BasicPrice in
                // StockOptionOverPriceSettingConfig.
                return $"OverPrice-{CurrentProduct}-BasicPrice";
            }
        }
        #endregion
        #region 自动追价
        /// <summary>
        /// 追价触发条件
        /// </summary>
        public static string FollowPriceTriggeringConditions
        {
            get
            {
                // The price-chasing keys use the "FollowPrice-" prefix, and their suffixes match
                // property names in StockOptionFollowPriceSetting.
                return $"FollowPrice-{CurrentProduct}-FollowPriceTriggeringConditions";
            }
        }
        /// <summary>
        /// 追价类型
        /// </summary>
        public static string FollowingPrice
        {
            get
            {
                return $"FollowPrice-{CurrentProduct}-FollowingPrice";
            }
        }
        /// <summary>
        /// 终止追价步骤
        /// </summary>
        public static string StopFollowPriceStep
        {
            get
            {
                return $"FollowPrice-{CurrentProduct}-StopFollowPriceStep";
            }
        }
        #endregion

        #region 条件单
        /// <summary>
        /// 默认下单价格
        /// </summary>
        public static string CondiDefaultOrderType
        {
            get
            {
                // Condition-order keys use the shorter "Condi-" prefix followed by the product
                // segment.
                return $"Condi-{CurrentProduct}-DefaultOrderType";
            }
        }

        /// <summary>
        /// 默认有效时间
        /// </summary>
        public static string CondiExpire
        {
            get
            {
                return $"Condi-{CurrentProduct}-Expire";
            }
        }
        /// <summary>
        /// 默认价格上限
        /// </summary>
        public static string CondiPriceLimit
        {
            get
            {
                return $"Condi-{CurrentProduct}-PriceLimit";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        public static string CondiOrderSigned
        {
            get
            {
                // Returns the same text for every product, so unlike its neighbours in this region
                // it is shared by futures and options.
                return "CondiOrderSigned";
            }
        }
        #endregion


        #region 智能止损止盈

        /// <summary>
        /// 下单后自动挂止损止盈
        /// </summary>
        public static string StopAutoWhenOpen
        {
            get
            {
                // Smart stop keys are product-scoped under the "Stop-" prefix, unlike the fixed
                // "Stop-" constants near the top such as StopLossProfitPointSet.
                return $"Stop-{CurrentProduct}-AutoWhenOpen";
            }
        }
        /// <summary>
        /// 策略
        /// </summary>
        public static string AutoStopDefaultStrategy
        {
            get
            {
                return $"Stop-{CurrentProduct}-DefaultStrategy";
            }
        }
        /// <summary>
        /// 基准价
        /// </summary>
        public static string StopBasePrice
        {
            get
            {
                return $"Stop-{CurrentProduct}-BasePrice";
            }
        }
        /// <summary>
        /// 价格不符时有效次数
        /// </summary>
        public static string StopValidCount
        {
            get
            {
                return $"Stop-{CurrentProduct}-ValidCount";
            }
        }
        /// <summary>
        /// 止损价类型
        /// </summary>
        public static string StopOrderPriceType
        {
            get
            {
                return $"Stop-{CurrentProduct}-OrderPriceType";
            }
        }
        /// <summary>
        /// 止盈价类型
        /// </summary>
        public static string StopProfitPriceType
        {
            get
            {
                // Reuses the stop-loss key text with a "-Profit" suffix, so StopOrderPriceType and
                // StopProfitPriceType differ only in that ending.
                return $"Stop-{CurrentProduct}-OrderPriceType-Profit";
            }
        }
        public static string StopGlobalPoint
        {
            get
            {
                return $"Stop-{CurrentProduct}-Global-Point";
            }
        }


        /// <summary>
        /// These expression-bodied properties behave like the getters above: each read formats
        /// CurrentProduct afresh.
        /// </summary>
        public static string DragCostStop => $"Stop-{CurrentProduct}-DragCostStop";

        public static string ShowCreateStopWin => $"Stop-{CurrentProduct}-ShowCreateStopWin";

        public static string ShowMotifyStopWin => $"Stop-{CurrentProduct}-ShowMotifyStopWin";


        #endregion


        /// <summary>
        /// Builds the key for an explicit product without changing CurrentProduct. For Futures or
        /// Options it matches MoneyPercent after SetBasicSettingssProduct(product). For any other
        /// value the two differ: with CurrentProduct "Option", SetBasicSettingssProduct would
        /// switch to "Future", while this returns "DefaultLots-Option-MoneyPercent".
        /// </summary>
        public static string GetMoneyPercent(ProductClass product)
        {
            string name = GetProductSettingsName(product);

            return $"DefaultLots-{name}-MoneyPercent";
        }

        public static string GetLotsMultiple(ProductClass product)
        {
            string name = GetProductSettingsName(product);

            return $"DefaultLots-{name}-LotsMultiple";
        }

        public static string GetLotsPercent(ProductClass product)
        {
            string name = GetProductSettingsName(product);
            return $"DefaultLots-{name}-LotsPercent";
        }

        public static string GetDefaultOrderPrice(ProductClass product)
        {
            string name = GetProductSettingsName(product);
            return $"Basic-{name}-DefaultOrderPrice";
        }

        /// <summary>
        /// Despite the name, this returns the per-product LotsType key, such as
        /// "DefaultLots-Future-LotsType" for Futures, not the fixed DefaultLots constant.
        /// </summary>
        public static string GetDefaultLots(ProductClass product)
        {
            string name = GetProductSettingsName(product);
            return $"DefaultLots-{name}-LotsType";
        }
    }

    /// <summary>
    /// 配置扩展
    /// </summary>
    public static class ConfigureKeysExtension
    {
        /// <summary>
        /// Swaps the product segment of an existing key: "Basic-Option-DefaultOrderPrice" with
        /// Futures becomes "Basic-Future-DefaultOrderPrice". Replace changes every occurrence, and
        /// keys already in the target form or without a segment come back unchanged. Any product
        /// other than Futures or Options returns the key as is. A null key throws
        /// NullReferenceException on the Replace call when the product is Futures or Options.
        /// </summary>
        public static string GetProductKey(this string key, ProductClass product)
        {
            if (product == ProductClass.Futures)
            {
               return key.Replace("-Option-", "-Future-");
            }
            else if (product == ProductClass.Options)
            {
                return key.Replace("-Future-", "-Option-");
            }
            return key;
        }
    }
}
