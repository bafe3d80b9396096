using Newtonsoft.Json;
using System.Collections.Generic;

namespace Flight.Sdk
{
    /// <summary>
    /// 期交所条件列表
    /// </summary>
    public class FuturesCondition
    {
        /// <summary>
        /// Same envelope shape as FutureTrade, but with condition items.
        /// </summary>
        public List<ConditionItem> listitem { get; set; }
        public string successmsg { get; set; }
        public string successcode { get; set; }
    }


    /// <summary>
    /// 期交所条件
    /// </summary>
    public class ConditionItem
    {
        /// <summary>
        /// 公司ID
        /// </summary>
        public string CompanyID { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// QSID 
        /// </summary>
        public string qsid { get; set; }
        /// <summary>
        /// 业务交易标识,通过向服务器请求交易接口状态使用
        /// </summary>
        public string wtid { get; set; }
        /// <summary>
        /// 交易商
        /// </summary>
        public string CounterType { get; set; }
        /// <summary>
        /// /交易商StationID
        /// </summary>
        public int CounterId { get; set; }
        /// <summary>
        /// 是否智能跟盘
        /// </summary>
        public int CanStop { get; set; }
        /// <summary>
        /// 是否条件单功能
        /// </summary>
        public int CanCondition { get; set; }
        /// <summary>
        /// 条件单类型
        /// </summary>
        public string ConditionType { get; set; }
        /// <summary>
        /// 网关地址
        /// </summary>
        public string GatewayAddress { get; set; }
        /// <summary>
        /// 应用ID
        /// </summary>
        public string Value1 { get; set; }
        /// <summary>
        /// 授权码
        /// </summary>
        public string Value2 { get; set; }
    }
}
