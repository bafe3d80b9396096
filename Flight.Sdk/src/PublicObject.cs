using Flight.Base;
using Privotec.Interface;
using System;
using System.Collections.Generic;

namespace Flight.Sdk
{
    /// <summary>
    /// Describes an operation entry; Id and Type arrive as strings from the interface, so compare
    /// them as text, not as numbers.
    /// </summary>
    public class OperationUrl
    {
        public string Id { get; set; }//接口获取是string型
        public string DisplayName { get; set; }
        public string Url { get; set; }
        public string Type { get; set; }//接口获取是string型
        /// <summary>
        /// Read as a flag, but no visibility test for this class is shown, so which values mean
        /// available is left to callers.
        /// </summary>
        public int IsAvailable { get; set; }
    }

    /// <summary>
    /// A broker company as delivered by the server, with its counters nested under it.
    /// </summary>
    public class ServerCompany
    {
        public string Name { get; set; }
        public string CompanyId { get; set; }
        public string Description { get; set; }
        public string LogoBase64 { get; set; }
        /// <summary>
        /// Kept as a raw int; no bit meaning is interpreted anywhere in this class.
        /// </summary>
        public int CompanyTypes { get; set; }
        public int IsAvailable { get; set; }
        public string Flag { get; set; }
        /// <summary>
        /// May be null when the payload omits it; callers must check before iterating.
        /// </summary>
        public List<ServerCounter> Counters { get; set; }

        public string AppId { get; set; }

        public string Qsid { get; set; }

        /// <summary>
        /// 是否可见的策略相关业务
        /// </summary>
        /// <returns></returns>
        public bool IsShow()
        {
            // 1 shows the company to everyone, 2 shows it only when InnerUser.IsInner() is true,
            // and any other value hides it. InnerUser is queried only when IsAvailable is 2.
            return IsAvailable == 1 || (IsAvailable == 2 && Privotec.Util.InnerUser.IsInner());
        }
    }

    /// <summary>
    /// A trading counter under a company; each counter carries its own list of API servers.
    /// </summary>
    public class ServerCounter
    {
        public int CounterId { get; set; }
        /// <summary>
        /// 交易商名称
        /// </summary>
        public string CounterName { get; set; }
        public CounterType CounterTypes { get; set; }
        public string BrokerId { get; set; }
        public string AuthCode { get; set; }
        public int IsAvailable { get; set; }
        /// <summary>
        /// 委托方式
        /// </summary>
        public string EntrustWay { get; set; }
        /// <summary>
        /// 配置文件
        /// </summary>
        public string Config { get; set; }
        /// <summary>
        /// 公司Id
        /// </summary>
        public string CompanyId { get; set; }
        public string FileNameWithExtensions { get; set; }
        public string Extension { get; set; }
        public string Wtid { get; set; }
        /// <summary>
        /// Null is possible when the payload leaves it out.
        /// </summary>
        public List<ServerApiInfo> ApiInfoList { get; set; }

        /// <summary>
        /// 是否可见的策略相关业务
        /// </summary>
        /// <returns></returns>
        public bool IsShow()
        {
            // Same visibility rule as ServerCompany.IsShow: 1 shows to all, 2 shows to inner users
            // only, anything else hides.
            return IsAvailable == 1 || (IsAvailable == 2 && Privotec.Util.InnerUser.IsInner());
        }
    }

    /// <summary>
    /// One API server entry, holding separate trade and quote addresses plus an address for
    /// display.
    /// </summary>
    public class ServerApiInfo
    {
        public int ApiId { get; set; }
        public string ApiName { get; set; }
        public string TradeIp { get; set; }
        public string QuoteIp { get; set; }
        public string DisplayIp { get; set; }
        public bool IsFens { get; set; }
        public int IsAvailable { get; set; }
        public int CounterId { get; set; }

        public string CompanyId { get; set; }

        /// <summary>
        /// 是否可见的策略相关业务
        /// </summary>
        /// <returns></returns>
        public bool IsShow()
        {
            // Same rule as the company and counter levels, so one server can be hidden while its
            // counter still shows.
            return IsAvailable == 1 || (IsAvailable == 2 && Privotec.Util.InnerUser.IsInner());
        }
    }
    /// <summary>
    /// Version marker returned by the server.
    /// </summary>
    public class ServerVersion
    {
        /// <summary>
        /// Holds a time-based id as a string; compare it as text, not as a number.
        /// </summary>
        public string CreatedId { get; set; } //加入时间版本Id,yyyymmddhhss
    }

    /// <summary>
    /// Main-contract record; its property names keep the casing of the payload.
    /// </summary>
    public class mainContractInfo
    {
        public int id { get; set; }
        public string Maincontract { get; set; }
        public string MainInfo { get; set; }
    }

    /// <summary>
    /// 品种信息
    /// </summary>
    public class VarietyInfo
    {
        /// <summary>
        /// 市场代码
        /// </summary>
        public Exchange_F Market { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 合约名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 交易单位（报价乘数）
        /// </summary>
        public int TradeUnit { get; set; }


        /// <summary>
        /// 数量乘数
        /// </summary>
        public int BidUnit { get; set; }


        /// <summary>
        /// 单位名称
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// 报价单位
        /// </summary>
        public string PriceUnit { get; set; }


        /// <summary>
        /// 最小报价浮动
        /// </summary>
        public double PriceStep { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public ProductClass ProductClass { get; set; } = ProductClass.Futures;

        /// <summary>
        /// 交易时段
        /// </summary>
        public bool IsNightTrading { get; set; } = true;


        /// <summary>
        /// TradeTimeServer.IsTradingTime and IsClosedTime call First and Last on this list with
        /// IsNight filters. If a needed day or night entry is missing, those calls throw.
        /// </summary>
        public List<TradeTimeSpan> TradeTimeList { get; set; }
    }

    /// <summary>
    /// One trading session. Times are time of day only, and a night session can cross midnight.
    /// </summary>
    public class TradeTimeSpan
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// 关闭时间
        /// </summary>
        public TimeSpan EndTime { get; set; }

        /// <summary>
        /// 夜盘
        /// </summary>
        public bool IsNight { get; set; }
    }

    /// <summary>
    /// 条件单服务器
    /// </summary>
    public class ConditionServerInfo
    {
        /// <summary>
        /// 网关地址
        /// </summary>
        public List<string> AddressList { get; set; }
    }


    /// <summary>
    /// 期交所期货可以操作列表
    /// </summary>
    public class FutureTrade
    {
        /// <summary>
        /// 数据集
        /// </summary>
        public List<FutureTradeItem> listitem { get; set; }
        /// <summary>
        /// 返回消息
        /// </summary>
        public string successmsg { get; set; }
        /// <summary>
        /// 返回代码
        /// </summary>
        public string successcode { get; set; }
    }

    /// <summary>
    /// One row of the futures-trade list; the field names keep the server's spelling.
    /// </summary>
    public class FutureTradeItem
    {
        /// <summary>
        /// 公司ID
        /// </summary>
        public string CompID { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompName { get; set; }
        /// <summary>
        /// qsid号
        /// </summary>
        public string qsid { get; set; }
        /// <summary>
        /// 交易商
        /// </summary>
        public string Counter { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>>
        public string wtid { get; set; }
        /// <summary>
        /// 是否能止损
        /// </summary>
        public int CanStop { get; set; }
        /// <summary>
        /// APPID
        /// </summary>
        public string Value5 { get; set; }
        /// <summary>
        /// 内部使用数据项
        /// </summary>
        public string ItemInfo { get; set; }
        /// <summary>
        /// 标志名称
        /// </summary>
        public string ItemMark { get; set; }
    }

    /// <summary>
    /// V1.0.2.2
    /// 狩金大师数据结构
    ///添加期权开关
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class HuntGoldInfos<T>
    {
        //返回码
        public string errorcode { get; set; }
        //返回码描述
        public string errormsg { get; set; }
        //数据集
        public HuntGoldList<T> result { get; set; }
    }

    /// <summary>
    /// Wrapper for the list nested inside HuntGoldInfos.result.
    /// </summary>
    public class HuntGoldList<T>
    {
        public List<T> list { get; set; }
    }

    //狩金获取品种信息
    public class HuntGoldVariety
    {
        //市场名称
        public string mariket_name { get; set; }
        //市场ID
        public string market_id { get; set; }
        //市场CODE
        public Exchange_F market_code { get; set; }
        //品种名称
        public string name { get; set; }
        //品种CODE
        public string code { get; set; }
        //品种报价单位
        public string price_unit { get; set; }
        //最小报价单位
        public double min_change { get; set; }
        //交易单位
        public string trade_unit { get; set; }
        //数量单位
        public int trade_amount { get; set; }
        //报价系数
        public double price_coefficient { get; set; }
        //交易时间段
        public List<HuntGoldTradeTime> trade_time { get; set; }
    }

    //交易时间定义
    public class HuntGoldTradeTime
    {
        //开始时间
        public string begin { get; set; }
        //结束时间
        public string close { get; set; }
        //时间类型，日盘或者夜盘
        public string type { get; set; }
    }




    /// <summary>
    /// V 1.0.2添加
    /// 狩金获取品种以及交易时间递增，此处提供网络结果封装成类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class HuntGoldResponse<T>
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 返回描述
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 返回数据 数据类型不定，不同示例类型不同，故用模板扩展类型
        /// </summary>
        public List<T> data { get; set; }
    }

    /// <summary>
    /// Option variety record; priceTradeUnit is nullable because the payload may omit it.
    /// </summary>
    public class HuntGoldOptionVariety
    {
        /// <summary>
        /// 品种代码
        /// </summary>
        public string varietyCode { get; set; }
        /// <summary>
        /// 品种名称
        /// </summary>
        public string varietyName { get; set; }
        /// <summary>
        /// 市场名称
        /// </summary>
        public string marketName { get; set; }
        /// <summary>
        /// 市场编码
        /// </summary>
        public string marketCode { get; set; }
        /// <summary>
        /// 市场简写
        /// </summary>
        public Exchange_F marketAbbreviation { get; set; }
        /// <summary>
        /// 交易单位
        /// </summary>
        public int tradingUnit { get; set; }
        /// <summary>
        /// 交易单位名称
        /// </summary>
        public string tradingUnitName { get; set; }
        /// <summary>
        /// 报价单位
        /// </summary>
        public string priceUnit { get; set; }
        /// <summary>
        /// 价格因子
        /// </summary>
        public double? priceTradeUnit { get; set; }
        /// <summary>
        /// 最小变动价格
        /// </summary>
        public double minChange { get; set; }
        /// <summary>
        /// 交易品种的成交计量方式
        /// </summary>
        public string tradeAmount { get; set; }
    }



    /// <summary>
    /// v 1.0.3 套利计算可能存在为空数据(跨市场)
    /// </summary>
    public class ArbitrageVarietyModel
    {
        /// <summary>
        /// May be empty for cross-market arbitrage pairs, as the class summary notes.
        /// </summary>
        public Exchange_F market_code { get; set; }
        //品种
        public string variety { get; set; }
        //品种名称
        public string name { get; set; }
        //报价单位
        public string price_unit { get; set; }
        //报价系数
        public int price_coefficient { get; set; }
        /// <summary>
        /// Kept as a string, unlike trade_amount, which is an int.
        /// </summary>
        public string trade_unit { get; set; }
        public int trade_amount { get; set; }
        //价格波动幅度,符合条件才能报单
        public double min_change { get; set; }

    }

}
