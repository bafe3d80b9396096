/*
 * Turns user-defined arbitrage legs into order arguments and measures fills against those orders.
 * Each leg's contract code is looked up asynchronously; the other leg fields are copied as they
 * are. The fill methods key filled quantities by instrument and divide them by each leg's per-part
 * quantity. From that they get either the number of complete combinations or the gap between the
 * most-filled and least-filled legs. The position-list overload builds that dictionary and hands
 * off to the dictionary overload. Two small helpers check CompanyCollection.IsMoNi: one turns off
 * FAK/FOK, the other adds a suffix to tracking action names.
 */
using Privotec.Cbas;
using Privotec.Interface;
using Privotec.Sdk;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Flight.Base;
using Flight.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Flight.BusinessModule.DiyArbitrageTrade
{
    public static class DiyArbiTradeHelper
    {
        /// <summary>
        /// 把自定义套利单腿信息转换成报单信息（包含代码如何随主力）
        /// </summary>
        public static async Task<List<DiyArbitrageLegOrderArg>> ConvertToOrderList(List<DiyArbitrageLegArg> diyArbitrageLegArgs)
        {
            // The output list keeps the order of the input legs, one order per leg.
            List<DiyArbitrageLegOrderArg> orderList = new List<DiyArbitrageLegOrderArg>();
            foreach (DiyArbitrageLegArg arg in diyArbitrageLegArgs)
            {
                // The leg code is resolved at the time of conversion, so a leg tied to the main
                // contract can become a different contract.
                Code_F leg_code = new Code_F(await FutureHelper.GetFutOrderCode(DiyArbitrageContractManager.GetSecurity(arg.Leg)));
                // Only OrderCode is newly resolved; side, quantity, hedge flag, command and the
                // two flags are copied unchanged from the leg.
                DiyArbitrageLegOrderArg arg_ = new DiyArbitrageLegOrderArg()
                {
                    OrderCode = leg_code,
                    OrderSide = arg.OrderSide,
                    Quantity = arg.Quantity,
                    HedgeFlag = arg.HedgeFlag,
                    OrderCommand = arg.OrderCommand,
                    IsCalculate = arg.IsCalculate,
                    IsInitiative=arg.IsInitiative 
                };
                orderList.Add(arg_);
            }
            return orderList;
        }



        /// <summary>
        /// 把组合单腿对应的成交的手数字典和组合报单信息，计算出组合单可完成的手数
        /// </summary>
        public static int GetCompleteParts(List<StrategyPositionInfo> posList, List<DiyArbitrageLegOrderArg> orderList)
        {
            // Keys come from Symbol, while the dictionary overload looks legs up by
            // OrderCode.InstrumentId, so the two must use the same form for a fill to count.
            Dictionary<string, int> legFilled = new Dictionary<string, int>();
            foreach (StrategyPositionInfo info in posList)
            {
                // A repeated symbol keeps only its last position.
                legFilled[info.Symbol] = info.Position;
            }

            return GetCompleteParts(legFilled, orderList);
        }

        /// <summary>
        /// 根据标的：成交量数字典 规则集合 计算自定义套利品种形成的完整份数（缺少一个标的则为0，共有2个以上标的时都必须存在才算1份）
        /// </summary>
        public static int GetCompleteParts(Dictionary<string, int> dicFilled, List<DiyArbitrageLegOrderArg> orderList)
        {
            // Starting at int.MaxValue lets the first leg set the minimum; an empty order list
            // returns int.MaxValue.
            int minParts = int.MaxValue; //实际可以构成的份数
            foreach (DiyArbitrageLegOrderArg legargs in orderList)
            {
                // A leg with no entry in the dictionary counts as zero parts, which pulls the
                // whole result down to 0.
                int filledParts = 0;

                int filledQty;
                if (dicFilled.TryGetValue(legargs.OrderCode.InstrumentId, out filledQty))
                {
                    // Integer division rounds down: 7 filled with 3 per part gives 2 parts.
                    filledParts = filledQty / legargs.Quantity;
                }
                // If an instrument is present and its Quantity is zero, the division throws
                // DivideByZeroException.
                minParts = Math.Min(filledParts, minParts);
            }
            return minParts;
        }

        /// <summary>
        /// 根据标的：成交量数字典 规则集合 计算组合报单中各个标的完成的手数最大值的差值，即是出现的最大腿长
        /// </summary>
        public static int GetLameParts(Dictionary<string, int> dicFilled, List<DiyArbitrageLegOrderArg> orderList)
        {
            // Both bounds start at the extremes, so the first leg sets both of them.
            int maxParts = int.MinValue;
            int minParts = int.MaxValue; //实际可以构成的份数
            foreach (DiyArbitrageLegOrderArg legargs in orderList)
            {
                int filledParts = 0;

                int filledQty;
                if (dicFilled.TryGetValue(legargs.OrderCode.InstrumentId, out filledQty))
                {
                    filledParts = filledQty / legargs.Quantity;
                }
                minParts = Math.Min(filledParts, minParts);
                maxParts = Math.Max(filledParts, maxParts);
            }
            // Example: leg A needs 1 and has 3 filled, giving 3 parts; leg B needs 2 and has 2
            // filled, giving 1 part; the result is 3 − 1 = 2.
            return maxParts - minParts;
        }

        /// <summary>
        /// Disabled only for accounts that CompanyCollection.IsMoNi reports true for.
        /// </summary>
        public static bool IsFakFokEnable(BrokerAccount account)
        {
            if (CompanyCollection.IsMoNi(account))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Nothing is sent without an account; accounts that IsMoNi reports true for get "模拟"
        /// appended to the action names.
        /// </summary>
        public static void SendCbasWithCompanySuffix(BrokerAccount brokerAccount, CbasBurying buryingType, params string[] documentations)
        {
            if (brokerAccount != null)
            {
                if (CompanyCollection.IsMoNi(brokerAccount))
                {
                    // ToList copies into a new list, so the caller's array is left unchanged.
                    var list = documentations.ToList();
                    list.Add("模拟");
                    CbasControl.SendActionAnywhere(24834, "DiyArbitrageTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, buryingType, null, list.ToArray());
                }
                else
                {
                    CbasControl.SendActionAnywhere(24834, "DiyArbitrageTrade", CbasKeyInput.NoneKey, CbasMouseInput.LeftButtonDown, buryingType, null, documentations);
                }
            }
        }

    }
}
