// Stand-in for the CTP managed trading API (Ctp.Core): one instrument the in-memory broker lists,
// with the price its fill rule uses, its margin and commission rates, and its listing dates
// reckoned from the delivery month its id names.
using System;
using System.Text.RegularExpressions;

namespace Ctp.Core
{
    public class CtpInstrument
    {
        public string InstrumentID;
        public string InstrumentName;
        public string ExchangeID;
        /// <summary>'1' futures, '2' options.</summary>
        public sbyte ProductClass = (sbyte)'1';
        public int VolumeMultiple = 10;
        public double PriceTick = 1;
        /// <summary>Orders fill at this price: a buy limit at or above it, a sell limit at or below it, any market order.</summary>
        public double LastPrice;
        public double MarginRatio = 0.1;
        public double OpenRatioByMoney = 0.0001;
        public double OpenRatioByVolume;
        public double CloseRatioByMoney = 0.0001;
        public double CloseRatioByVolume;
        public double CloseTodayRatioByMoney = 0.0001;
        public double CloseTodayRatioByVolume;

        /// <summary>The delivery month, from the four digits of the id (rb2610: October 2026); none without them.</summary>
        private DateTime? DeliveryMonth
        {
            get
            {
                var digits = Regex.Match(InstrumentID ?? string.Empty, @"\d{4}").Value;
                int month = digits.Length == 4 ? int.Parse(digits.Substring(2)) : 0;
                return month >= 1 && month <= 12 ? new DateTime(2000 + int.Parse(digits.Substring(0, 2)), month, 1) : (DateTime?)null;
            }
        }

        private static DateTime Weekday(DateTime day)
        {
            while (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
                day = day.AddDays(1);
            return day;
        }

        /// <summary>The day the given number of weekdays after the last trading day, as the query writes it.</summary>
        private string AfterExpiry(int weekdays)
        {
            if (!DeliveryMonth.HasValue)
                return string.Empty;
            var month = DeliveryMonth.Value;
            // The last trading day: CFFEX's third Friday of the delivery month, the others' first
            // weekday from its 15th.
            var day = ExchangeID == "CFFEX" ? month.AddDays(((int)DayOfWeek.Friday - (int)month.DayOfWeek + 7) % 7 + 14) : Weekday(month.AddDays(14));
            for (int i = 0; i < weekdays; i++)
                day = Weekday(day.AddDays(1));
            return day.ToString("yyyyMMdd");
        }

        /// <summary>Listed on the first weekday from the 16th of the month a year before delivery.</summary>
        public string OpenDate => DeliveryMonth.HasValue ? Weekday(DeliveryMonth.Value.AddYears(-1).AddDays(15)).ToString("yyyyMMdd") : string.Empty;

        public string ExpireDate => AfterExpiry(0);

        /// <summary>Delivered over the five weekdays after the last trading day.</summary>
        public string StartDelivDate => AfterExpiry(1);

        public string EndDelivDate => AfterExpiry(5);
    }
}
