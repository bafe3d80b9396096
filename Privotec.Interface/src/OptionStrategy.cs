/*
 * Describes an option strategy: display text, tag brushes, a leg count and a per-leg template in
 * OptionLegsFormDic, keyed by OptionLegsFormType. Each list in that dictionary holds one entry per
 * leg position. OptionKind entries are bools where true means call, TradeDirection entries are
 * bools where true means buy, and TradeCount entries are int quantities. The computed properties
 * read this template, CanFormCompleteStrategy checks a chosen list of legs against it position by
 * position, and GetOperates turns it into signed per-leg quantities.
 */
using Privotec.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Privotec.Interface
{
    public class OptionStrategy
    {
        public string StrategyName { get; set; } = string.Empty;

        public OptionStrategyType StrategyType { get; set; }



        public string ApplySceneStr { get; set; } = string.Empty;

        public string FeaturesStr { get; set; } = string.Empty;

        public string StrategyKindStr { get; set; } = string.Empty;
        public string OperateStr { get; set; } = string.Empty;

        public Dictionary<string, Brush> OptionStrategyTagDic { get; set; } = new Dictionary<string, Brush>();

        /// <summary>
        /// Defaults to one leg, which keeps IsOneLegStrategy true until LegCount is set otherwise.
        /// </summary>
        public int LegCount { get; set; } = 1;

        public bool IsOneLegStrategy => LegCount == 1;

        public bool IsDiyStrategy { get; set; }

        /// <summary>
        /// SellCall and BuyCall count as all-call outright. Otherwise the result is true only if an
        /// OptionKind list exists and holds no false entry, so [true, true] gives true, [true,
        /// false] gives false and an empty list gives true. With no OptionKind list the result is
        /// false, and non-bool entries are ignored.
        /// </summary>
        public bool IsFullCallLegs
        {
            get
            {
                if (this.StrategyType == OptionStrategyType.SellCall || this.StrategyType == OptionStrategyType.BuyCall)
                {
                    return true;
                }
                if (this.OptionLegsFormDic.ContainsKey(OptionLegsFormType.OptionKind))
                {
                    var hasPutLeg = false;
                    foreach (var item in this.OptionLegsFormDic[OptionLegsFormType.OptionKind])
                    {
                        if (item is bool && (bool)item == false)
                        {
                            hasPutLeg = true;
                        }
                    }
                    return !hasPutLeg;
                }
                return false;

            }
        }


        /// <summary>
        /// Mirrors IsFullCallLegs. SellPut and BuyPut count as all-put outright; otherwise any true
        /// OptionKind entry makes the result false, and a missing OptionKind list also gives false.
        /// </summary>
        public bool IsFullPutLegs
        {
            get
            {
                if (this.StrategyType == OptionStrategyType.SellPut || this.StrategyType == OptionStrategyType.BuyPut)
                {
                    return true;
                }
                if (this.OptionLegsFormDic.ContainsKey(OptionLegsFormType.OptionKind))
                {
                    var isCallStatus = false;
                    foreach (var item in this.OptionLegsFormDic[OptionLegsFormType.OptionKind])
                    {
                        if (item is bool && (bool)item == true)
                        {
                            isCallStatus = true;
                        }
                    }
                    return !isCallStatus;
                }
                return false;

            }
        }

        public bool GroupSecurityIsCall { get; set; } = true;

        public Dictionary<OptionLegsFormType, List<object>> OptionLegsFormDic { get; set; } = new Dictionary<OptionLegsFormType, List<object>>();


        /// <summary>
        /// Reads only the first TradeDirection entry. When the list is missing or empty, or its
        /// first entry is not a bool, the result falls back to true, meaning buy.
        /// </summary>
        public bool GroupSecurityIsBuy
        {
            get
            {
                bool isBuy = true;
                List<object> buyOrSellData;
                if (this.OptionLegsFormDic.TryGetValue(OptionLegsFormType.TradeDirection, out buyOrSellData) && buyOrSellData.Any())
                {
                    var firstDirection = buyOrSellData.FirstOrDefault();
                    if (firstDirection is bool)
                    {
                        isBuy = (bool)firstDirection;
                    }
                }
                return isBuy;
            }
        }



        /// <summary>
        /// Returns false for null, for an empty list or for a count different from LegCount. It
        /// then compares each template list with models in the same order, so models[i] must match
        /// leg i, and a form type missing from the dictionary is not checked. Entries are unboxed
        /// with (bool), so a non-bool entry throws InvalidCastException.
        /// </summary>
        public virtual bool CanFormCompleteStrategy(List<OptionStrategySelectModel> models)
        {
            if (models == null || models.Count == 0 || models.Count != LegCount)
            {
                return false;
            }
            List<object> isCallList;
            if (this.OptionLegsFormDic.TryGetValue(OptionLegsFormType.OptionKind, out isCallList))
            {
                if (isCallList.Count() != models.Count)
                {
                    return false;
                }
                int index = 0;
                foreach (var isCallObj in isCallList)
                {
                    if ((bool)isCallObj != models[index].IsCall)
                    {
                        return false;
                    }
                    index++;
                }
            }

            List<object> isBuyList;
            if (this.OptionLegsFormDic.TryGetValue(OptionLegsFormType.TradeDirection, out isBuyList))
            {
                if (isBuyList.Count() != models.Count)
                {
                    return false;
                }
                int index = 0;
                foreach (var isBuyobj in isBuyList)
                {
                    if ((bool)isBuyobj != models[index].IsBuy)
                    {
                        return false;
                    }
                    index++;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds one string per leg from that leg's TradeCount entry, which defaults to 1 when the
        /// list is missing or shorter than LegCount. The value is negated when the matching
        /// TradeDirection entry is false. Example: LegCount 2, TradeCount [1, 2] and TradeDirection
        /// [true, false] give ["1", "-2"]. TradeCount entries are unboxed with (int), so they must
        /// be boxed ints.
        /// </summary>
        public List<string> GetOperates()
        {
            List<string> finalStr = new List<string>();
            List<object> countArr;
            this.OptionLegsFormDic.TryGetValue(OptionLegsFormType.TradeCount, out countArr);
            List<object> dirArr;
            this.OptionLegsFormDic.TryGetValue(OptionLegsFormType.TradeDirection, out dirArr);
            dirArr = dirArr ?? new List<object>();
            countArr = countArr ?? new List<object>();
            for (int i = 0; i < this.LegCount; i++)
            {
                var value = 1;
                if (i < countArr.Count)
                {
                    value = (int)countArr[i];
                }
                if (i < dirArr.Count)
                {
                    bool isBuy;
                    var direction = dirArr[i];
                    if (direction is bool)
                    {
                        isBuy = (bool)direction;
                        if (!isBuy)
                        {
                            value = -value;
                        }
                    }
                }
                finalStr.Add(value.ToString());
            }
            return finalStr;
        }

        /// <summary>
        /// Returns the leg's TradeCount entry converted with ValueAsInt32. It returns 1 when there
        /// is no TradeCount list or the index is past its end.
        /// </summary>
        public int GetStrategyLegTradeCount(int index)
        {
            List<object> countArr;
            if (this.OptionLegsFormDic.TryGetValue(OptionLegsFormType.TradeCount, out countArr))
            {
                return countArr != null && index < countArr.Count ? countArr[index].ValueAsInt32() : 1;
            }
            return 1;
        }
        public List<int> SelectTwoWayIndexList = new List<int>();
    }
}
