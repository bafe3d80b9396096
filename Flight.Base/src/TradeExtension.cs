/*
 * Trading-day helpers for trade and order lists. Night entries start at 20:00, so each sort splits
 * the list at that time of day and sorts each part by TimeOfDay only, ignoring dates. It then
 * joins the parts so that ascending sorts put night entries before day entries, and descending
 * sorts put day entries before night ones. ConvertToPositionDetail copies a trade's fields into a
 * PositionDetail.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flight.Base
{
    public static class TradeExtension
    {
        /// <summary>
        /// The counter type of the account's broker counter, as BrokerAccountExtension gives it.
        /// </summary>
        public static CounterType GetCounterType(BrokerAccount account) => account.GetCounterType();

        public static List<TransactionInfo> OrderByTimeDesc(this List<TransactionInfo> infos)
        {
            // Example: 21:05, 09:30, 14:00 gives 14:00, 09:30, 21:05, with the day part descending
            // first and then the night part, the reverse of OrderByTime. Each call returns a new
            // list and leaves the input's order unchanged.
            List<TransactionInfo> last = infos.FindAll(h => h.ExecutionTime.TimeOfDay >= new TimeSpan(20, 0, 0)).OrderByDescending(h => h.ExecutionTime.TimeOfDay).ToList();
            List<TransactionInfo> first = infos.FindAll(h => h.ExecutionTime.TimeOfDay < new TimeSpan(20, 0, 0)).OrderByDescending(h => h.ExecutionTime.TimeOfDay).ToList();
            first.AddRange(last);
            return first;
        }

        public static List<TransactionInfo> OrderByTime(this List<TransactionInfo> infos)
        {
            // Example: 09:30, 21:05, 23:10 gives 21:05, 23:10, 09:30, the order in which the
            // entries occur in one trading day. A trade at exactly 20:00:00 falls in the night
            // part.
            List<TransactionInfo> first =  infos.FindAll(h => h.ExecutionTime.TimeOfDay >= new TimeSpan(20, 0, 0)).OrderBy(h => h.ExecutionTime.TimeOfDay).ToList();
            List<TransactionInfo> last = infos.FindAll(h => h.ExecutionTime.TimeOfDay < new TimeSpan(20, 0, 0)).OrderBy(h => h.ExecutionTime.TimeOfDay).ToList();
            first.AddRange(last);
            return first;
        }

        public static List<TransactionInfo> OrderByTimeThenID(this List<TransactionInfo> infos)
        {
            // Trades that share a time of day are then ordered by ExecutionID within each part.
            List<TransactionInfo> first = infos.FindAll(h => h.ExecutionTime.TimeOfDay >= new TimeSpan(20, 0, 0)).OrderBy(h => h.ExecutionTime.TimeOfDay).ThenBy(h => h.ExecutionID).ToList();
            List<TransactionInfo> last = infos.FindAll(h => h.ExecutionTime.TimeOfDay < new TimeSpan(20, 0, 0)).OrderBy(h => h.ExecutionTime.TimeOfDay).ThenBy(h => h.ExecutionID).ToList();
            first.AddRange(last);
            return first;
        }

        public static List<OrderInfo> OrderByTimeDescThenID(this List<OrderInfo> infos)
        {
            // Unlike the TransactionInfo sorts, this keys on OrderTime, with ConfirmID descending
            // breaking ties within each part.
            List<OrderInfo> last = infos.FindAll(h => h.OrderTime.TimeOfDay >= new TimeSpan(20, 0, 0)).OrderByDescending(h => h.OrderTime.TimeOfDay).ThenByDescending(h=>h.ConfirmID).ToList();
            List<OrderInfo> first = infos.FindAll(h => h.OrderTime.TimeOfDay < new TimeSpan(20, 0, 0)).OrderByDescending(h => h.OrderTime.TimeOfDay).ThenByDescending(h => h.ConfirmID).ToList();
            first.AddRange(last);
            return first;
        }

        public static List<OrderInfo> OrderByTime(this List<OrderInfo> infos)
        {
            List<OrderInfo> first = infos.FindAll(h => h.OrderTime.TimeOfDay >= new TimeSpan(20, 0, 0)).OrderBy(h => h.OrderTime.TimeOfDay).ToList();
            List<OrderInfo> last = infos.FindAll(h => h.OrderTime.TimeOfDay < new TimeSpan(20, 0, 0)).OrderBy(h => h.OrderTime.TimeOfDay).ToList();
            first.AddRange(last);
            return first;
        }

        /// <summary>
        /// Copies only the identifying fields, the side, the price as OpenPrice, and the volume.
        /// Other PositionDetail members keep their defaults.
        /// </summary>
        public static PositionDetail ConvertToPositionDetail(this TransactionInfo trade)
        {
            return new PositionDetail()
            {
                ExecutionID = trade.ExecutionID,
                OrderID = trade.OrderID,
                Symbol = trade.Symbol,
                Exchange = trade.Exchange,
                OrderSide = trade.OrderSide,
                OpenPrice = trade.Price,
                Volume = trade.Volume
            };
        }

        /// <summary>
        /// Comparer for trading-day order: it returns a negative number if time1 comes first in the
        /// trading day. As in the sorts above, entries at or after 20:00 are night entries.
        /// </summary>
        public static int TradeTimeCompare(this DateTime time1, DateTime time2)
        {
            // Worked example: time1 21:00 against time2 09:00 returns -1, since the night entry
            // comes first, while 09:00 against 21:00 returns 1. Two entries on the same side of
            // 20:00 compare by time of day, so dates never matter.
            if (time1.TimeOfDay >= new TimeSpan(20, 0, 0))
            {
                if (time2.TimeOfDay < new TimeSpan(20, 0, 0))
                {
                    return -1;
                }
                return time1.TimeOfDay.CompareTo(time2.TimeOfDay);
            }
            if (time2.TimeOfDay >= new TimeSpan(20, 0, 0))
            {
                return 1;
            }
            return time1.TimeOfDay.CompareTo(time2.TimeOfDay);
        }
    }
}
