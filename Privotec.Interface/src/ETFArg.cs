/*
 * Data shapes for ETF holdings. ETFHoldSharesStockData pairs a Security with a date and a share
 * rate. The response classes wrap lists of holding entries together with a status code, a message
 * and an update time. Response members are nullable, so an absent value stays null, and rates,
 * counts and dates are kept as text with no parsing here.
 */
using Privotec.Core;
using System;
using System.Collections.Generic;

namespace Privotec.Interface
{
    public class ETFHoldSharesStockData
    {
        public Security security { get; set; }

        public DateTime date { get; set; }

        public string NumRate { get; set; }
    }

    public class ETFHoldSharesStockResponse
    {
        /// <summary>
        /// May be null, so callers must check it before reading List or Update_Time.
        /// </summary>
        public ETFHoldSharesStockResponseData? Data { get; set; }
        public string? Status_Code { get; set; }
        public string? Status_Msg { get; set; }
    }

    public class ETFHoldSharesStockResponseData
    {
        public List<EtfHoldSharesStockMessage>? List { get; set; }
        public string? Update_Time { get; set; }
    }

    public class EtfHoldSharesStockMessage
    {
        public string? Code { get; set; }

        public string? Market { get; set; }

        public string? Name { get; set; }

        public string? Rate { get; set; }
    }

    public class EtfTopTenStockResponse
    {
        public string? Code { get; set; }
        public string? Message { get; set; }

        public List<EtfTopTenStockData>? Data { get; set; }
    }

    public class EtfTopTenStockData
    {
        public string? HoldCode { get; set; }
        public string? HoldNum { get; set; }
        public string? HoldCodeMarket { get; set; }
        public string? HoldNumRate { get; set; }
        public string? HoldMarketValue { get; set; }
        public string? ReportDate { get; set; }
        public string? Xh { get; set; }
    }
}
