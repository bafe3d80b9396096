/*
 * Named integer function numbers for HS requests, pushes and queries, so callers can refer to them
 * by name instead of by raw value. These are const fields, which C# inlines into every assembly
 * that reads them, so a changed value takes effect elsewhere only after those assemblies are
 * recompiled. Values are grouped by name rather than by number: the three connection and
 * authentication codes are consecutive, and the heartbeat and report subscription codes form one
 * run.
 */
namespace Flight.TradeCore
{
    public class HsFunctionCode
    {
        /// <summary>
        /// GETCONNECTID, CLIENTAUTH and SYSINFOSUBMIT take consecutive values, so inserting a code
        /// between them means renumbering.
        /// </summary>
        public const int GETCONNECTID = 331480;
        public const int CLIENTAUTH = 331481;

        public const int SYSINFOSUBMIT = 331482;
        
        public const int LOGIN = 331100;
        
        public const int LOGINLOG = 338401;
        
        public const int ORDER = 338202;
        
        public const int ARGORDER = 338204;
        
        public const int CANCELORDER = 338217;
        
        public const int QUERYPOSITION = 338303;
        
        public const int QUERYPOSITIONDETAIL = 338307;
        
        public const int QUERYFUND = 338300;
        
        public const int QUERYORDER = 338301;
        
        public const int QUERYEXECUTION = 338302;
        
        /// <summary>
        /// ONHEART through PUSHREPORT are one consecutive run; keep them together when adding
        /// report-related codes.
        /// </summary>
        public const int ONHEART = 620000;
        
        public const int SUBREPORT = 620001;
        
        public const int UNSUBREPORT = 620002;
        
        public const int PUSHREPORT = 620003;
        
        public const int QUERYTRANSFERSERIAL = 332250;
        
        public const int QUERYHISTRANSFERSERIAL = 339204;
        
        public const int QUERYBANKBALANCE = 332253;
        
        public const int BANKTRANSFER = 332200;
        
        public const int CLIENTBANK = 331157;
        
        public const int MODIFYPASSWORD = 331101;
        
        public const int QUERYCONTRACTINFO = 330851;
        
        public const int QUERYCOMMISSIONRATIO = 338304;
        
        public const int QUERYMARGINRATIO = 338305;
        
        public const int QUERYNOTICE = 338422;
        
        public const int LOGINACTION = 338400;
        
        public const int QUERYSETTLEMENTINFO = 339851;
        
        public const int SETTLEMENTINFOCONFIRM = 331851;
        
        public const int QUERYACCOUNTINFO = 331150;
        
        public const int QUERYHISORDER = 339852;
        
        public const int QUERYHISEXECUTION = 339853;
        
        public const int CFMMCTradingAccountKey = 330855;
        
        public const int QUERYSYSCONFIG = 338332;
        
        public const int EXECORDER = 338205;
        
        public const int CANCELEXECORDER = 338206;
        
        public const int QUERYEXECORDER = 338328;
        
        public const int GETQUOTE = 338218;
        
        public const int QUERYFORQUOTE = 338311;
    }
}
