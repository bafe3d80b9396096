using System;

namespace Flight.TradeCore
{
    /// <summary>
    /// Function numbers for the broker's service requests.
    /// </summary>
    public class FixBussinessCode
    {
        /// <summary>
        /// 客户号登录
        /// </summary>
        public const Int32 FUNC_QH_KHHLOGIN = 16468;

        /// <summary>
        /// 退出接口
        /// </summary>
        public const Int32 FUNC_QH_WEBLOGOUT = 16338;

        /// <summary>
        /// 修改密码
        /// </summary>
        public const Int32 FID_ModifyPassword = 11010;

        /// <summary>
        /// 银证转账-银行账户查询
        /// </summary>
        public const Int32 FUNC_YZZZ_YHCSCX = 12501;

        /// <summary>
        /// 查询出入金账户细缆
        /// </summary>
        public const Int32 FID_QryBankAccount = 12502;

        /// <summary>
        /// 银证转账-可转账账户总额查询
        /// </summary>
        public const int FIX_QryBankBalance = 12506;

        /// <summary>
        /// 登录接入用户令牌申请，这里是API的登录应答
        /// </summary>
        public const Int32 FUNC_JGZX_REQUSERTOKEN = 150103;
        /// <summary>
        /// 客户信息查询
        /// </summary>
        public const int FUNC_QH_CXKHJYBM = 16106;
        /// <summary>
        /// 资金往来查询
        /// </summary>
        public const int FUNC_YZZZ_CXDRZQLS = 12551;
        /// <summary>
        /// This shares the value 12551 with FUNC_YZZZ_CXDRZQLS, so a response cannot be told apart
        /// by its number alone.
        /// </summary>
        public const int FUNC_YZZZ_ZZJGCX = 12551;
        public const int FUNC_BrokerAndBank = 12507;
        public const int FID_QrySettlementInfo = 16167;
        public const int FUNC_QH_KHZJJSDQR = 16169;
        /// <summary>
        /// 账户资金查询 
        /// </summary>
        public const int FUNC_QH_CXZJZK = 16303;
        /// <summary>
        /// 查询客户持仓
        /// </summary>
        public const int FID_QryPosition = 16154;
        /// <summary>
        /// 成交明细查询
        /// </summary>
        public const int FUNC_QH_KHFBCJCX = 16161;
        /// <summary>
        /// 合约代码查询
        /// </summary>
        public const int FUNC_QH_CXHYDM = 16203;
        /// <summary>
        /// 合约行情
        /// </summary>
        public const int FUNC_QH_CXHYHQ = 16302;
        /// <summary>
        /// 委托
        /// </summary>
        public const int FUNC_QH_DRWT = 16150;
        /// <summary>
        /// 交易所委托
        /// </summary>
        public const int FUNC_QH_JYSTLWT = 16116;
        /// <summary>
        /// 客户持仓查询
        /// </summary>
        public const int FUNC_QH_DHCCCX = 16154;
        /// <summary>
        /// 客户委托查询
        /// </summary>
        public const int FUNC_QH_DRKHWTCX = 16151;
        /// <summary>
        /// Order cancel; FUNC_QH_JYSTLCD below is the exchange-level counterpart of
        /// FUNC_QH_JYSTLWT.
        /// </summary>
        public const int FUNC_QH_WTCD = 16153;
        public const int FUNC_QH_JYSTLCD = 16117;
        public const int FUNC_KH_CXZL = 14011;
        /// <summary>
        /// 客户手续费率查询
        /// </summary>
        public const int FUNC_QH_KHSYFL = 16390;
        /// <summary>
        /// 历史持仓配对明细查询
        /// </summary>
        public const int FUNC_QH_KH_CXPCMX = 16168;
        /// <summary>
        /// 历史客户配对损益查询
        /// </summary>
        public const int FUNC_QH_LSKHPCYK = 16168;

        public const int FUNC_QH_STATUS = 16896;

        /// <summary>
        /// 查询交易所状态
        /// </summary>
        public const Int32 FUNC_CSZT = 15051;
    }
}
