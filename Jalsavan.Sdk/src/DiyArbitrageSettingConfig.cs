/*
 * Groups the arbitrage trading options, such as order confirmation, order types, follow-order
 * limits, per-contract tick offsets and the risk hedging settings for the initiative and
 * non-initiative legs. The property initializers supply default values whenever an instance is
 * built with its constructor.
 */
using Flight.Base;
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
	public class DiyArbitrageSettingConfig
	{
		public bool OrderConfirm { get; set; } = true;

		public bool DoubleClickConfirm { get; set; } = true;

		public bool LinkCode { get; set; } = true;

		public bool AutoOpenClose { get; set; } = true;

		/// <summary>
		/// Both order types start as market orders.
		/// </summary>
		public OrderType DefaultTriggerOrderType { get; set; } = OrderType.MKT;

		public OrderType CleanOrderType { get; set; } = OrderType.MKT;

		/// <summary>
		/// Default follow behaviour: at most 10 follows, kept for 3 seconds, moving 1 tick each
		/// time.
		/// </summary>
		public int MaxFollowCount { get; set; } = 10;

		public int KeepFollowSeconds { get; set; } = 3;

		public int FollowTickAmount { get; set; } = 1;

		/// <summary>
		/// Hedging on the initiative leg starts switched off, with a 30-second wait before
		/// cancelling.
		/// </summary>
		public InitiativeLegRiskAttach InitiativeRiskAttach { get; set; } = new InitiativeLegRiskAttach() { IsOpen = false, WaitForCancelSeconds = 30 };

		/// <summary>
		/// Starts with no risk attach type and zero seconds and zero tick offset, so hedging on the
		/// non-initiative leg does nothing by default.
		/// </summary>
		public UnInitiativeLegRiskAttach UnInitiativeRiskAttach { get; set; } = new UnInitiativeLegRiskAttach() { OrderNotFilledSeconds = 0, TickOffset = 0, RiskAttachType = UnInitiativeLegRiskAttachType.None };

		/// <summary>
		/// Initialized to an empty list, so code can iterate or add to it without checking for
		/// null.
		/// </summary>
		public List<ContractTickOffset> TickOffsetList { get; set; } = new List<ContractTickOffset>();

		/// <summary>
		/// 独立下单模式
		/// true: 独立模式
		/// false: 跟随模式
		/// </summary>
		public bool OrderWidgetShowIndependently { get; set; }
	}

	/// <summary>
	/// 主动腿风险对冲
	/// </summary>
	public class InitiativeLegRiskAttach
	{
		/// <summary>
		/// 是否开启主动腿风险对冲
		/// </summary>
		public bool IsOpen { get; set; }

		/// <summary>
		/// 成交后等待撤单时间
		/// </summary>
		public int WaitForCancelSeconds { get; set; }
	}

	/// <summary>
	/// 被动腿风险对冲
	/// </summary>
	public class UnInitiativeLegRiskAttach
	{
		/// <summary>
		/// Chooses how the non-initiative leg is hedged; the default is None.
		/// </summary>
		public UnInitiativeLegRiskAttachType RiskAttachType { get; set; }

		/// <summary>
		/// 主动腿成交后，被动腿多少秒未成交
		/// </summary>
		public int OrderNotFilledSeconds { get; set; }

		/// <summary>
		/// 对价偏移Tick数量
		/// </summary>
		public int TickOffset { get; set; }
	}

	public class ContractTickOffset
	{
		/// <summary>
		/// 合约代码
		/// </summary>
		public string ContractCode { get; set; }

		/// <summary>
		/// Tick offset for the contract named by ContractCode.
		/// </summary>
		public int Offset { get; set; }
	}
}
