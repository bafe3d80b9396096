/*
 * Holds the order settings that are written to and read from a JSON file and handed to change
 * callbacks. Each property initializer below is a default value, so a newly constructed instance
 * is the complete default configuration that the manager returns when no file exists and on reset.
 * The two risk-handling objects and the tick list are created by initializers, so a freshly
 * constructed instance never has them null.
 */
using Flight.Base;
using Flight.Sdk;
using System.Collections.Generic;

namespace Flight.Sdk
{
    /// <summary>
    /// 下单设置（实际传输实体）
    /// </summary>
    public class DiyArbitrageSettingConfig
    {
        /// <summary>
        /// Defaults here: OrderConfirm, DoubleClickConfirm, LinkCode and AutoOpenClose start true,
        /// OrderWidgetShowIndependently and TraditionalOpenClose start false.
        /// </summary>
        public bool OrderConfirm { get; set; } = true;

        public bool DoubleClickConfirm { get; set; } = true;

        public bool LinkCode { get; set; } = true;

        public bool OrderWidgetShowIndependently { get; set; }

        public bool AutoOpenClose { get; set; } = true;

        public bool TraditionalOpenClose { get; set; }

        /// <summary>
        /// 默认触发类型报单类型
        /// </summary>
        public OrderType DefaultTriggerOrderType { get; set; } = OrderType.CPT;
        /// <summary>
        /// 单腿清理类型 ------cancel or clean single leg
        /// </summary>
        public OrderType CleanOrderType { get; set; } = OrderType.CPT;

        /// <summary>
        /// 双击关仓报单类型
        /// </summary>
        public OrderType DoubleClickCloseOrderType { get; set; } = OrderType.CPT;

        /// <summary>
        /// 最大追单次数
        /// </summary>
        public int MaxFollowCount { get; set; } = 10;

        /// <summary>
        /// 报单后多少秒新行情不来追单
        /// </summary>
        public int KeepFollowSeconds { get; set; } = 3;

        /// <summary>
        /// 追单tick数
        /// </summary>
        public int FollowTickAmount { get; set; } = 1;

        /// <summary>
        /// 主动腿挂单风险处理
        /// </summary>
        public InitiativeLegRiskAttach InitiativeRiskAttach { get; set; } = new()
        {
            IsOpen = false,
            WaitForCancelSeconds = 30
        };

        /// <summary>
        /// 被动腿挂单风险处理
        /// </summary>
        public UnInitiativeLegRiskAttach UnInitiativeRiskAttach { get; set; } = new()
        {
            OrderNotFilledSeconds = 0,
            TickOffset = 0,
            RiskAttachType = UnInitiativeLegRiskAttachType.None
        };

        /// <summary>
        /// 追单tick集合
        /// </summary>
        public List<ContractTickOffset> TickOffsetList { get; set; } = new List<ContractTickOffset>();
    }

    /// <summary>
    /// Settings for the initiative leg; the configuration's default has IsOpen false and
    /// WaitForCancelSeconds 30.
    /// </summary>
    public class InitiativeLegRiskAttach
    {
        /// <summary>
        /// 主动腿挂单风险处理开关
        /// </summary>
        public bool IsOpen { get; set; }

        /// <summary>
        /// 主动腿挂单风险处理时间设置
        /// </summary>
        public int WaitForCancelSeconds { get; set; }

    }

    /// <summary>
    /// Settings for the uninitiative leg; the configuration's default has RiskAttachType None with
    /// OrderNotFilledSeconds and TickOffset both 0.
    /// </summary>
    public class UnInitiativeLegRiskAttach
    {
        /// <summary>
        /// 被动腿挂单风险类型
        /// </summary>
        public UnInitiativeLegRiskAttachType RiskAttachType { get; set; }
        /// <summary>
        /// 被动腿挂单风险时间设置
        /// </summary>
        public int OrderNotFilledSeconds { get; set; }

        /// <summary>
        /// 被动腿挂单风险执行价格设置
        /// </summary>
        public int TickOffset { get; set; }

    }

    /// <summary>
    /// One entry of TickOffsetList, pairing a contract code and name with an integer offset; the
    /// list starts empty.
    /// </summary>
    public class ContractTickOffset
    {
        public string ContractCode { get; set; }

        public string Name { get; set; }

        public int Offset { get; set; }
    }
}
