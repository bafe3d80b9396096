/*
 * Fills three text blocks about one contract: its Chinese name, a per-lot trade unit with margin
 * or premium figures, and the long and short lot counts held by the accounts in Accounts.
 * Assigning a new CurrentCode rebuilds all three through RefreshData. A new OpenPrice recomputes
 * only the margin line. That line is filled asynchronously from the first account in Accounts, so
 * Accounts, HedgeFlag and Volume should be set before changing the code or price. The text blocks
 * are public fields for a parent to place.
 */
using Flight.API;
using Flight.Base;
using Flight.Quote;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;
using Flight.Sdk.Business;
using Privotec.Sdk;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Privotec.UI;
using Any = Jalsavan.Sdk.Code_F;

namespace Flight.Product.CustomControls
{
    public class ContractInfoControl : Border
    {
        public HedgeFlag HedgeFlag { get; set; }
        /// <summary>
        /// Any is an alias for Code_F.
        /// </summary>
        private Any _currentCode = Any.BadValue;
        public Code_F CurrentCode
        {
            get { return _currentCode; }
            set
            {
                // Assigning an equal code does nothing, so no refresh runs.
                if (_currentCode == value)
                {
                    return;
                }
                _currentCode = value;
                RefreshData();
            }
        }

        private double _openPrice;

        public double OpenPrice
        {
            get { return _openPrice; }
            set
            {
                if (_openPrice == value)
                {
                    return;
                }
                _openPrice = value;
                UpdateContractInfo();
            }
        }

        /// <summary>
        /// Defaults to one lot. Changing it triggers no refresh; the new value is used by the next
        /// margin query.
        /// </summary>
        private int _volume = 1;
        public int Volume
        {
            get { return _volume; }
            set
            {
                if (_volume == value)
                {
                    return;
                }
                _volume = value;
            }
        }

        public TextBlock TbContractName = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
        public TextBlock TbContractInfo = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };
        public TextBlock TbPositionInfo = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };

        public List<BrokerAccount> Accounts = new List<BrokerAccount>();
        public ContractInfoControl(Code_F code, double openPrice)
        {
            // These setters start refreshes at once, while Accounts is still empty;
            // UpdateContractInfo logs any exception from its margin lookup.
            CurrentCode = code;
            OpenPrice = openPrice;

            TbContractName.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Small);
            TbContractName.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gold8);

            TbContractInfo.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Smaller);
            TbPositionInfo.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Smaller);
        }

        public void UpdateContractName()
        {
            TbContractName.Inlines.Clear();
            TbContractName.Text = CurrentCode.GetChineseName();
        }

        /// <summary>
        /// Callers do not await this method. The text is assigned after the margin query returns,
        /// on the caller's synchronization context.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateContractInfo()
        {
            try
            {
                var varietyCode = CurrentCode.GetVarietyCode();
                // For an unknown variety, returns and leaves the previous text in place.
                if (!VarietyManager.VarietyInfos.ContainsKey(varietyCode))
                {
                    return;
                }
                var info = VarietyManager.VarietyInfos[varietyCode];
                // Margin is always queried for the first account only, using the current price,
                // volume and hedge flag.
                var oMargin = await Accounts.FirstOrDefault().GetMargin(CurrentCode.InstrumentId, OpenPrice, Volume, HedgeFlag);
                string margin = null;
                // For options, MarginLong is shown as the premium and MarginShort as the margin,
                // each to one decimal. For other products, the larger of the two is shown rounded
                // to two decimals, or "--" when it is zero. For example, long 1234.567 and short
                // 1100 show 1234.57, followed by the exchange description.
                if (CurrentCode.ProductClass == ProductClass.Options)
                {
                    margin = $"每手{VarietyManager.GetTradeUnit(CurrentCode)}{info.UnitName} 权利金{oMargin.MarginLong.ToString("f1")} 保证金{oMargin.MarginShort.ToString("f1")}元";
                }
                else
                {
                    var marginLongOrShort = Math.Max(oMargin.MarginLong, oMargin.MarginShort);
                    margin = $"每手{VarietyManager.GetTradeUnit(CurrentCode)}{info.UnitName} 保证金{(marginLongOrShort == 0 ? "--" : Math.Round(marginLongOrShort, 2).ToString())}元 {CurrentCode.Exchange.GetEnumDescription()}";
                }

                TbContractInfo.Text = margin;
            }
            catch (Exception e)
            {
                APMLogger.AddTradeExceptionAndLocal(e, "ContractInfoControl.UpdateContractInfo", e.ToString());
                //不要多处弹出异常提示
            }
        }


        /// <summary>
        /// Sums the positions of every account for the current instrument and the given hedge flag.
        /// For example, long records of 2 and 3 lots show "5手多仓". A side with no records adds no
        /// run, and a null list leaves the block empty.
        /// </summary>
        public void UpdatePositionDetail(HedgeFlag hedgeFlag = HedgeFlag.Speculation)
        {
            TbPositionInfo.Inlines.Clear();
            List<PositionInfo> positionInfos = AppService.TradeDataCenter.GetPositionInfos(Accounts);
            if (positionInfos == null)
            {
                return;
            }
            List<PositionInfo> positionInfosLong = positionInfos.FindAll(a => a.Symbol == CurrentCode.InstrumentId
                                                                          && a.PosSide == PosSide.Long && a.HedgeFlag == hedgeFlag);

            List<PositionInfo> positionInfosShort = positionInfos.FindAll(a => a.Symbol == CurrentCode.InstrumentId
                                                                           && a.PosSide == PosSide.Short && a.HedgeFlag == hedgeFlag);
            if (positionInfosLong.Count > 0)
            {
                TbPositionInfo.Inlines.Add(new Run() { Text = $"{positionInfosLong.Sum(x => x.Position)}手多仓 " });
            }
            if (positionInfosShort.Count > 0)
            {
                TbPositionInfo.Inlines.Add(new Run() { Text = $"{positionInfosShort.Sum(x => x.Position)}手空仓 " });
            }
        }

        /// <summary>
        /// Positive profit uses the rise brush and negative the fall brush; zero keeps the default
        /// foreground.
        /// </summary>
        private Run AddProfitRun(double profit)
        {
            Run run = new Run();
            if (profit > 0)
            {
                run.Foreground = Theme.Brushes[BrushKeys.DataRise];
            }
            else if (profit < 0)
            {
                run.Foreground = Theme.Brushes[BrushKeys.DataFall];
            }
            run.Text = $"{profit.Format(0, "f2")}";
            return run;
        }

        /// <summary>
        /// Clearing Inlines also removes text set through Text, since setting Text replaces the
        /// inline collection with a single run.
        /// </summary>
        public void ClearData()
        {
            TbContractName.Inlines.Clear();
            TbContractInfo.Inlines.Clear();
            TbPositionInfo.Inlines.Clear();
        }

        /// <summary>
        /// Rebuilds all three lines. The margin line may update later, after the position line,
        /// because UpdateContractInfo is not awaited.
        /// </summary>
        public void RefreshData()
        {
            UpdateContractName();
            UpdateContractInfo();
            UpdatePositionDetail(HedgeFlag);
        }
    }
}
