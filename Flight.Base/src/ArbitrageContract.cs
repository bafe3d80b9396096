/*
 * Describes one arbitrage contract: its identity fields, the order and follow settings for its
 * legs, and a list of per-leg order arguments. CopyTradeArgs moves the trade settings from another
 * contract onto this one but keeps this contract's identity, and it builds new leg objects so the
 * two contracts hold no leg instance in common. GetOrderedList picks and orders the legs to query
 * quotes for. Equals, GetHashCode, == and != all depend on Code alone, so two instances with the
 * same Code count as the same contract.
 */
using System.Collections.Generic;
using System.Linq;

namespace Flight.Base
{
    public class ArbitrageContract
    {
        /// <summary>
        /// 套利合约名字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 套利合约代码 交换码$数量
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 详情  以 / 分隔 第一条腿 /  第二条腿 / 第三条腿
        /// </summary>
        public string Detail { get; set; }
        /// <summary>
        ///创建时间 
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 小数位数
        /// </summary>
        public uint Digits { get; set; }

        /// <summary>
        /// 套利策略类型
        /// </summary>
        public ArbitrageTradeStrategy TradeStrategy { get; set; }

        /// <summary>
        /// 套利合约全部主动腿的下单方式
        /// </summary>
        public OrderType AllOrderType { get; set; } = OrderType.CPT;

        /// <summary>
        /// 主动腿
        /// </summary>
        public DiyLeg InitiativeLeg { get; set; }

        /// <summary>
        /// 套利合约主动腿的下单方式
        /// </summary>
        public OrderType InitiativeOrderType { get; set; } = OrderType.CPT;

        /// <summary>
        /// 主动腿的跟随类型
        /// </summary>
        public InitiativeFollowType InitiativeFollowType { get; set; }

        /// <summary>
        /// 被动腿的跟随类型
        /// </summary>
        public UnInitiativeFollowType UnInitiativeFollowType { get; set; }

        /// <summary>
        /// 主动腿跳动次数
        /// </summary>
        public int FollowTickAmount { get; set; } = 1;

        /// <summary>
        /// 主动腿跟随次数 
        /// </summary>
        public int FollowCount { get; set; } = 10;

        /// <summary>
        /// 套利风控是否启用
        /// </summary>
        public bool IsRiskManagementOpen { get; set; }

        /// <summary>
        /// 发单参数列表详细信息每个元素代表每条腿的发单参数
        /// </summary>
        public List<DiyArbitrageLegArg> SendOrderArgList { get; set; }

        /// <summary>
        /// Name, Code, Detail, CreateTime and Digits are left untouched, so the target keeps its
        /// identity and takes only the source's trade settings; a null source changes nothing.
        /// </summary>
        public void CopyTradeArgs(ArbitrageContract srcContract)
        {
            if (srcContract == null)
            {
                return;
            }
            TradeStrategy = srcContract.TradeStrategy;
            AllOrderType = srcContract.AllOrderType;
            // When the source has no initiative leg, the current one is kept, not cleared; only
            // MarketStr and CodeStr are copied, so DisplayStr is not carried over.
            if (srcContract.InitiativeLeg != null)
            {
                InitiativeLeg = new DiyLeg
                {
                    MarketStr = srcContract.InitiativeLeg.MarketStr,
                    CodeStr = srcContract.InitiativeLeg.CodeStr
                };
            }
            InitiativeOrderType = srcContract.InitiativeOrderType;
            InitiativeFollowType = srcContract.InitiativeFollowType;
            UnInitiativeFollowType = srcContract.UnInitiativeFollowType;
            IsRiskManagementOpen = srcContract.IsRiskManagementOpen;
            FollowTickAmount = srcContract.FollowTickAmount;
            FollowCount = srcContract.FollowCount;
            // The list is replaced only when the source has at least one entry; a null or empty
            // source list leaves this contract's current list as it is.
            if (srcContract.SendOrderArgList != null && srcContract.SendOrderArgList.Any())
            {
                SendOrderArgList = new List<DiyArbitrageLegArg>();
                foreach (var srcLeg in srcContract.SendOrderArgList)
                {
                    // Entries that are null or have no Leg are dropped, so three source entries
                    // with one null Leg give a copy of two.
                    if (srcLeg?.Leg == null)
                    {
                        continue;
                    }
                    // Each entry gets its own new DiyLeg, so a later edit to a leg on one contract
                    // does not show up on the other.
                    var leg = new DiyArbitrageLegArg
                    {
                        Leg = new DiyLeg(srcLeg.Leg.MarketStr, srcLeg.Leg.CodeStr),
                        OrderSide = srcLeg.OrderSide,
                        Quantity = srcLeg.Quantity,
                        HedgeFlag = srcLeg.HedgeFlag,
                        OrderCommand = srcLeg.OrderCommand,
                        IsCalculate = srcLeg.IsCalculate,
                        IsInitiative = srcLeg.IsInitiative,
                    };
                    SendOrderArgList.Add(leg);
                }
            }
        }

        /// <summary>
        /// 获取排序之后的合约列表，方便送服务端查询行情
        /// </summary>
        /// <returns></returns>
        public List<DiyArbitrageLegArg> GetOrderedList()
        {
            if (SendOrderArgList != null)
            {
                // Formula legs (IsCalculate true) are left out, and because true sorts above false
                // in a descending order the initiative leg comes first; LINQ ordering is stable,
                // so the other legs keep their list order. Example: [A passive, B initiative, C
                // formula] gives [B, A].
                return SendOrderArgList.FindAll(r => r.IsCalculate == false).OrderByDescending(r => r.IsInitiative).ToList();
            }
            return new List<DiyArbitrageLegArg>();
        }
        /// <summary>
        /// 检查数据
        /// </summary>
        public bool IsBad()
        {
            return string.IsNullOrEmpty(Name)
                || string.IsNullOrEmpty(Code)
                || string.IsNullOrEmpty(Detail);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var mcontract = obj as ArbitrageContract;
            if (mcontract == null)
            {
                return false;
            }
            // Only Code is compared, so two contracts with different names but the same Code are
            // equal.
            return Code == mcontract.Code;
        }

        public override int GetHashCode()
        {
            return Code.GetHashCode();
        }

        public static bool operator ==(ArbitrageContract lhs, ArbitrageContract rhs)
        {
            // Casting to object compares references without calling this operator again, which
            // would recurse; the same instance or two nulls count as equal, and a single null does
            // not.
            if ((object)lhs == (object)rhs)
            {
                return true;
            }

            if (((object)lhs == null) || ((object)rhs == null))
            {
                return false;
            }

            return lhs.Code == rhs.Code;
        }

        public static bool operator !=(ArbitrageContract lhs, ArbitrageContract rhs)
        {
            return !(lhs == rhs);
        }
    }
}
