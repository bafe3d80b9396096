/*
 * Protobuf contract for one futures position, plus a static check that tells whether two position
 * lists describe the same holdings. The check ignores list order and floating profit, so a refresh
 * that only changes ProfitFloat counts as unchanged.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// 期货持仓
    /// </summary>
    [ProtoContract]
    public class FuturePosition
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        [ProtoMember(1)]
        public string Code { get; set; }

        /// <summary>
        /// 交易所
        /// </summary>
        [ProtoMember(2)]
        public string Market { get; set; }

        /// <summary>
        /// 持仓数量
        /// </summary>
        [ProtoMember(3)]
        public double Volumn { get; set; }

        /// <summary>
        /// 多空
        /// </summary>
        [ProtoMember(4)]
        public string PosSide { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        [ProtoMember(5)]
        public double Cost { get; set; }

        /// <summary>
        /// 浮动盈亏
        /// </summary>
        [ProtoMember(6)]
        public double ProfitFloat { get; set; }

        /// <summary>
        /// 是否模拟持仓
        /// </summary>
        [ProtoMember(7)]
        public bool IsMoNi { get; set; }

        /// <summary>
        /// 是否使用结算价
        /// </summary>
        [ProtoMember(8)]
        public bool UseSettlementPrice { get; set; }

        /// <summary>
        /// 保证金
        /// </summary>
        [ProtoMember(9)]
        public double Margin { get; set; }

        /// <summary>
        /// Returns false when either list is null, even when both are, or when the counts differ;
        /// two empty lists return true.
        /// </summary>
        public static bool IsSamePositionSnapshot(List<FuturePosition> oldPositions, List<FuturePosition> newPositions)
        {
            if (oldPositions == null || newPositions == null || oldPositions.Count != newPositions.Count)
            {
                return false;
            }

            // Both lists are sorted into copies by Code, then Market, then PosSide so matching
            // entries line up by index; old [A, B] and new [B, A] with equal fields compare equal.
            // Entries sharing all three keys keep their input order, since OrderBy is stable.
            var oldList = oldPositions.OrderBy(x => x.Code).ThenBy(x => x.Market).ThenBy(x => x.PosSide).ToList();
            var newList = newPositions.OrderBy(x => x.Code).ThenBy(x => x.Market).ThenBy(x => x.PosSide).ToList();

            for (int i = 0; i < oldList.Count; i++)
            {
                var oldPosition = oldList[i];
                var newPosition = newList[i];
                // Doubles are compared exactly, so a Volumn, Cost or Margin of 1.0 against
                // 1.0000001 counts as a change.
                if (oldPosition.Code != newPosition.Code ||
                    oldPosition.Market != newPosition.Market ||
                    oldPosition.PosSide != newPosition.PosSide ||
                    oldPosition.Volumn != newPosition.Volumn ||
                    oldPosition.Cost != newPosition.Cost ||
                    oldPosition.IsMoNi != newPosition.IsMoNi ||
                    oldPosition.UseSettlementPrice != newPosition.UseSettlementPrice ||
                    oldPosition.Margin != newPosition.Margin)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
