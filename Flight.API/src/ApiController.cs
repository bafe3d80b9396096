using Flight.Base;
using System;

namespace Flight.API
{
    /// <summary>
    /// 产品类型
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// 传统版
        /// </summary>
        Flight,
        /// <summary>
        /// 赋能版
        /// </summary>
        Privotec,
        /// <summary>
        /// 智能交易版
        /// </summary>
        IntelligenceTrade,
        // products that Flight.Quote and Flight.Sdk tell apart
        BossClient, CloudBossClient, TradeClient, Stk, QQH, Stock, MarketSdk, PLUS,
        /// <summary>
        /// 模拟版 (contracts come from the quote service, not the counter)
        /// </summary>
        pnet模拟,
        pnet法米特模拟,
        // the data process's name for the platform product (Product.Data), which bridges as Privotec
        期权 = Privotec,
        // no product connected (Flight.Product's senders then stay silent)
        None = -1,
        FutureDS,
        Invalid = None, Pad = 100, ProductQrqs = 101, Embeded = 102, Garvitia = 103,
        // editions the stock-option, multi-account and search windows tell apart
        Admin = 102, Api, FE, ManagerProduct, Normal, PrivotecOtc, SpecialPersonal, Trade, WJZSE,
        // editions Product.Base's chart group and layout page tell apart; no known values for them (values chosen here)
        IntelliTrade = IntelligenceTrade, I = 111, MultWinIntelliTradeFutureForec, Flight_Option, Flight_Future, FlightLine, DVMP,
        // Flight.Product's names: the platform product the data process sets (期权), the in-process build whose futures widget shares the host's resources as the stock-option one does under Trade
        FuturesPro = Privotec, Pc = Privotec, HC = Trade,
        // editions Flight.Product's boards and main window tell apart; no known values for them (values chosen here)
        Common = 117, Exchange = 118, Guara = 119, HeYing = 120, Juhai = 121, Seat = 122, Standalone = 123,
    }

    public class ApiController
    {

        private static object lockobject = new object(); 
        private static ApiController _instance = null;
        /// <summary>
        /// Created lazily under the lock on first access, so there is one instance per process.
        /// </summary>
        public static ApiController Instance
        {
            get
            {
                lock (lockobject)
                {
                    //如果类的实例不存在则创建，否则直接返回
                    if (_instance == null)
                    {
                        _instance = new ApiController();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// 默认赋能版
        /// </summary>
        public ProductType ProductType { get; set; } = ProductType.Privotec;

        /// <summary>
        /// Stays zero when no ParentWnd argument is given.
        /// </summary>
        public nint ParentIntPtr { get; set; }

        private bool inited = false;

        private DllMessageAPI communication { get; set; }

        public event DelegateReceiveGolbal OnApiControllerReceiveMsg;

        private ApiController()
        {
        }

        /// <summary>
        /// 初始化进程间通信
        /// </summary>
        public void Initcommunication()
        {
            // Creates the bridge whatever ProductType is. The null check, shared with Init, keeps
            // threads from starting twice and the handler from being attached twice.
            if (communication == null)
            {
                communication = new DllMessageAPI();
                communication.OnReceiveGolbalMsg += Communication_OnReceiveGolbalMsg;
            }
        }

        /// <summary>
        /// 控制器初始化，接受主程序参数，自适应登录界面，主界面
        /// </summary>
        /// <param name="args"></param>
        public void Init(string[] args)
        {
            // Only the first call with non-empty args takes effect. A null or empty args returns
            // before inited is set, so a later call still runs.
            if (inited)
                return;
            // 判断是否支持进程间通信
            // 赋能版和智能下单板两个产品支持进程间通讯
            if (args == null || args.Length == 0)
                return;
            foreach (var arg in args)
            {
                // Expects "ParentWnd=12345". For "a=b=c", only the first two pieces are read.
                var items = arg.Split('=');
                if (items.Length <= 1)
                    continue;
                if (items[0] == "ParentWnd")
                {
                    // A failed parse leaves winhand 0, so ParentIntPtr becomes zero and overwrites
                    // any earlier value. If ParentWnd repeats, the last one wins.
                    int.TryParse(items[1], out int winhand);
                    ParentIntPtr = new IntPtr(winhand);
                }
            }
            // ProductType must be set before Init. For Flight no bridge is made, so Send and
            // SendAsync return 0 and NotifyReciveDllMsgAsync does nothing.
            if (this.ProductType == ProductType.Privotec || this.ProductType == ProductType.IntelligenceTrade)
            {
                if (communication == null)
                {
                    communication = new DllMessageAPI();
                    communication.OnReceiveGolbalMsg += Communication_OnReceiveGolbalMsg;
                }
            }
            inited = true;
        }

        private void Communication_OnReceiveGolbalMsg(MsgType msgType, string msg)
        {
            OnApiControllerReceiveMsg?.Invoke(msgType, msg);
        }


        /// <summary>
        ///  异步发送
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public int SendAsync(MsgType msgType, string msg)
        {
            // Returns 0 both when there is no bridge and after queuing.
            if (communication == null)
                return 0;
            return communication.SendAsync(msgType, msg);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public int Send(MsgType msgType, string msg)
        {
            if (communication == null)
                return 0;
            return communication.Send(msgType, msg);
        }
        ///<summary>
        /// 外部消息回调设置
        ///</summary>
        public Action<int, string> ReceiveDllMsgAction { set { if (communication != null) communication.ReceiveDllMsgAction = value; } }

        ///<summary>
        /// 接收外部消息 传入外部的纯字符内容
        ///</summary>
        ///<param name="msgType">消息类型</param>
        ///<param name="msg">消息体</param>
        public void NotifyReciveDllMsg(int msgType, string msg)
        {
            // Does nothing until Init or Initcommunication has created the bridge.
            if (this.communication == null)
                return;
            this.communication.NotifyReciveDllMsg(msgType, msg);
        }

        ///<summary>
        /// 接收外部消息 界面线程不会阻塞
        ///</summary>
        ///<param name="msgType">消息类型</param>
        ///<param name="msg">消息体</param>
        public void NotifyReciveDllMsgAsync(int msgType, string msg)
        {
            if (this.communication == null)
                return;
            this.communication.NotifyReciveDllMsgAsync(msgType, msg);
        }
    }
}
