using System.Collections.Generic;
using Flight.Base;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// Request to create a spread contract; PrefixExpression uses the comma-separated form from
    /// GetPrefixRequestArg.
    /// </summary>
    public class AddArbitrageContractArg
    {
        /// <summary>
        /// 组合合关系
        /// </summary>
        public string PrefixExpression { get; set; }

        /// <summary>
        /// 组合合约名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 组合合约价格小数位
        /// </summary>
        public uint Digits { get; set; }

        /// <summary>
        /// 交易策略
        /// </summary>
        public ArbitrageTradeStrategy Strategy { get; set; }

        /// <summary>
        /// 策略为主动时，本腿为主动腿,买卖方向策略为主动时，下单价格
        /// </summary>

        public DiyLeg InitiativeLeg { get; set; }

        /// <summary>
        /// 所有单的默认下单模式
        /// </summary>
        public OrderType AllOrderType { get; set; } = OrderType.LMT;

        /// <summary>
        /// 主动单的下单模式
        /// </summary>
        public OrderType InitiativeOrderType { get; set; } = OrderType.LMT;

        /// <summary>
        /// 服务端工作模式（主动里跟踪和瞬间成交，被动里撤单重报）
        /// </summary>
        public InitiativeFollowType InitiativeFollowType { get; set; }

        /// <summary>
        /// 被动单默认下单模式
        /// </summary>
        public UnInitiativeFollowType UnInitiativeFollowType { get; set; }

        /// <summary>
        /// 每次成交后，保证连续成交跟踪多一个价格变化
        /// </summary>
        public int FollowTickAmount { get; set; } = 1;

        /// <summary>
        /// 最大跟踪次数
        /// </summary>
        public int FollowCount { get; set; } = 10;

        /// <summary>
        /// 套利风控是否启用
        /// </summary>
        public bool IsRiskManagementOpen { get; set; }

        /// <summary>
        ///  各腿下单参数
        /// </summary>
        public List<DiyArbitrageLegArg> SendOrderArgList { get; set; }
    }
}
