namespace Jalsavan.Sdk
{
    /// <summary>
    /// Fixed addresses for quotes, news, login, updates and futures account analysis. These are
    /// const fields, so C# copies each value into every assembly that reads it at build time.
    /// Changing a value here only takes effect in assemblies that are rebuilt against this one.
    /// None of these fields are consulted by HttpManager's replacement lookup. That lookup is keyed
    /// by UrlType and starts from PrivotecHttpReplaceUrl.ReplaceUrls, so an entry in
    /// HttpReplaceConfig.json cannot redirect any address in this class. Entries containing {0},
    /// {1} and so on are string.Format templates. The number and order of placeholders must match
    /// what callers pass, and any literal brace added to such a template has to be doubled.
    /// </summary>
    public class PrivotecHttpUrl
    {
        /// <summary>
        /// 首页
        /// </summary>
        public const string JalsavanUrl = "https://quotes-portal.example";

        /// <summary>
        /// The trailing slash is part of the value. Callers that append a relative path rely on it,
        /// so removing it would join the host and path without a separator.
        /// </summary>
        public const string BaseUrl = "http://basic.quotes-portal.example/";
        /// <summary>
        ///  标准版正式版本目录
        /// </summary>
        public const string ReleaseUrl = "http://privotec-download.quotes-portal.example/Version1/Standard/updater/latest_release.xml";
        /// <summary>
        /// 标准版体验版目录
        /// </summary>
        public const string ExperienceReleaseUrl = "http://privotec-download.quotes-portal.example/Version1/experience/updater/latest_release.xml";
        /// <summary>
        /// Win7标准版正式版本目录
        /// </summary>
        public const string Win7releaseUrl = "http://privotec-download.quotes-portal.example/Version2/Standard/updater/latest_release.xml";
        /// <summary>
        /// Win7标准版体验版目录
        /// </summary>
        public const string Win7experienceReleaseUrl = "http://privotec-download.quotes-portal.example/Version2/experience/updater/latest_release.xml";

        /// <summary>
        /// Served from the same update folder as the standard release manifest above. Moving the
        /// Version1/Standard folder means changing both this address and ReleaseUrl together.
        /// </summary>
        public const string RedUrl = "http://privotec-download.quotes-portal.example/Version1/Standard/updater/red.xml";

        /// <summary>
        /// 问财编辑部
        /// </summary>
        public const string WCUrl = "https://www.stock-search.example/yike/detail/auid/3c49f3b1e551e07c";
        /// <summary>
        /// 中通版块行业效应
        /// </summary>
        public const string ZTBXUrlTest = "http://zx.quotes-portal.example/file/app.php?appname=ztbx";

        /// <summary>
        /// 交易日接口
        /// </summary>
        public const string TradeDayUrl = "http://sp.quotes-portal.example/api/tradeday/get/";
        /// <summary>
        /// 获取财报、分红、季报、年指标测试环境
        /// </summary>
        public const string EarningsTestUrl = "http://software.dev-portal.example/yapi/mock/330/java-extended-api/strategy/earnings";
        /// <summary>
        /// 获取财报、分红、季报、年指标接口
        /// </summary>
        public const string EarningsUrl = "http://ai.quotes-portal.example/java-extended-api/strategy/earnings?";
        /// <summary>
        /// 资金流向
        /// </summary>
        public const string ZJLJUrl = "http://zx.quotes-portal.example/hsgt/shareinfo/getdata/?";
        /// <summary>
        /// 北向资金
        /// </summary>
        public const string NorthUrl = "http://zx.quotes-portal.example/offshorefunds/hsgt/historydata?";
        /// <summary>
        /// 恐贪指数
        /// </summary>
        public const string FyzztUrl = "http://hqstats.quotes-portal.example/fyzzt.php?";
        /// <summary>
        ///涨跌比
        /// </summary>
        public const string MarketUpsAndDownsUrl = "http://hqstats.quotes-portal.example/?market=USHA;USZA&datatype=zhangfustats_detail&callback=zhangfustats&date=0";
        /// <summary>
        /// 新北向资金
        /// </summary>
        public const string NewNorthUrl = "http://zx.quotes-portal.example/offshorefunds/hsgt/minutedata?";
        /// <summary>
        /// 涨停总结地址
        /// </summary>
        public const string JRZTUrl = "http://hqstats.quotes-portal.example/app.php?appname=jrzt";

        /// <summary>
        ///  新股申购(上市)
        /// </summary>
        public const string GetLaunched = "http://ai.quotes-portal.example/transfer/newshare/getlaunched";

        /// <summary>
        /// 新股申购（申购）
        /// </summary>
        public const string GetUrban = "http://ai.quotes-portal.example/transfer/newshare/geturban";

        /// <summary>
        /// 历史持仓分析接口
        /// </summary>
        public const string SecurityBelongsWidgetUrl = "http://10.0.13.103:8023/?funcid={0}&code={1}&market={2}";

        /// <summary>
        /// 名词解释
        /// </summary>
        public const string TableheaderUrl = "http://client.quotes-portal.example/tableheader/?allownum={0}&tableId={1}";

        /// <summary>
        /// {0} is the search text and is inserted verbatim, so callers must URL-encode it first.
        /// num=600 and stock_suffix=number are fixed query parameters sent on every request.
        /// </summary>
        public const string StockSuffixUrl = "http://zx.quotes-portal.example/i/index/index/app/19/?num=600&query={0}&stock_suffix=number";

        /// <summary>
        /// The path segment after adinfo selects one operating slot. It is part of the fixed
        /// address rather than a placeholder, so another slot needs another constant.
        /// </summary>
        public const string BigTradeAnlysisUrl = "http://sp.quotes-portal.example/ads/api/get/adinfo/167-1303/";

        /// <summary>
        /// Used as a fallback page address. It is HTTPS while most neighbouring addresses are plain
        /// HTTP, so it keeps the scheme shown here.
        /// </summary>
        public const string NotFindUrl = "https://www.quotes-portal.example/privotec/404";

        /// <summary>
        /// 安装包地址
        /// </summary>
        public const string DownloadUrl = "https://cloud.quotes-portal.example/storage/stockblock_jalsavan/union3/%26storetype%7E1%26reqtype%7Edownload";

        /// <summary>
        /// 一键登录
        /// </summary>
        public const string SmsloginUrl = "https://upass.quotes-portal.example/smslogin";

        /// <summary>
        /// 扫描登录页
        /// </summary>
        public const string ScanUrl = "https://upass.quotes-portal.example/scan";

        /// <summary>
        /// 微博登录页
        /// </summary>
        public const string WeiboUrl = "http://upass.quotes-portal.example/third?platform=pc&type=weibo";

        /// <summary>
        /// 微信登录
        /// </summary>
        public const string WeixinUrl = "http://upass.quotes-portal.example/wechatlogin/wxScanLogin?platform=qh_client";

        /// <summary>
        /// QQ登录页
        /// </summary>
        public const string QQUrl = "http://upass.quotes-portal.example/third?platform=pc&type=qq";

        /// <summary>
        /// 忘记密码页
        /// </summary>
        public const string ForgetUrl = "http://upass.quotes-portal.example/lostpass/index/";

        /// <summary>
        /// 注册页
        /// </summary>
        public const string RegisterUrl = "http://upass.quotes-portal.example/register?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=";

        /// <summary>
        /// 持仓链接
        /// </summary>
        public const string HoldstockUrl = "http://fund.quotes-portal.example/000001/holdstock.json";
        /// <summary>
        /// 大赛制订交易费说明
        /// </summary>
        public const string AcmakeUrl = "http://activity.quotes-portal.example/acmake/cache/975.html";
        /// <summary>
        /// 密码修改重置
        /// </summary>
        public const string ModifypasswdUrl = "http://upass.quotes-portal.example/bind/modifypasswd?app_flag={0}&redir=&bfid={1}";
        /// <summary>
        /// 交易密码验证
        /// </summary>
        public const string VerifypasswdUrl = "http://auth.quotes-portal.example/verify2?reqtype=verify_simple_passwd&userid={0}&sessionid={1}&show=1";

        /// <summary>
        /// 北向资金历史数据
        /// </summary>
        public const string ShareinfoUrl = "https://zx.quotes-portal.example/hsgt/shareinfo/getdata/?stockcode={0}&id=3&startdate={1}&enddate={2}";
        /// <summary>
        /// 北向资金历史数据（5分钟内缓存）
        /// </summary>
        public const string ShareinfoUrl2 = "https://zx.quotes-portal.example/hsgt/shareinfo/getdata/?stockcode={0}&id=1,2&startdate={1}&enddate={2}";

        /// <summary>
        /// 一账通帮助中心
        /// </summary>
        public const string PlatformUrl = "https://quant.quotes-portal.example/platform/html/help-api-yuan.html?t=-10#843/0";

        /// <summary>
        /// 策略选股
        /// </summary>
        public const string StockpickUrl = "https://www.stock-search.example/stockpick/search?typed=0&preParams=&ts=1&f=1&qs=client_new_sousuo&selfsectsn=&querytype=&searchfilter=&tid=stockpick&w=";

        /// <summary>
        /// 纳斯达克数据地址
        /// </summary>
        public const string NasdaqUrl = "http://upass.quotes-portal.example/ask?view=nasdaq&platform=pc";

        /// <summary>
        /// 沪深level2页面测试地址
        /// </summary>
        public const string Pclevel2TestUrl = "https://testm.quotes-portal.example/mobile/info/projects/pc/pc-level2/pclevel2.html?";

        /// <summary>
        /// 账户分析订单测试地址
        /// </summary>
        public const string OrderStatusTestUrl = "http://testm.quotes-portal.example/pay/unifiedorder/index.php?op=queryOrderStatus&orderid={0}&cookie_ticket={1}&cookie_user={2}";

        /// <summary>
        /// 资讯快讯测试接口
        /// </summary>
        public const string TestNewsUrl = "https://news.quotes-portal.example/field/20180315/603428775.shtml#code=1A0001";

        /// <summary>
        /// 操盘手（运营位）
        /// </summary>
        public const string ControlUrl = "https://sp.quotes-portal.example/ads/api/get/adinfo/179";

        /// <summary>
        /// 投顾服务
        /// </summary>
        public const string ServiceUrl = "https://sp.quotes-portal.example/ads/api/get/adinfo/188";

        /// <summary>
        /// 服务介绍
        /// </summary>
        public const string IntroUrl = "https://product.quotes-portal.example/l2/index.html?bfid=privotec_per.level2";

        /// <summary>
        /// 中金所退市
        /// </summary>
        public const string FuturesQuitUrl = "https://sp.quotes-portal.example/ads/api/get/adinfo/229";

        /// <summary>
        /// 中通版块功能说明页
        /// </summary>
        public const string FuntionUrl = "https://t.quotes-portal.example/pid_92670862.shtml";

        /// <summary>
        /// The only address here on a different host from the quotes and news services. Changing
        /// the quotes host therefore does not move this one.
        /// </summary>
        public const string TraceUrl = "http://apm.corp-portal.example/trace";
        /// <summary>
        /// 详细信息，港股通指数
        /// </summary>
        public const string HKsourceUrl = "http://ai.quotes-portal.example/trace/stock/index/indexid/625490/code/{0}/market/{1}/skinname/{2}/";
        /// <summary>
        /// 详细信息，指数（除恒生指数）
        /// </summary>
        public const string sourceUrl = "http://ai.quotes-portal.example/trace/stock/index/indexid/723604/code/{0}/market/{1}/skinname/{2}/";
        /// <summary>
        /// 详细信息,恒生指数
        /// </summary>
        public const string sourceUrl2 = "http://ai.quotes-portal.example/trace/stock/index/code/{0}/indexname/{1}/timestamp/{2}/market/{3}/skinname/{4}/";
        /// <summary>
        /// 支付
        /// </summary>
        public const string PayUrl = "https://mall.quotes-portal.example/center/pay/product/info/221,12,0/";
        /// <summary>
        /// 账号分析
        /// </summary>
        public const string OrderUrl = "http://500order.quotes-portal.example:8081";

        /// <summary>
        /// 正常状态栏
        /// </summary>
        public const string App13Url = "http://zx.quotes-portal.example/i/index/index/app/13/q/{0}/c/7";

        /// <summary>
        /// 最新资讯 （顶部跑马灯）
        /// </summary>
        public const string NewsInfoUrl = "https://news.quotes-portal.example/siteapi/cota_news/getNews/?track=openapi&id=1219&token=YOUR_NEWS_API_TOKEN";

        /// <summary>
        /// 注册地址
        /// </summary>
        public const string RegUrl = "https://upass.quotes-portal.example/wechatlogin/wxscanyk?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=&guname={2}&guserid={3}&platform=qh_client";

        /// <summary>
        /// 涨停(涨停说明)
        /// </summary>
        public const string GetLimitUrlB2CUrl = "http://www.stock-search.example/stockpick/search?typed=0&preParams=&ts=1&f=1&qs=client_new_sousuo&selfsectsn=&querytype=&searchfilter=&tid=stockpick&w=";

        /// <summary>
        /// Ends with "userid=" and has no placeholder. Callers append the user id directly to the
        /// end, so nothing may be added after the equals sign.
        /// </summary>
        public const string ForceGetCookieUrl = "http://upass.quotes-portal.example/docookie2.php?userid=";

        ///<summary>
        ///信号系统地址
        ///</summary>
        public const string SEQUrl = "http://news.quotes-portal.example/field/{0}/SEQ.shtml?";
        /// <summary>
        /// 客户端委托页面地址
        /// </summary>
        public const string Level2sendUrl = "http://client.quotes-portal.example/html/level2send/index.html";

        /// <summary>
        /// 资讯-发现彩蛋
        /// </summary>
        public const string TransferLhrUrl = "http://lhr.ai.quotes-portal.example/transfer/index/index/?app={0}&code={1}";

        ///<summary>
        ///资讯-发现彩蛋
        ///</summary>
        public const string TransferAIUrl = "http://ai.quotes-portal.example/transfer/index/index/?app={0}&code={1}";

        /// <summary>
        /// 医生
        /// </summary>
        public const string DoctorUrl = "http://doctor.quotes-portal.example/";

        /// <summary>
        /// 外盘期货自选列表
        /// </summary>
        public const string ForeignFuturesUrl = "https://ftapi.quotes-portal.example/futgwapi/api/market/v1/abroadQuote/getAbroadQuoteList";
        /// <summary>
        /// 期货公司信息接口
        /// </summary>
        public const string UrlQsNameAndID = "https://m.futures-broker.example/futures/ctp_address.xml";

        /// <summary>
        /// 条件单风险揭示
        /// </summary>
        public const string UrlConditionRiskAgreement = "https://comment.quotes-portal.example/futures/riskagreement/index.html#showButton=true&type=pc";

        /// <summary>
        /// 预约超级价戳超级滑价开通页
        /// </summary>
        public const string UrlCondOver = "https://focus.quotes-portal.example/special/phone/wapsubject_33147.shtml?devicetype=pc";

        /// <summary>
        /// 止损步长开通页
        /// </summary>
        public const string StopLossUrl = "https://focus.quotes-portal.example/special/phone/wapsubject_33149.shtml?devicetype=pc";

        /// <summary>
        /// 鼠标下单默认设置 3.0.24 pid页面上下文
        /// </summary>
        public const string MouseOrderInsterction = "https://t.quotes-portal.example/pid_261131654.shtml";

        /// <summary>
        /// 期货账户分析灰度接口
        /// </summary>
        public const string AccountAnalyzeGraySwitch = "https://ftapi.quotes-portal.example/futgwapi/api/account/config/v1/gray_scale";
        /// <summary>
        /// 期货账户分析lua版本号接口
        /// </summary>
        public const string AccountAnalyzeLuaVersion = "https://ftapi.quotes-portal.example/futgwapi/api/account/config/v1/lua_version";
        /// <summary>
        /// 期货账户分析lua下载接口
        /// </summary>
        public const string AccountAnalyzeLuaDownload = "https://ftapi.quotes-portal.example/futgwapi/api/account/v1/account/script/download?key=futures_account_strategy_lua&mark={0}";
        /// <summary>
        /// 获取加密key
        /// </summary>
        public const string AccountAnalyzeEncryptKey = "https://ftapi.quotes-portal.example/futgwapi/security/rsa/key";
        /// <summary>
        /// 期货账户模拟分析
        /// </summary>
        public const string AccountAnalyzeMoniAnalysis = "https://ftapi.quotes-portal.example/futgwapi/api/simulation/v1/accountAnalysis/analysis?";
        /// <summary>
        /// 期货账户模拟获取分析状态
        /// </summary>
        public const string AccountAnalyzeMoniGetAnalysisStatus = "https://ftapi.quotes-portal.example/futgwapi/api/simulation/v1/accountAnalysis/getAnalysisStatus?";
        /// <summary>
        /// 期货账户模拟获取交易详情
        /// </summary>
        public const string AccountAnalyzeMoniTransacations = "https://ftapi.quotes-portal.example/futgwapi/api/simulation/v1/accountAnalysis/tradeInfo?";
        /// <summary>
        /// 期货账户实盘交易标记
        /// </summary>
        public const string BSMarkTransactions = "https://ftapi.quotes-portal.example/futgwapi/api/account/pc/account_analysis/v1/bs_point";
        /// <summary>
        /// 期货账户实盘交易标记详情
        /// </summary>
        public const string BSMarkTransactionsDetails = "https://ftapi.quotes-portal.example/futgwapi/api/account/pc/account_analysis/v1/appoint_contract_trade_info";

        /// <summary>
        /// 云服务风险揭示协议
        /// </summary>
        public const string CloudServiceRiskDisclosure = "https://mams.quotes-portal.example/new/server/html/51829.html";
        /// <summary>
        /// 策略联动投资协议
        /// </summary>
        public const string GridStrategyRiskAgreement = "https://mams.quotes-portal.example/new/server/html/51830.html";
    }
}
