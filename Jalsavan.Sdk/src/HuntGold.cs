/*
 * Data shapes for variety lists and their trading sessions. HuntGoldInfos<T> nests items under
 * result.list and uses errorcode and errormsg. HuntGoldResponse and HuntGoldResponse<T> use code
 * and msg, with data being either a VarietyResponse or a plain list. VarietyResponse groups three
 * kinds of variety, and each kind carries its sessions as HuntGoldTradeTime entries.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Jalsavan.Sdk
{
    public class HuntGoldInfos<T>
    {
        public string errorcode { get; set; }
        public string errormsg { get; set; }
        public HuntGoldList<T> result { get; set; }
    }


    public class HuntGoldList<T>
    {
        public List<T> list{ get; set; }
    }

    /// <summary>
    /// 期货交易品种
    /// </summary>
    public class HuntGoldVariety
    {
        /// <summary>
        /// 市场名称
        /// </summary>
        public string market_name { get; set; }
        /// <summary>
        /// 市场id
        /// </summary>
        public string market_id { get; set; }
        /// <summary>
        /// 市场编码
        /// </summary>
        public string market_code { get; set; }
        /// <summary>
        /// 品种名称
        /// </summary>
        public string variety_name { get; set; }
        /// <summary>
        /// 品种编码
        /// </summary>
        public string variety_code { get; set; }
        /// <summary>
        /// 交易所编码
        /// </summary>
        public string exchange_variety { get; set; }
        /// <summary>
        /// 报价单位
        /// </summary>
        public string price_unit { get; set; }
        /// <summary>
        /// 最小变动
        /// </summary>
        public double min_change { get; set; }
        /// <summary>
        /// 交易单位
        /// </summary>
        public string trade_unit { get; set; }
        /// <summary>
        /// trade_amount and price_coefficient are non-nullable doubles, so an absent value reads as
        /// 0 and cannot be told apart from a real zero.
        /// </summary>
        public double trade_amount { get; set; }
        public double price_coefficient { get; set; }
        public string new_market_id { get; set; }
        public string num_market_id { get; set; }
        /// <summary>
        /// 交易时间 
        /// </summary>
        public List<HuntGoldTradeTime> trade_time { get; set; }
    }

    public class HuntGoldTradeTime
    {
        /// <summary>
        /// Session bounds and type are kept as raw strings. Nothing here parses, validates or
        /// orders them.
        /// </summary>
        public string begin { get; set; }
        public string close { get; set; }
        public string type { get; set; }
    }

    public class HuntGoldResponse
    {
        public string code { get; set; }
        public string msg { get; set; }
        public VarietyResponse data { get; set; }
    }

    public class VarietyResponse
    {
        /// <summary>
        /// updateTime stays a string and is not parsed into a time value.
        /// </summary>
        public string updateTime { get; set; }
        public List<HuntGoldVariety> trade_contract { get; set; }
        public List<HuntGoldOptionVariety> option { get; set; }
        public List<ArbitrageVarietyModel> arbitrage { get; set; }
    }
    /// <summary>
    /// This type shares a name with HuntGoldResponse and uses the same code and msg fields, but
    /// data is a list of T rather than a VarietyResponse.
    /// </summary>
    public class HuntGoldResponse<T>
    {
        public string code { get; set; }
        public string msg { get; set; }
        public List<T> data { get; set; }
    }

    /// <summary>
    /// 期货期权交易品种
    /// </summary>
    public class HuntGoldOptionVariety
    {
        public string variety_code { get; set; }
        public string exchange_variety { get; set; }
        public string variety_name { get; set; }
        public string market_name { get; set; }
        public string market_id { get; set; }
        public string market_code { get; set; }
        public double trade_amount { get; set; }
        public string trade_unit { get; set; }
        public string price_unit { get; set; }
        /// <summary>
        /// Only this type makes price_coefficient nullable. An absent coefficient stays null here,
        /// while HuntGoldVariety and ArbitrageVarietyModel read it as 0.
        /// </summary>
        public double? price_coefficient { get; set; }
        public double min_change { get; set; }
        public string new_market_id { get; set; }
        public string num_market_id { get; set; }
        public List<HuntGoldTradeTime> trade_time { get; set; }
    }

    /// <summary>
    /// 大宗商品套利品种
    /// </summary>
    public class ArbitrageVarietyModel
    {
        public string market_code { get; set; }
        public string variety_code { get; set; }
        public string exchange_variety { get; set; }
        public string variety_name { get; set; }
        public string price_unit { get; set; }
        public double price_coefficient { get; set; }
        /// <summary>
        /// This type names the field trading_unit, where the other two variety types use
        /// trade_unit, so it binds to a differently named key.
        /// </summary>
        public string trading_unit { get; set; }
        public double trade_amount { get; set; }
        public double min_change { get; set; }
        public string market_id { get; set; }
        public string new_market_id { get; set; }
        public string num_market_id { get; set; }
        public List<HuntGoldTradeTime> trade_time { get; set; }
    }


}
