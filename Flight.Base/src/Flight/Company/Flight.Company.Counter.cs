/*
 * Describes one trading counter and its connection settings. Counter holds identifiers, broker and
 * authorization fields, a list of ApiInfo address sets, and an optional CounterExa with extra
 * settings for simulated accounts. Every property is a plain get/set over its backing field with
 * no validation, so the caller decides what may be null or empty. Counter's reference fields,
 * including ApiInfos and Extension, start null until assigned, so readers must check them before
 * use. CounterEx is the only type here with a non-default initial value, which is its SafeMode
 * string.
 */
using System.Collections.Generic;

namespace Flight.Company
{
    /// <summary>
    /// 实体类Counter 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    public class Counter
    {
        #region Model

        private CounterEx _Extension;
        /// <summary>
        /// Starts null. The getter returns this same list, so callers that add entries change the
        /// counter's own list.
        /// </summary>
        private List<ApiInfo> _ApiInfos;
        private string _AuthCode;
        private string _AuthFile;
        private string _BrokerID;
        private int _CounterID;
        private string _CounterName;
        /// <summary>
        /// Uses the CounterType from the Base namespace, not the CompanyType enum declared in this
        /// namespace.
        /// </summary>
        private Base.CounterType _CounterType;
        private string _OutCompanyID;
        private string _OutCounterID;
        /// <summary>
        /// This is a free-form string; nothing here restricts it to the FIX or API values named in
        /// its summary.
        /// </summary>
        private string _EntrustWay;

        /// <summary>
        /// 柜台号
        /// </summary>
        public int CounterID
        {
            set { _CounterID = value; }
            get { return _CounterID; }
        }

        /// <summary>
        /// 柜台名称
        /// </summary>
        public string CounterName
        {
            set { _CounterName = value; }
            get { return _CounterName; }
        }

        /// <summary>
        /// 柜台类型
        /// </summary>
        public Base.CounterType CounterType
        {
            set { _CounterType = value; }
            get { return _CounterType; }
        }

        /// <summary>
        /// 期货公司BrokerID
        /// </summary>
        public string BrokerID
        {
            set { _BrokerID = value; }
            get { return _BrokerID; }
        }

        public string AuthCode
        {
            set { _AuthCode = value; }
            get { return _AuthCode; }
        }


        /// <summary>
        /// API链接
        /// </summary>
        public List<ApiInfo> ApiInfos
        {
            set { _ApiInfos = value; }
            get { return _ApiInfos; }
        }
        /// <summary>
        /// 柜台AuthFile路径
        /// </summary>
        public string AuthFile
        {
            set { _AuthFile = value; }
            get { return _AuthFile; }
        }

        public string OutCompanyID
        {
            set { _OutCompanyID = value; }
            get { return _OutCompanyID; }
        }

        public string OutCounterID
        {
            set { _OutCounterID = value; }
            get { return _OutCounterID; }
        }

        /// <summary>
        /// 委托通道 FIX, API
        /// </summary>
        public string EntrustWay
        {
            set { _EntrustWay = value; }
            get { return _EntrustWay; }
        }

        /// <summary>
        /// 模拟盘时的参数扩展
        /// </summary>
        public CounterEx Extension
        {
            set { _Extension = value; }
            get { return _Extension; }
        }
        #endregion Model

    }


    public class CounterEx
    {
        /// <summary>
        /// 模拟盘时的穿透代码
        /// </summary>
        public string SafeMode
        {
            set { _SafeMode = value; }
            get { return _SafeMode; }
        }

        /// <summary>
        /// This default is used whenever SafeMode is never assigned. Assigning null replaces it
        /// with null rather than restoring the default.
        /// </summary>
        private string _SafeMode = "CTP00102";

        /// <summary>
        /// 模拟盘时的密码
        /// </summary>
        public string Password
        {
            set { _Password = value; }
            get { return _Password; }
        }

        /// <summary>
        /// Starts null, unlike SafeMode, which has a default.
        /// </summary>
        private string _Password;

        /// <summary>
        /// 是否行情需要使用SafeMode地址访问
        /// </summary>
        public bool IsQuoteNeedSafeMode
        {
            set { _IsQuoteNeedSafeMode = value; }
            get { return _IsQuoteNeedSafeMode; }
        }

        /// <summary>
        /// Starts false until assigned.
        /// </summary>
        private bool _IsQuoteNeedSafeMode;
    }

    /// <summary>
    /// 实体类ApiInfo 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    public class ApiInfo
    {
        #region Model

        /// <summary>
        /// Per its summary, this identifies the API type as a number; it starts at 0.
        /// </summary>
        private int _ApiID;
        private string _ApiName;
        private string _QuoteIP;
        /// <summary>
        /// A bool can hold only the two choices its summary names: true for voting and false for
        /// priority.
        /// </summary>
        private bool _IsFens;
        /// <summary>
        /// Kept separate from TradeIP and QuoteIP, so the displayed text can differ from either
        /// address.
        /// </summary>
        private string _DisplayIP;
        private string _TradeIP;

        /// <summary>
        /// API类型
        /// </summary>
        public int ApiID
        {
            set { _ApiID = value; }
            get { return _ApiID; }
        }

        /// <summary>
        /// API名
        /// </summary>
        public string ApiName
        {
            set { _ApiName = value; }
            get { return _ApiName; }
        }

        /// <summary>
        /// 交易IP
        /// </summary>
        public string TradeIP
        {
            set { _TradeIP = value; }
            get { return _TradeIP; }
        }

        /// <summary>
        /// 行情
        /// </summary>
        public string QuoteIP
        {
            set { _QuoteIP = value; }
            get { return _QuoteIP; }
        }

        /// <summary>
        /// 页面显示
        /// </summary>
        public string DisplayIP
        {
            set { _DisplayIP = value; }
            get { return _DisplayIP; }
        }

        /// <summary>
        /// 第二组节点采用表决,1为表决，0为优先
        /// </summary>
        public bool IsFens
        {
            set { _IsFens = value; }
            get { return _IsFens; }
        }
        #endregion Model

    }
}
