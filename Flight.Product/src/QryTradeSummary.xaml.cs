/*
 * Builds a per-contract trade summary for a WPF DataGrid and sorts two of its columns by hand.
 * UpdateTradeSummaryData groups the given trades by symbol and hedge flag. It splits each group
 * into four slots (buy-open, buy-close, sell-open, sell-close) and renders most figures as four
 * comma-joined values. It then appends a totals row labelled 汇总 and stores the list in
 * TradeSummaryDatas. dataGrid_Sorting reorders that stored list in place of the grid's own sorting
 * and keeps the totals row last.
 */
using Flight.Base;
using System;
using Jalsavan.Sdk;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product
{
   /// <summary>
   /// QryTradeSummary.xaml 的交互逻辑
   /// </summary>
   public partial class QryTradeSummary : UserControl
   {
      /// <summary>
      /// Rows bound to the grid, with the totals row last; each update and each Code or CloseProfit
      /// sort replaces it.
      /// </summary>
      public List<TradeSummaryData> TradeSummaryDatas = new List<TradeSummaryData>();
      public QryTradeSummary()
      {
         InitializeComponent();
      }

      /// <summary>
      /// Close, CloseToday and CloseYesterday all count as closing offsets.
      /// </summary>
      private bool IsClose(Offset offset)
      {
         if (offset == Offset.Close || offset == Offset.CloseToday||offset==Offset.CloseYesterday||offset==Offset.CloseToday||offset==Offset.CloseYesterday)
         {
            return true;
         }
         return false;
      }

      /// <summary>
      /// Numeric value of a close profit cell; an empty cell stands for zero.
      /// </summary>
      private static double ProfitValue(string profit)
      {
         // Any text TryParse rejects gives 0, so blank cells sort together with zero profits.
         double value;
         return double.TryParse(profit, out value) ? value : 0;
      }
      public void UpdateTradeSummaryData(List<TransactionInfo> tradeInfos)
      {
         // Null or empty input clears the grid but leaves TradeSummaryDatas unchanged.
         if(tradeInfos==null || tradeInfos.Count == 0)
         {
            dataGrid.ItemsSource = null;
            return;
         }
         // This changes the caller's own objects: CloseToday and CloseYesterday become Close, so
         // later grouping by offset puts every closing trade in one slot.
         tradeInfos.ForEach(o =>
         {
             if (IsClose(o.Offset))
             {
                 o.Offset = Offset.Close;
             }
         });
         // Each distinct symbol and hedge flag pair becomes one row; code, variety and hedge text
         // come from the group's first trade.
         TradeSummaryDatas = tradeInfos.GroupBy(o => new { o.Symbol, o.HedgeFlag }).Select(b =>
         {
            TradeSummaryData data = new TradeSummaryData();
            data.Code = (b.FirstOrDefault()).Symbol;
            data.HedgeFlag =((b.FirstOrDefault()).HedgeFlag).GetEnumDescription();
            data.Variety = new Code_F(b.FirstOrDefault().Symbol).GetVarietyChineseName();
            // Empty slots keep their commas, so a group with only buy-open and sell-close trades
            // gives 买,,,卖.
            data.BuySell =string.Format("{0},{1},{2},{3}",(b.FirstOrDefault(d=>d.OrderSide==OrderSide.Buy&&d.Offset==Offset.Open))!=null?"买":"",(b.FirstOrDefault(d => d.OrderSide == OrderSide.Buy && IsClose(d.Offset)))!=null ?"买":"",(b.FirstOrDefault(d => d.OrderSide == OrderSide.Sell && d.Offset == Offset.Open))!=null?"卖":"",(b.FirstOrDefault(d => d.OrderSide == OrderSide.Sell && IsClose(d.Offset)))!=null ? "卖" : "");
            data.OpenClose = string.Format("{0},{1},{2},{3}", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Buy && d.Offset == Offset.Open)) != null ? "开仓" : "",(b.FirstOrDefault(d => d.OrderSide == OrderSide.Buy && IsClose(d.Offset))) != null ?"平仓" :"", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Sell && d.Offset == Offset.Open)) != null ? "开仓" : "", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Sell && IsClose(d.Offset))) != null ? "平仓" : "");
            // Each slot's price is volume-weighted and rounded to 3 places: buy-open trades of 2
            // at 100 and 3 at 105 give (200+315)/5 = 103.
            data.AvgPrice =string.Format("{0},{1},{2},{3}", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Buy && d.Offset == Offset.Open)) != null ?Math.Round(b.Where(d=>d.OrderSide==OrderSide.Buy&&d.Offset==Offset.Open).Sum(c=>c.Price*c.Volume)/b.Where(d=>d.OrderSide==OrderSide.Buy&&d.Offset==Offset.Open).Sum(c=>c.Volume),3).ToString():"" ,( b.FirstOrDefault(d => d.OrderSide == OrderSide.Buy && IsClose(d.Offset))) != null ?Math.Round(b.Where(d=>d.OrderSide==OrderSide.Buy&&IsClose(d.Offset)).Sum(c=>c.Price*c.Volume)/b.Where(d=>d.OrderSide==OrderSide.Buy&&IsClose(d.Offset)).Sum(c=>c.Volume),3).ToString():"",(b.FirstOrDefault(d => d.OrderSide == OrderSide.Sell && d.Offset == Offset.Open)) != null ?Math.Round(b.Where(d=>d.OrderSide==OrderSide.Sell&&d.Offset==Offset.Open).Sum(c=>c.Price*c.Volume)/b.Where(d=>d.OrderSide==OrderSide.Sell&&d.Offset==Offset.Open).Sum(c=>c.Volume),3).ToString():"",(b.FirstOrDefault(d => d.OrderSide == OrderSide.Sell && IsClose(d.Offset))) != null ?Math.Round(b.Where(d=>d.OrderSide==OrderSide.Sell&&IsClose(d.Offset)).Sum(c=>c.Price*c.Volume)/b.Where(d=>d.OrderSide==OrderSide.Sell&&IsClose(d.Offset)).Sum(c=>c.Volume),3).ToString():"");
            data.Volumn = string.Format("{0},{1},{2},{3}", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Buy && d.Offset == Offset.Open)) != null ? b.Where(d => d.OrderSide == OrderSide.Buy && d.Offset == Offset.Open).Sum(c => c.Volume).ToString() : "", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Buy && IsClose(d.Offset))) != null ? b.Where(d => d.OrderSide == OrderSide.Buy && IsClose(d.Offset)).Sum(c => c.Volume).ToString() : "", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Sell && d.Offset == Offset.Open)) != null ? b.Where(d => d.OrderSide == OrderSide.Sell && d.Offset == Offset.Open).Sum(c => c.Volume).ToString() : "", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Sell && IsClose(d.Offset))) != null ? b.Where(d => d.OrderSide == OrderSide.Sell && IsClose(d.Offset)).Sum(c => c.Volume).ToString() : "");
            // A net close profit that rounds to 0.00 is shown blank instead of 0.
            data.CloseProfit = Math.Round(b.Sum(c=>c.CloseProfit),2)==0 ? "" : Math.Round(b.Sum(c => c.CloseProfit),2).ToString();
            // Each trade's fee is rounded to 2 places before summing, so a slot total can differ
            // from rounding the raw sum.
            data.Fee = string.Format("{0},{1},{2},{3}", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Buy && d.Offset == Offset.Open)) != null ? b.Where(d => d.OrderSide == OrderSide.Buy && d.Offset == Offset.Open).Sum(c => Math.Round(c.Fee.ToDecimal(),2)).ToString() : "", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Buy && IsClose(d.Offset))) != null ? b.Where(d => d.OrderSide == OrderSide.Buy && IsClose(d.Offset)).Sum(c => Math.Round(c.Fee.ToDecimal(),2)).ToString() : "", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Sell && d.Offset == Offset.Open)) != null ? b.Where(d => d.OrderSide == OrderSide.Sell && d.Offset == Offset.Open).Sum(c => Math.Round(c.Fee.ToDecimal(),2)).ToString() : "", (b.FirstOrDefault(d => d.OrderSide == OrderSide.Sell && IsClose(d.Offset))) != null ? b.Where(d => d.OrderSide == OrderSide.Sell && IsClose(d.Offset)).Sum(c => Math.Round(c.Fee.ToDecimal(),2)).ToString() : "");
            // Height is 23 per distinct side and offset pair in the group; for example, buy-open,
            // sell-open and sell-close give 69.
            data.RowHeight = b.GroupBy(c => new { c.OrderSide,c.Offset }).Count() * 23;
            return data;
         }).ToList();

          // The totals row sums every trade regardless of slot and, unlike group rows, shows a
          // zero profit as 0.
          TradeSummaryData tsd = new TradeSummaryData() { Code="汇总",Volumn = tradeInfos.Sum(o => o.Volume).ToString(), CloseProfit = Math.Round(tradeInfos.Sum(c => c.CloseProfit),2).ToString(),Fee= tradeInfos.Sum(c => Math.Round(c.Fee.ToDecimal(),2)).ToString(),RowHeight = 23};
          TradeSummaryDatas.Add(tsd);
         dataGrid.ItemsSource = TradeSummaryDatas;
      }

      private void dataGrid_Sorting(object sender, DataGridSortingEventArgs e)
      {
         // Marking the event handled stops the grid's built-in sort, so the order comes only from
         // the list rebuilt below.
         e.Handled = true;

         // A column not already descending switches to descending, so the first click sorts high
         // to low and later clicks alternate.
         DataGridColumn dgc = e.Column;
         //设置排序方式
         ListSortDirection direction = (dgc.SortDirection != ListSortDirection.Descending) ? ListSortDirection.Descending : ListSortDirection.Ascending;

         // Arrows are stripped from every header so that only the clicked column shows one
         // afterwards.
         for (int i = 0; i < dataGrid.Columns.Count; i++)
         {
            dataGrid.Columns[i].Header = dataGrid.Columns[i].Header.ToString().TrimEnd('↓', '↑');
         }
         if (direction == ListSortDirection.Ascending)
         {
            // The 1/0 key puts the 汇总 row after all others, and the real key then orders the rest.
            if ("Code" == dgc.SortMemberPath)
               TradeSummaryDatas = TradeSummaryDatas.OrderBy(o=>o.Code == "汇总"?1:0).ThenBy(p=>p.Code).ToList();
            if ("CloseProfit" == dgc.SortMemberPath)
               TradeSummaryDatas = TradeSummaryDatas.OrderBy(o => o.Code == "汇总" ? 1 : 0).ThenBy(p => ProfitValue(p.CloseProfit)).ToList();
                // This line is outside the if above, so any clicked column gets the arrow, though
                // only Code and CloseProfit reorder rows.
                dgc.Header = dgc.Header.ToString().TrimEnd('↓', '↑')  +"↑" ;
         }
         else if (direction == ListSortDirection.Descending)
         {
            // Descending on a 0 key for 汇总 likewise keeps the totals row last.
            if ("Code" == dgc.SortMemberPath)
               TradeSummaryDatas = TradeSummaryDatas.OrderByDescending(o => o.Code == "汇总" ? 0 : 1).ThenByDescending(p => p.Code).ToList();
            if ("CloseProfit" == dgc.SortMemberPath)
               TradeSummaryDatas = TradeSummaryDatas.OrderByDescending(o => o.Code == "汇总" ? 0 : 1).ThenByDescending(p => ProfitValue(p.CloseProfit)).ToList();
                dgc.Header = dgc.Header.ToString().TrimEnd('↓', '↑') + "↓";
         }
         // Rebinding the list refreshes the grid, and storing the direction lets the next click
         // toggle it.
         dataGrid.ItemsSource = TradeSummaryDatas;
         dgc.SortDirection = direction;
      }
   }
}
