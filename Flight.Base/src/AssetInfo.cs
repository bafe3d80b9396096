/*
 * Holds one account's funds in one currency for protobuf messages: balances, deposits and
 * withdrawals, margin, frozen amounts, commission, profit, mortgage and option values, and the
 * broker account they belong to.
 */
namespace Flight.Base
{
    /// <summary>
    /// 资金信息
    /// </summary>
    [ProtoBuf.ProtoContract(ImplicitFields = ProtoBuf.ImplicitFields.AllPublic)]
    public class AssetInfo
    {
        /// <summary>
        /// With ImplicitFields.AllPublic, protobuf-net numbers public members in name order, so
        /// adding or renaming one shifts the field numbers other peers expect.
        /// </summary>
        public string AccountID { get; set; }

        /// <summary>
        /// Currency's zero value is RMB, so an unset currency reads as RMB.
        /// </summary>
        public Currency Currency { get; set; }

        /// <summary>
        /// 上日结存
        /// </summary>
        public double PreBalance { get; set; }

        /// <summary>
        /// 入金
        /// </summary>
        public double InBalance { get; set; }

        /// <summary>
        /// 出金
        /// </summary>
        public double OutBalance { get; set; }

        /// <summary>
        /// 动态权益
        /// </summary>
        public double CurrentBalance { get; set; }

        public double Available { get; set; }

        /// <summary>
        /// 可取资金
        /// </summary>
        public double Withdraw { get; set; }

        public double Margin { get; set; }

        public double FrozenBalance { get; set; }

        public double FrozenMargin { get; set; }

        public double FrozenCommission { get; set; }

        public double Commission { get; set; }

        /// <summary>
        /// 平仓盈亏
        /// </summary>
        public double CloseProfit { get; set; }

        /// <summary>
        /// 持仓盈亏
        /// </summary>
        public double DropIncome { get; set; }

        /// <summary>
        /// 权利金
        /// </summary>
        public double Premium { get; set; }

        public double MortgageableFund { get; set; }

        public double MortgageAvailable { get; set; }

        public double MortgageIn { get; set; }

        public double MortgageOut { get; set; }

        /// <summary>
        /// 期权市值
        /// </summary>
        public double OptionBalance { get; set; }

        /// <summary>
        /// 资产总值
        /// </summary>
        public double MarketValue { get; set; }

        /// <summary>
        /// The account these figures belong to; as a public member it is serialized with them.
        /// </summary>
        public BrokerAccount BrokerAccount { get; set; }
    }
}
