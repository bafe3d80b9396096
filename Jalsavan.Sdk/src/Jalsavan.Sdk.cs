/*
 * Keeps a static table that maps UrlType keys to web addresses or address templates for pages,
 * news feeds, account services and draw-line sharing. Most addresses are declared as string
 * constants. The static constructor copies them, plus a block of inline literals at its end, into
 * the ReplaceUrls dictionary before that property is first read or an instance is first created.
 * Callers look up a key. Where the template has {0}-style placeholders, they fill them in
 * composite format order; templates that end in '=' or '?' instead expect text to be appended.
 * Because the dictionary is public and settable, a lookup returns whatever was last stored under
 * the key, not necessarily the constant declared here.
 */
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The class holds only constants, one static dictionary and a static constructor. The public
    /// parameterless instance constructor does no work, so creating an instance adds nothing beyond
    /// running the static constructor if it has not run yet. Private constants are reachable from
    /// outside only through ReplaceUrls, while public ones can also be read directly. A const read
    /// is compiled into the caller as a literal, so it neither goes through the dictionary nor
    /// triggers the static constructor. It also won't see a value later stored in ReplaceUrls under
    /// the matching key.
    /// </summary>
    public class PrivotecHttpReplaceUrl
    {
        //开户注册
	private const string RegisterBaseUrl = "https://upass.finportal.example/register";
        // 意见反馈页面
        private const string FeedBackUrl = "http://sp.finportal.example/liuyan/new/wen/version/3/projectid/122/userid/{0}/projectVersion/{1}";

        // 社区页面
        private const string CommunityUrl = "https://fupage.finportal.example/community/pc/ften.html?code={0}&tagName={1}";

        //画线社区
        private const string DrawlineCommunityUrl = "https://fupage.finportal.example/community/pc/ften-drawline.html?market={0}&hqCode={1}";

        // 基差分析页面
        private const string BaseBasisUrl = "https://fupage.finportal.example/projects/pc/basisanalysis/details.html?code={0}&theme={1}";

        // 社区
        // 个人页面
        private const string UserPersonalPageUrl = "https://fupage.finportal.example/community/pc/ucenter.html?userId={0}";

        // 上传社区图片
        private const string UrlCommunityUploadImg = "http://ftapi.finportal.example/futgwapi/api/news/v1/community/uploadSnsSpace";

        // 发表页面图片
        private const string UrlCommunityWithImg = "https://fupage.finportal.example/community/pc/editor.html?code={0}&tagName={1}&img={2}";

        //持仓分析
        private const string PositionAnalysisUrl = "https://fupage.finportal.example/projects/pc/pc-qht/index.html?code={0}&theme={1}";

        //展示导入窗口的Widget
        private const string ShowImportWindowsWidgetUrl = "https://t.finportal.example/pid_87106976.shtml";
        // 涨停报喜
        private const string ZTBXUrl = "http://hqstats.finportal.example/app.php?appname=ztbx";

        // 快速财讯
        private const string FutureExpressNewsUrl = "http://news.finportal.example/field/{0}/{1}.shtml?#view_type=desktop_client";

        // 国外期货新闻
        private const string ForeignFuturesNewsUrl = "https://ftapi.finportal.example/futgwapi/api/news/v1/news/jalsavanNews?market=qh&code={0}&pageNum={1}";

        // 期货头条,个股相关新闻
        private const string FuturesNewsUrl = "https://ftapi.finportal.example/futgwapi/api/news/time_news/v1/news_list?code={0}&page={1}&page_size={2}&market_id={3}&review_version=false";

        // 期权头条,个股相关新闻
        private const string FuturesOptionNewsUrl = "https://ftapi.finportal.example/futgwapi/api/news/time_news/v1/news_list?code={0}&page={1}&page_size={2}&market_id={3}&review_version=false";

        // 昨日涨停
        public const string ZRZTUrl = "http://hqstats.finportal.example/app.php?appname=zrzt&date={0}";

        // 连续涨停
        private const string LXLRZTUrl = "http://hqstats.finportal.example/app.php?appname=lxlrzt";
        // 行情刷新地址
        private const string Pclevel2Url = "https://fupage.finportal.example/pc-level2/pclevel2.html?";
        //判断用户是否已开通  
        private const string GetleftdaysUrl = "http://sp.finportal.example/ca/userpro/getleftdays/sid/36/";
        //索引页面
        private const string IndexUrl = "https://product.finportal.example/l2/index.html";
        //在线新开户地址
        private const string NewRegisterUrl = "http://upass.finportal.example/register?act=enter_client&guname={0}&guserid={1}";
        //游客开户地址
        private const string GuestRegisterUrl = "http://upass.finportal.example/wechatlogin/wxscanyk?act=enter_client" +
                  "&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=&guname={2}&guserid={3}&platform=qh_client";
        /// <summary>
        /// 注册并绑定
        /// </summary>
        private const string RegisterAndBind = "http://upass.finportal.example/register/active";
        //用户圈
        private const string CircleUrl = "https://t.finportal.example/circle/187014/";
        //期货专区FAQ
        private const string FrontkUrl = "http://help.finportal.example/faq/front/1/";
        //登录失败说明
        private const string Main2Url = "http://help.finportal.example/faq/front/1/main#2-登录失败";
        //联系我们
        private const string Main1Url = "http://help.finportal.example/faq/front/1/main#1-联系我们";

        //基差数据查询
        private const string BasisDataQueryUrl = "https://ftapi.finportal.example/futgwapi/api/market/v1/basisData/getTrendData?contract={0}&spotIndexId={1}";
        // 开通了价值加服务
        private const string ValueaddedserviceeUrl = "https://ftapi.finportal.example/futgwapi/api/account/v1/valueaddedservice/authenticate";

        //活动
        private const string PidUrl = "https://t.finportal.example/pid_81117356.shtml";
        /// <summary>
        /// Second activity page, kept beside PidUrl under the same heading. Both are fixed
        /// addresses with no placeholders, and each is registered under its own key (PidUrl and
        /// Pid2Url), so a lookup of one never returns the other.
        /// </summary>
        private const string Pid2Url = "https://t.finportal.example/pid_116109934.shtml";

        //   期货行操作手册H5页面
        private const string YikeUrl = "https://www.finsearch.example/yike/detail/auid/3c49f3b1e551e07c";

        //6k4255电子客服点击
        private const string Adinfo218Url = "https://sp.finportal.example/ads/api/get/adinfo/218";
        // 自选股
        private const string SelfStockUrl = "http://ai.finportal.example/stockapi/recommend/{0}";

        // 静默升级
        private const string UpdateUrl = "http://ai.finportal.example/java-extended-api/voyageversion/getVersionInfo?";

        // 意见反馈流程
        private const string LiuyanUrl = "https://sp.finportal.example/liuyan/new/wen/version/2";

        // 快讯
        private const string RequestNewsLastestUrl = "https://news.finportal.example/tapp/news/push/stock/?page=1&trace=futures";

        // 加载更多快讯
        private const string RequestNewsMoreUrl = "https://news.finportal.example/tapp/news/push/stock/?trace=futures";

        // 影响力快讯
        private const string PCNewsUrl = "http://comment.finportal.example/gcx/pcnews_gjkx|gjsgd_0_100_renderLatestNews_jsonp/";

        // 获取品种详情相关链接
        private const string FInfoIndexUrl = "http://goodsfu.finportal.example";

        // 24小时播报
        private const string HourScrollUrl = "http://news.finportal.example/clientinfo/24hourscroll.html";

        // 财经头条
        private const string FinancialHeadlinesUrl = "http://news.finportal.example/clientinfo/finance.html";

        // 宏观经济
        private const string MacroeconomicUrl = "http://news.finportal.example/cjzx_list/";



        // K线模型
        private const string KlineMode = "https://t.finportal.example/circle/278263/";

        /// <summary>
        /// Account-opening page with no query string or placeholders, registered under
        /// UrlAccountOpen. It is separate from the register constants above (RegisterBaseUrl,
        /// NewRegisterUrl, GuestRegisterUrl), which sit on another host; NewRegisterUrl and
        /// GuestRegisterUrl also carry guname/guserid placeholders that this one lacks.
        /// </summary>
        private const string UrlAccountOpen = "https://fupage.finportal.example/projects/pc/account-open/index.html";

        /// <summary>
        /// Holds exactly the same address as KlineMode, but the two are separate constants
        /// registered under separate keys (UrlUpdateHistory and KlineMode). Editing one string
        /// leaves the other key's address unchanged, so a change meant for both has to be made
        /// twice.
        /// </summary>
        private const string UrlUpdateHistory = "https://t.finportal.example/circle/278263/";

        /// <summary>
        /// Ends in 'contract=' with no {0} placeholder, so the contract code has to be appended to
        /// the string rather than formatted in. string.Format ignores surplus arguments, so
        /// formatting this template would return it with the contract still missing. Registered
        /// under PositionBasisFieldUrl, which is distinct from BasisDataQueryUrl, whose template
        /// takes the contract at {0} and a spot index id at {1}.
        /// </summary>
        private const string PositionBasisFieldUrl = "https://ftapi.finportal.example/futgwapi/api/market/v1/basisData/getContractList?contract=";

        /// <summary>
        /// Fixed endpoint with no placeholders or query string, registered under UrlDelayedVariety
        /// beneath the delayed-quote heading. A lookup returns it ready to use with no formatting
        /// step.
        /// </summary>
        private const string UrlDelayedVariety = "https://ftapi.finportal.example/futgwapi/api/market/outer_disc/v1/delayed_variety";

        // 广告位
        private const string UrlAdOperation = "https://adm.finportal.example/interface/ad/recommend?appid=15&userid=nouser&platform=pc&versionid={0}";

        // 期货直播
        private const string UrlLiveView = "https://fupage.finportal.example/projects/m/livechannel/index.html?isPc=1&theme={0}";

        /// <summary>
        /// Template with two placeholders: {0} fills the contract parameter and {1} the type
        /// parameter, in that order. For example, formatting with ("X", "1") yields
        /// '...get_info?contract=X&amp;type=1'. Formatting with a single argument throws
        /// FormatException because index 1 has no value. Registered under UrlSwapMonth.
        /// </summary>
        private const string UrlSwapMonth = "https://ftapi.finportal.example/futgwapi/api/market/swap_month/v1/get_info?contract={0}&type={1}";

        //境外期货
        private const string ForeignFuturesUrl = "https://ftapi.finportal.example/futgwapi/api/market/v1/abroadQuote/getAbroadQuoteList";

        //order_app查询订单状态
        private const string OrderStatusUrl = "http://pay.finportal.example/unifiedorder/index.php?op=queryOrderStatus&orderid={0}&cookie_ticket={1}&cookie_user={2}";

        //指数详情介绍页
        private const string UrlCommodityIndexIntroduction = "https://fupage.finportal.example/projects/m/qht/view/jalsavanIndex.html?code={0}&theme={1}&type=pc";

        /// <summary>
        /// Industry-chain page where {0} is the code and {1} the theme, while pc=qht is fixed.
        /// UrlCMRIndustryChain targets a sibling page but takes three arguments with marketid first
        /// (marketid, code, theme). Arguments built for one key would therefore land in the wrong
        /// fields if reused for the other.
        /// </summary>
        private const string UrlIndustryChain = "https://fupage.finportal.example/industry-chain/index.html?code={0}&pc=qht&theme={1}";

    
        //打猎-贵金属
        private const string UrlHuntGoldVariety = "https://ftapi.finportal.example/ljapi/futures/contract/basic/";
        //打猎-贵金属期权合约查询
        private const string UrlHuntGoldOptionVariety = "https://ftapi.finportal.example/futgwapi/api/market/v1/options/market/info";

        //持仓页面跳转股票详情-含etf
        private const string UrlEtfHlodStock = "https://eq.finportal.example/open/api/etf_tab/v1/fund/stock/list?market={0}&stockcode={1}&limit=10000&order_type=0";
        //持仓页面etf页面跳转到前十大重仓
        private const string UrlEtfTopTenHlodStock = "http://ai.finportal.example/fund/api/toptenstock?code={0}";
        //资金看涨品种流入资金流出资金
        private const string UrlKindCapitalFlow = "https://fupage.finportal.example/projects/m/marketoverview/liquidity.html?type=pc&theme={0}";
        //全品种多空指数流入资金流出资金
        private const string UrlAllKindBullAndBearIndex = "https://fupage.finportal.example/projects/m/marketoverview/assortment.html?type=pc&theme={0}";
        //行情大盘涨跌统计
        private const string UrlMainRiseFallOverView = "https://ftapi.finportal.example/futgwapi/api/market/market_panorama/v1/rise_fall_over_view";
        //查询品种净流入资金流出资金
        private const string UrlCommodityCapital = "https://ftapi.finportal.example/futgwapi/api/market/v1/capital";
        //查询品种同比环比额
        private const string TradeDayAndTimeUrl = "https://dq.finportal.example/fuyao/trend_linkage_trading_date/trade/v1/base/data_time?code={0}&new_market={1}&start={2}&end={3}";

        /// <summary>
        /// 请求二级开通状态
        /// </summary>
        public const string RequestLevel2NeedActivatedUrl = "https://ftapi.finportal.example/futgwapi/api/account/cffe_level2/v1/activation_required";
        /// <summary>
        /// 上传开通二级请求
        /// </summary>
        public const string ActivateLevel2Url = "https://ftapi.finportal.example/futgwapi/api/account/cffe_level2/v1/upload_activation";

        /// <summary>
        /// 区分海外来源
        /// </summary>
        public const string DistinguishLevel2SourceUrl = "https://authapp.finportal.example/ext/crm/cloud-software/productInfo/push/v1/judge_level2_platform";

        /// <summary>
        /// 跳转CM实时行情超市
        /// </summary>
        private const string UrlCMERealtime = "https://fupage.finportal.example/small-payment/cme-pc-introduce.html?";
        //CM查看是否已经完成理赔
        private const string UrlCMERealtimeIsTrialed = "https://ftapi.finportal.example/futgwapi/api/account/vas/v2/cme/trial/is_trialed";

        //创建项目-链路跳转
        private const string UrlCMRIndustryChain = "https://fupage.finportal.example/industry-chain/outside.html?marketid={0}&code={1}&pc=qht&theme={2}";

        /// <summary>
        /// 交易客户端-智能拆单运营入口
        /// </summary>
        private const string UrlSmartTrade = "https://fupage.finportal.example/operate-activity/pc-algorithm-splitting.html?url={0}";
        /// <summary>
        /// 智能拆单使用说明
        /// </summary>
        private const string UrlSmartTradeInsterction = "https://fupage.finportal.example/operate-activity/pc-algorithm-splitting-rule.html?theme={0}";

        /// <summary>
        /// 我的二级策略设置
        /// </summary>
        private const string Level2All = "https://fupage.finportal.example/operate-activity/pc-value-added.html?url={0}&theme={1}";

        /// <summary>
        /// 合约简介
        /// </summary>
        private const string UrlOptionContractBrief = "https://fupage.finportal.example/projects/m/contract-brief/index.html?code={0}&pc=qht&theme={1}";

        //画线共享云端数据匹配接口
        public const string GetDrawLineMetaDataUrl = "https://drawline.finportal.example/metadata/lines/v1/metadata_horizontal?market={0}&hq_code={1}&source=1";
        //获取云端分配的ID接口
        public const string GetDrawLineCloudIDUrl = "https://drawline.finportal.example/metadata/lines/v1/id?count={0}";
        //画线共享上传接口
        public const string UploadDrawLineToCloudUrl = "https://drawline.finportal.example/metadata/lines/v1/add_line";
        //画线共享更新至云端
        public const string UploadModifiedLineToCloudUrl = "https://drawline.finportal.example/metadata/lines/v1/update_line";
        //画线共享下载线条接口
        public const string DownloadDrawlineUrl = "https://drawline.finportal.example/storage/lines/v2/download";
        //画线共享删除线条接口
        public const string DeleteDrawlineUrl = "https://drawline.finportal.example/metadata/lines/v1/delete_line";
        //上送画线共享同步时间
        public const string ReportSyncTimeUrl = "https://drawline.finportal.example/metadata/report/v1/client_sync";


        //获取个人订阅的共享方案线条元数据和分享者的订阅数据
        public const string GetSubscribedDrawLineUrl = "https://drawline.finportal.example/plan/share/v1/subscribe_list?market={0}&hq_code={1}&period={2}";

        //获取推荐共享方案列表
        public const string GetRecommendPlanUrl = "https://drawline.finportal.example/operation/share/v1/expert_recommend_post?market={0}&hq_code={1}";

        //获取分享线条详情
        public const string GetSharePostInfoUrl = "https://drawline.finportal.example/operation/share/v1/expert_recommend_post?share_id={0}&userid={1}";

        //下载导师分享方案
        public const string DownloadSharedPlanDrawlineUrl = "https://drawline.finportal.example/storage/share_line/v1/download?share_id={0}";

        //订阅方案
        public const string SubscribePlanUrl = "https://drawline.finportal.example/plan/share/v1/subscribe?share_id={0}&share_user_id={1}";

        //取消订阅方案
        public const string CancelSubscribePlanUrl = "https://drawline.finportal.example/plan/share/v1/unsubscribe?share_id={0}";

        //获取可订阅方案的数量
        public const string GetSubscribePlanCountUrl = "https://drawline.finportal.example/plan/share/v1/subscribe_count";

        //获取线条包数量
        public const string GetDrawLineCountUrl = "https://drawline.finportal.example/metadata/lines/v1/line_count";

        //打开画线编辑器
        public const string OpenDrawLineShareEditorUrl = "https://drawline.finportal.example/drawline-community/fu-editor-pc.html";//新的分享编辑器

        //打开期货圈
        public const string OpenFuturesCommunityUrl = "https://fupage.finportal.example/community/pc/ften-drawline.html?market={0}&hqCode={1}";

        //打开帖子详情
        public const string OpenPostDetailUrl = "https://fupage.finportal.example/community/pc/detail.html?pid={0}&source=2";

        //最近常用期货账户
        private const string GetMoNiAccountUrl = "http://trade.finportal.example:8088/verify/mnqh.php?reqtype=islaunched&p_name={0}&p_yybid=1&datatype=json";

        //跨期套利-主力合约跨期
        private const string ArbitrageVariety = "https://ftapi.finportal.example/futgwapi/api/data/v1/accesslayer/automenu?key=futures_arbitrage_variety";

        //期货公司公告链接
        private const string UrlCompanyInfo = "http://ftapi.finportal.example/futgwapi/api/trade/v1/futures/company/list";

        //标识品种是否有关联证券
        private const string UrlCommodityIndexSecurities = "https://ftapi.finportal.example/futgwapi/api/om/v1/jalsavanGrid/getCommodityIndexList";

        //指数查询所有品种类型
        private const string UrlCommodityIndexVariety = "https://ftapi.finportal.example/futgwapi/api/market/variety/v1/commodity_index_variety";

        //账户分析
        private const string AccountAnalyzeRealUrl = "https://fupage.finportal.example/pc-account-analysis/real/home.html?theme={0}";
        /// <summary>
        /// Simulated-account counterpart of AccountAnalyzeRealUrl. The two differ only in the path
        /// segment (moni versus real), and both take the theme at {0}. They are registered under
        /// separate keys, so the caller chooses the page by which key it looks up, not by a
        /// parameter.
        /// </summary>
        private const string AccountAnalyzeMoniUrl = "https://fupage.finportal.example/pc-account-analysis/moni/home.html?theme={0}";

        //查询模拟比赛账户列表
        private const string SimulateMatchAccountUrl = "https://ftapi.finportal.example/futgwapi/api/simulation/official_match/v1/user_match";

        // 快捷键说明
        private const string KeyBoardInsterction = "https://t.finportal.example/pid_245918270.shtml";

        // 智能格子策略说明
        private const string GridStrategyInsterction = "https://fupage.finportal.example/activity/33305/index.html";

        // 多账户协议说明
        private const string MultiAccountInsterction = "https://mams.finportal.example/new/server/html/34530.html";

        // 鼠标下单说明
        private const string MouseOrderInsterction = "https://t.finportal.example/pid_261131654.shtml";

        //期货公司公告
        private const string UrlCompanyNotice = "http://ftapi.finportal.example/ljapi/futures/notice/recent/?qsid={0}&wtid=6675&platform=pc";

        //账户分析分析数据暂存路径
        private const string AccountAnalyzeUploadCapital = "https://capital.finportal-data.example/futures/snaupload";

        /// <summary>
        /// 是否有功能权限
        /// </summary>
        private const string AccountAnalyzeAuth = "https://ftapi.finportal.example/futgwapi/api/account/pc/account_analysis/v1/account_permission";

        /// <summary>
        /// 查询账户分析任务开启状态
        /// </summary>
        private const string AccountAnalyzeCalculateStatus = "https://ftapi.finportal.example/futgwapi/api/account/pc/account_analysis/v1/calculate_status";

        /// <summary>
        /// 获取账户首次分析任务上传日期
        /// </summary>
        private const string AccountAnalyzeFirstUploadDate = "https://ftapi.finportal.example/futgwapi/api/account/pc/account_analysis/v1/first_upload_date";

        /// <summary>
        /// 开启账户分析任务
        /// </summary>
        private const string AccountAnalyzeSign = "https://ftapi.finportal.example/futgwapi/api/account/pc/account_analysis/v1/sign_permission";

        /// <summary>
        /// 取消账户分析任务
        /// </summary>
        private const string AccountAnalyzeUnSign = "https://ftapi.finportal.example/futgwapi/api/account/pc/account_analysis/v1/cancel_permission";

        //查询功能com权限
        private const string UserPermissionsReply = "http://ftapi.finportal.example/futgwapi/api/account/custom_authority/v1/user_authorities";


        //查询功能com权限
        private const string ActivitiesPermissions = "http://ftapi.finportal.example/futgwapi/api/activity/equity_activity/v1/enter_state";

        //上送 账户登录和交易情况
        private const string UploadActivitiesProgress = "http://ftapi.finportal.example/futgwapi/api/account/user/account/v1/upload_account_login_and_trade";

        //获取 账户登录和交易情况
        private const string GetActivitiesProgress = "http://ftapi.finportal.example/futgwapi/api/activity/smart_trade/v1/task_state";

        //完成任务 账户登录和交易情况
        private const string CompleteActivities = "http://ftapi.finportal.example/futgwapi/api/activity/v1/smart_trade/enter_state?task={0}";

        //获取用户信息
        private const string UserInfo = "https://fupage.finportal.example/futgwapi/api/news/v1/community/homepage/userInfo?userId={0}";

        //访问阅读量
        private const string ReadInfo = "https://bbsclick.finportal.example/getlist?key=fut_u_t_{0}%2Cfut_u_l_{1}&field=clicks&app=gcx";

        //访问to后台最新的url
        private const string OperationUrl = "https://hevofuture.finportal.example/v1/api/operationurl";

        //查询品种Coption所需的字段
        private const string OptionKindInfoUrl = "https://hevofuture.finportal.example/v1/api/option";

        //首页-查询主力合约
        public const string MaincontractUrl = "https://hevofuture.finportal.example/v2/api/maincontract";

        //查询期货公司详情/期货公司公告
        public const string UrlFuturesCompanyDetail = "https://hevofuture.finportal.example/v1/api/companynews";

        //查询条件单供应商
        public const string UrlGetConditionSDKSupport = "https://hevofuture.finportal.example/v1/api/condition";

        //文件下载（新，基于数据文件系解决屏蔽问题）
        public const string UrlFileInfoDownloadV2 = "https://hevofuture.finportal.example/v2/api/fileinfo/{0}";

        //获取文件信息
        public const string UrlGetFileInfo = "https://hevofuture.finportal.example/v1/api/fileproperty/{0}";

        //请求版本号
        public const string UrlVersion = "https://hevofuture.finportal.example/v1/api/version/{0}/{1}";


        /// <summary>
        /// Shared lookup table from UrlType to an address or template, filled once by the static
        /// constructor. Reading an absent key through the indexer throws KeyNotFoundException, so
        /// callers unsure of a key should use TryGetValue. The property is public with a public
        /// setter, so any code can swap in a whole new dictionary or change single entries, and
        /// every later lookup sees that change. Dictionary itself does no locking, so writes made
        /// while other threads read are not coordinated by it.
        /// </summary>
        public static Dictionary<UrlType, string> ReplaceUrls { get; set; }
        //构造方法
        public PrivotecHttpReplaceUrl()
            : base()
        { }
        /// <summary>
        /// Builds the table once, before the first access to ReplaceUrls or the first instance is
        /// created. Dictionary.Add throws ArgumentException when a key is already present, so
        /// adding the same UrlType twice here would fail this constructor. The runtime then reports
        /// TypeInitializationException, and every later use of the type fails as well. Before
        /// adding an entry, check that its key is not already listed below. The order of the Add
        /// calls has no effect on lookups.
        /// </summary>
        static PrivotecHttpReplaceUrl()
        {
            // Created before any Add below, starting empty and using the default equality comparer
            // for UrlType. A key not added in this constructor is simply absent until some other
            // code stores it.
            PrivotecHttpReplaceUrl.ReplaceUrls = new Dictionary<UrlType, string>();

            //快捷键说明
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.KeyBoardInsterction, PrivotecHttpReplaceUrl.KeyBoardInsterction);

            //智能格子说明
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GridStrategyInsterction, PrivotecHttpReplaceUrl.GridStrategyInsterction);

            //多账户协议说明
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.MultiAccountInsterction, PrivotecHttpReplaceUrl.MultiAccountInsterction);

            // 鼠标下单说明
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.MouseOrderInsterction, PrivotecHttpReplaceUrl.MouseOrderInsterction);

            //持仓分析
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.PositionAnalysisUrl, PrivotecHttpReplaceUrl.PositionAnalysisUrl);

            //期货直播
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlLiveView, PrivotecHttpReplaceUrl.UrlLiveView);
            //基差分析
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.BaseBasisUrl, PrivotecHttpReplaceUrl.BaseBasisUrl);

            //反馈
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.FeedBackUrl, PrivotecHttpReplaceUrl.FeedBackUrl);

            //社区
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.CommunityUrl, PrivotecHttpReplaceUrl.CommunityUrl);

            //画线社区
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.DrawLineCommunityUrl, PrivotecHttpReplaceUrl.DrawlineCommunityUrl);

            //个人页面
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UserPersonalPageUrl, PrivotecHttpReplaceUrl.UserPersonalPageUrl);

            //用户圈
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.CircleUrl, PrivotecHttpReplaceUrl.CircleUrl);
            //期货专区FAQ
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.FrontkUrl, PrivotecHttpReplaceUrl.FrontkUrl);
            //在线新开户地址
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.NewRegisterUrl, PrivotecHttpReplaceUrl.NewRegisterUrl);
            //游客开户地址
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GuestRegisterUrl, PrivotecHttpReplaceUrl.GuestRegisterUrl);
            //   期货行操作手册H5页面
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.YikeUrl, PrivotecHttpReplaceUrl.YikeUrl);

            //意见反馈流程
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.LiuyanUrl, PrivotecHttpReplaceUrl.LiuyanUrl);

            // 开户注册
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.RegisterBaseUrl, PrivotecHttpReplaceUrl.RegisterBaseUrl);

            //活动
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.PidUrl, PrivotecHttpReplaceUrl.PidUrl);
            // Registered without a comment of its own because it belongs with PidUrl on the
            // previous line. Each activity page needs its own key, since Add refuses a second
            // entry for a key already present.
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.Pid2Url, PrivotecHttpReplaceUrl.Pid2Url);

            // 注册并绑定
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.RegisterAndBind, PrivotecHttpReplaceUrl.RegisterAndBind);


            //指标买点的具体操作说明
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.ShowImportWindowsWidgetUrl, PrivotecHttpReplaceUrl.ShowImportWindowsWidgetUrl);

            //登录失败说明
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.Main2Url, PrivotecHttpReplaceUrl.Main2Url);
            //联系我们
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.Main1Url, PrivotecHttpReplaceUrl.Main1Url);
            // K线模型页面
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlUpdateHistory, PrivotecHttpReplaceUrl.UrlUpdateHistory);

            //索引页面
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.IndexUrl, PrivotecHttpReplaceUrl.IndexUrl);

            // 开户页面
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlAccountOpen, PrivotecHttpReplaceUrl.UrlAccountOpen);

            //获取URL地址
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.OperationUrl, PrivotecHttpReplaceUrl.OperationUrl);

            // Listed under the 获取URL地址 heading right after OperationUrl, but it is a separate key
            // for the endpoint whose path ends in 'option'. Both addresses share the same v1 api
            // prefix, and neither has placeholders.
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.OptionKindInfoUrl, PrivotecHttpReplaceUrl.OptionKindInfoUrl);

            //查询模拟比赛账户列表
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.SimulateMatchAccountUrl, PrivotecHttpReplaceUrl.SimulateMatchAccountUrl);

            //判断用户是否开通
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GetleftdaysUrl, PrivotecHttpReplaceUrl.GetleftdaysUrl);

            //静默升级
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UpdateUrl, PrivotecHttpReplaceUrl.UpdateUrl);

            // 基差数据查询
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.BasisDataQueryUrl, PrivotecHttpReplaceUrl.BasisDataQueryUrl);

            //广告位
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlAdOperation, PrivotecHttpReplaceUrl.UrlAdOperation);

            //6k4255电子客服点击
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.Adinfo218Url, PrivotecHttpReplaceUrl.Adinfo218Url);

            //自选股
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.SelfStockUrl, PrivotecHttpReplaceUrl.SelfStockUrl);

            //涨停报喜
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.ZTBXUrl, PrivotecHttpReplaceUrl.ZTBXUrl);

            //快讯
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.RequestNewsLastestUrl, PrivotecHttpReplaceUrl.RequestNewsLastestUrl);

            //加载更多快讯
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.RequestNewsMoreUrl, PrivotecHttpReplaceUrl.RequestNewsMoreUrl);

            //昨日涨停
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.ZRZTUrl, PrivotecHttpReplaceUrl.ZRZTUrl);

            //连续涨停
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.LXLRZTUrl, PrivotecHttpReplaceUrl.LXLRZTUrl);

            //延时商品行情
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlDelayedVariety, PrivotecHttpReplaceUrl.UrlDelayedVariety);

            //影响力快讯
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.PCNewsUrl, PrivotecHttpReplaceUrl.PCNewsUrl);

            //期货头条,个股相关新闻
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.FuturesNewsUrl, PrivotecHttpReplaceUrl.FuturesNewsUrl);

            //境外期货
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.ForeignFuturesNewsUrl, PrivotecHttpReplaceUrl.ForeignFuturesNewsUrl);
            //财联社财讯
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.FuturesOptionNewsUrl, FuturesOptionNewsUrl);

            //获取品种详情相关链接地址
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.FInfoIndexUrl, PrivotecHttpReplaceUrl.FInfoIndexUrl);

            //24小时播报
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.HourScrollUrl, PrivotecHttpReplaceUrl.HourScrollUrl);
            //财经头条
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.FinancialHeadlinesUrl, PrivotecHttpReplaceUrl.FinancialHeadlinesUrl);
            //宏观经济
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.MacroeconomicUrl, PrivotecHttpReplaceUrl.MacroeconomicUrl);

            //行情刷新
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.Pclevel2Url, PrivotecHttpReplaceUrl.Pclevel2Url);

            /// 请求二级开通状态
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.RequestLevel2NeedActivatedUrl, PrivotecHttpReplaceUrl.RequestLevel2NeedActivatedUrl);
            /// 上传开通二级请求
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.ActivateLevel2Url, PrivotecHttpReplaceUrl.ActivateLevel2Url);
            /// 区分海外来源
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.DistinguishLevel2SourceUrl, PrivotecHttpReplaceUrl.DistinguishLevel2SourceUrl);

            //上传社区图片链接
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlCommunityUploadImg, PrivotecHttpReplaceUrl.UrlCommunityUploadImg);

            //发表页面图片
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlCommunityWithImg, PrivotecHttpReplaceUrl.UrlCommunityWithImg);

            //账户分析界面
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.AccountAnalyzeRealUrl, PrivotecHttpReplaceUrl.AccountAnalyzeRealUrl);
            // Simulated-account analysis page, added right after the real-account one. The caller
            // picks real or simulated by key, and either template still needs the theme formatted
            // into {0} after lookup.
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.AccountAnalyzeMoniUrl, PrivotecHttpReplaceUrl.AccountAnalyzeMoniUrl);

            //标识品种是否有关联证券
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlCommodityIndexSecurities, PrivotecHttpReplaceUrl.UrlCommodityIndexSecurities);
            //指数查询所有品种类型
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlCommodityIndexVariety, PrivotecHttpReplaceUrl.UrlCommodityIndexVariety);

            //期现互动
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlSwapMonth, PrivotecHttpReplaceUrl.UrlSwapMonth);

            //基差数据查询
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.PositionBasisFieldUrl, PrivotecHttpReplaceUrl.PositionBasisFieldUrl);
            //境外期货
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.ForeignFuturesUrl, PrivotecHttpReplaceUrl.ForeignFuturesUrl);

            //产业链图谱
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlIndustryChain, PrivotecHttpReplaceUrl.UrlIndustryChain);

            //公告
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlCompanyInfo, PrivotecHttpReplaceUrl.UrlCompanyInfo);
            //托管公告
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlCompanyNotice, PrivotecHttpReplaceUrl.UrlCompanyNotice);

            //查询期货模拟账户
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GetMoNiAccountUrl, PrivotecHttpReplaceUrl.GetMoNiAccountUrl);
            //跨期套利-主力合约跨期
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.ArbitrageVariety, PrivotecHttpReplaceUrl.ArbitrageVariety);
            //打猎-贵金属
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlHuntGoldVariety, PrivotecHttpReplaceUrl.UrlHuntGoldVariety);
            //打猎-贵金属期权合约
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlHuntGoldOptionVariety, PrivotecHttpReplaceUrl.UrlHuntGoldOptionVariety);

            //指数详情介绍页
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlCommodityIndexIntroduction, UrlCommodityIndexIntroduction);

            //账户分析保存分析数据
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.AccountAnalyzeUploadCapital, AccountAnalyzeUploadCapital);

            // 是否有功能权限
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.AccountAnalyzeAuth, PrivotecHttpReplaceUrl.AccountAnalyzeAuth);
            // 查询账户分析任务开启状态
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.AccountAnalyzeCalculateStatus, PrivotecHttpReplaceUrl.AccountAnalyzeCalculateStatus);
            // 获取账户首次分析任务上传日期
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.AccountAnalyzeFirstUploadDate, PrivotecHttpReplaceUrl.AccountAnalyzeFirstUploadDate);

            //查询是否是价值加活动用户
            ReplaceUrls.Add(UrlType.ValueaddedserviceeUrl, ValueaddedserviceeUrl);

            //查询订单状态
            ReplaceUrls.Add(UrlType.OrderStatusUrl, OrderStatusUrl);

            //快速财讯
            ReplaceUrls.Add(UrlType.FutureExpressNewsUrl, PrivotecHttpReplaceUrl.FutureExpressNewsUrl);

            // 开启账户分析任务
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.AccountAnalyzeSign, PrivotecHttpReplaceUrl.AccountAnalyzeSign);
            // 取消账户分析任务
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.AccountAnalyzeUnSign, PrivotecHttpReplaceUrl.AccountAnalyzeUnSign);

            /// 持仓ETF跳转
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlEtfHlodStock, PrivotecHttpReplaceUrl.UrlEtfHlodStock);
            //etf页面跳转到前十大重仓
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlEtfTopTenHlodStock, PrivotecHttpReplaceUrl.UrlEtfTopTenHlodStock);


            /// K线模型页面
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.KlineMode, PrivotecHttpReplaceUrl.KlineMode);

            //流入流出资金
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.KindCapitalFlowUrl, UrlKindCapitalFlow);
            //全品种多空指数
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.AllKindBullAndBearIndexUrl, UrlAllKindBullAndBearIndex);
            //大盘涨跌统计
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.MainRiseFallOverViewUrl, UrlMainRiseFallOverView);
            //流入面资金流出资金
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.CommodityCapitalUrl, UrlCommodityCapital);

            //查询品种主力合约
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.MaincontractUrl, PrivotecHttpReplaceUrl.MaincontractUrl);
            //查询期货公司详情/期货公司公告
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlFuturesCompanyDetail, PrivotecHttpReplaceUrl.UrlFuturesCompanyDetail);
            //查询条件单供应商
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlGetConditionSDKSupport, PrivotecHttpReplaceUrl.UrlGetConditionSDKSupport);
            //文件下载（新，基于数据文件系解决屏蔽问题）
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlFileInfoDownloadV2, PrivotecHttpReplaceUrl.UrlFileInfoDownloadV2);
            //获取文件信息
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlGetFileInfo, PrivotecHttpReplaceUrl.UrlGetFileInfo);
            //请求版本号
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlVersion, PrivotecHttpReplaceUrl.UrlVersion);

            //跳转CME实时行情超市
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.CMERealtimeUrl, PrivotecHttpReplaceUrl.UrlCMERealtime);
            //判断用户是否已领赔
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.CMERealtimeIsTrialed, PrivotecHttpReplaceUrl.UrlCMERealtimeIsTrialed);
            //创建项目
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.CMRIndustryChainUrl, PrivotecHttpReplaceUrl.UrlCMRIndustryChain);

            //合约简介
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.OptionContractBriefUrl, PrivotecHttpReplaceUrl.UrlOptionContractBrief);

            //画线相关
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GetDrawLineMetaDataUrl, PrivotecHttpReplaceUrl.GetDrawLineMetaDataUrl);

            // Template with one placeholder, where {0} is the count parameter of the id request.
            // Formatting with 5 gives '...lines/v1/id?count=5'. This and the next five entries are
            // the draw-line cloud endpoints and carry no comment line of their own.
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GetDrawLineCloudIDUrl, PrivotecHttpReplaceUrl.GetDrawLineCloudIDUrl);

            // Upload endpoint for new lines, with no placeholders, so it is used exactly as
            // stored. The update endpoint on the next entry differs only in the last path segment
            // (add_line versus update_line).
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UploadDrawLineToCloudUrl, PrivotecHttpReplaceUrl.UploadDrawLineToCloudUrl);

            // Update endpoint for lines already stored in the cloud. Like the add endpoint it
            // takes no arguments, so mixing up the two keys would not be caught by any formatting
            // step.
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UploadModifiedLineToCloudUrl, PrivotecHttpReplaceUrl.UploadModifiedLineToCloudUrl);

            // Download endpoint, unlike the other draw-line entries around it in two ways: it sits
            // under a storage path rather than metadata, and uses v2 rather than v1. A change to
            // the metadata service's version prefix therefore does not carry over to this entry.
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.DownloadDrawlineUrl, PrivotecHttpReplaceUrl.DownloadDrawlineUrl);

            // Delete endpoint, again without placeholders. It shares the metadata/lines/v1 prefix
            // with the id, add and update endpoints.
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.DeleteDrawlineUrl, PrivotecHttpReplaceUrl.DeleteDrawlineUrl);

            // Endpoint for reporting the sync time, under a metadata/report path rather than
            // metadata/lines. It has no placeholders.
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.ReportSyncTimeUrl, PrivotecHttpReplaceUrl.ReportSyncTimeUrl);

            //获取个人订阅的共享方案线条元数据和分享者的订阅数据
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GetSubscribedDrawLineUrl, PrivotecHttpReplaceUrl.GetSubscribedDrawLineUrl);

            //获取推荐共享方案列表
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GetRecommendPlanUrl, PrivotecHttpReplaceUrl.GetRecommendPlanUrl);

            //获取分享线条详情
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GetSharePostInfoUrl, PrivotecHttpReplaceUrl.GetSharePostInfoUrl);

            //下载导师分享方案
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.DownloadSharedPlanDrawlineUrl, PrivotecHttpReplaceUrl.DownloadSharedPlanDrawlineUrl);

            //订阅方案
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.SubscribePlanUrl, PrivotecHttpReplaceUrl.SubscribePlanUrl);

            //取消订阅方案
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.CancelSubscribePlanUrl, PrivotecHttpReplaceUrl.CancelSubscribePlanUrl);

            //获取可订阅方案的数量
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GetSubscribePlanCountUrl, PrivotecHttpReplaceUrl.GetSubscribePlanCountUrl);

            // Line-count endpoint, registered with no comment of its own right after the
            // subscribable-plan count. Neither takes placeholders, but they are separate keys on
            // separate paths (metadata/lines versus plan/share).
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GetDrawLineCountUrl, PrivotecHttpReplaceUrl.GetDrawLineCountUrl);

            //打开画线编辑器
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.OpenDrawLineShareEditorUrl, PrivotecHttpReplaceUrl.OpenDrawLineShareEditorUrl);

            //打开期货圈
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.OpenFuturesCommunityUrl, PrivotecHttpReplaceUrl.OpenFuturesCommunityUrl);

            //打开帖子详情
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.OpenPostDetailUrl, PrivotecHttpReplaceUrl.OpenPostDetailUrl);

            //查询com权限
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UserPermissionsReply, PrivotecHttpReplaceUrl.UserPermissionsReply);

            //查询com权限
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.ActivitiesPermissions, PrivotecHttpReplaceUrl.ActivitiesPermissions);

            //获取用户登录和交易
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.GetActivitiesProgress, PrivotecHttpReplaceUrl.GetActivitiesProgress);

            //上送用户登录和交易
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UploadActivitiesProgress, PrivotecHttpReplaceUrl.UploadActivitiesProgress);

            //完成任务登录和交易
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.CompleteActivities, PrivotecHttpReplaceUrl.CompleteActivities);

            //获取用户信息
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UserInfo, PrivotecHttpReplaceUrl.UserInfo);

            //访问阅读量
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.ReadInfo, PrivotecHttpReplaceUrl.ReadInfo);

            //客户端-智能拆单运营入口
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlSmartTrade, PrivotecHttpReplaceUrl.UrlSmartTrade);

            //智能拆单使用说明
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.UrlSmartTradeInsterction, PrivotecHttpReplaceUrl.UrlSmartTradeInsterction);

            //我的二级策略设置
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.Level2All, PrivotecHttpReplaceUrl.Level2All);

            //交易时间
            PrivotecHttpReplaceUrl.ReplaceUrls.Add(UrlType.TradeDayAndTimeUrl, PrivotecHttpReplaceUrl.TradeDayAndTimeUrl);
            // From here to the end, addresses are passed as inline literals instead of named
            // constants, so they can only be read through ReplaceUrls. This one has the same path
            // as UrlCompanyInfo but uses https where that constant uses http. The two keys are
            // independent, and a change to one does not reach the other.
            ReplaceUrls.Add(UrlType.COMPANY_LIST, "https://ftapi.finportal.example/futgwapi/api/trade/v1/futures/company/list");
            // Extends the MaincontractUrl path with '/detail' but is written out in full. Changing
            // MaincontractUrl's host or prefix would not move this entry with it.
            ReplaceUrls.Add(UrlType.CP_VOP_MAINCONTRACT_DETAIL, "https://hevofuture.finportal.example/v2/api/maincontract/detail");
            // Same string as UrlHuntGoldVariety, registered under a different key. It ends with a
            // slash and has no placeholder, and editing either entry leaves the other unchanged.
            ReplaceUrls.Add(UrlType.CombineVarieties, "https://ftapi.finportal.example/ljapi/futures/contract/basic/");
            // Ends in 'userid=' with no placeholder, so the user id is concatenated onto the end.
            // Formatting it with arguments would return the string with the value still missing.
            ReplaceUrls.Add(UrlType.Cookie, "https://upass.finportal.example/docookie2.php?userid=");
            // Takes biz_type at {0}. The query and modify entries on this line and the next differ
            // only in the last path segment and take the same kind of argument.
            ReplaceUrls.Add(UrlType.FUTURES_UGC_QUERY, "https://ftapi.finportal.example/futgwapi/api/ugc/v1/query?biz_type={0}");
            // Counterpart of FUTURES_UGC_QUERY with modify in place of query. It also takes
            // biz_type at {0}, so formatting with no argument throws FormatException.
            ReplaceUrls.Add(UrlType.FUTURES_UGC_MODIFY, "https://ftapi.finportal.example/futgwapi/api/ugc/v1/modify?biz_type={0}");
            // Fixed address on the version path. UrlVersion covers the same path with two
            // placeholders ({0}/{1}), while this entry has a single fixed segment and takes no
            // arguments.
            ReplaceUrls.Add(UrlType.FuturesCompanyVersion, "https://hevofuture.finportal.example/v1/api/version/CompanyModification");
            // Kind-type endpoint with no placeholders, on the same v1 api prefix as the contract
            // and code entries below.
            ReplaceUrls.Add(UrlType.FuturesKindType, "https://hevofuture.finportal.example/v1/api/kindtype");
            // Trade-contract endpoint. It and the next entry differ only in the last path segment
            // (trade versus nonlive), and neither takes arguments.
            ReplaceUrls.Add(UrlType.GET_TRADE_CONTRACT, "https://hevofuture.finportal.example/v1/api/contract/trade");
            // Non-live contract endpoint with no placeholders, used exactly as stored.
            ReplaceUrls.Add(UrlType.GET_NON_LIVE_CONTRACT, "https://hevofuture.finportal.example/v1/api/contract/nonlive");
            // Full code-list endpoint with no placeholders. The update entry below instead takes
            // time and version arguments.
            ReplaceUrls.Add(UrlType.QuotesAllCode, "https://hevofuture.finportal.example/v1/api/code/all");
            // {0} is the time parameter and {1} the version, in that order. For example,
            // formatting with ("100", "2") yields '...code/update?time=100&version=2'. Formatting
            // with fewer than two arguments throws FormatException.
            ReplaceUrls.Add(UrlType.QuotesCodeUpdateUrl, "https://hevofuture.finportal.example/v1/api/code/update?time={0}&version={1}");
            // Code URL endpoint with no placeholders. It shares the code path prefix with the two
            // entries above.
            ReplaceUrls.Add(UrlType.QuotesCodeUrl, "https://hevofuture.finportal.example/v1/api/code/url");
            // Sensitive-word check endpoint with no placeholders, so the text to check is not part
            // of the stored address.
            ReplaceUrls.Add(UrlType.SensitiveNewsDetection, "https://ftapi.finportal.example/futgwapi/api/security/v1/sensitive_word/check");
            // Identical to UrlCompanyNotice, including qsid at {0} and the fixed wtid and platform
            // values, but stored under TradeBrokerNotice. The two keys are separate entries, so
            // editing one leaves the other as it was.
            ReplaceUrls.Add(UrlType.TradeBrokerNotice, "https://ftapi.finportal.example/ljapi/futures/notice/recent/?qsid={0}&wtid=6675&platform=pc");
            // This and the next two risk-evaluation entries use a host that no other entry in this
            // table uses. Each ends with a slash and takes no placeholders.
            ReplaceUrls.Add(UrlType.RiskEvaluatStatus, "https://comment.example/ljapi/futures/riskevaluat/status/");
            // Risk-evaluation sign endpoint. It shares the status entry's prefix and differs only
            // in the final segment.
            ReplaceUrls.Add(UrlType.RiskEvaluatSign, "https://comment.example/ljapi/futures/riskevaluat/sign/");
            // Risk-evaluation bind endpoint, the third of the trio. Like the other two, it is a
            // fixed address ending in a slash.
            ReplaceUrls.Add(UrlType.RiskEvaluatBind, "https://comment.example/ljapi/futures/riskevaluat/bind/");
            // User-centre address ending in a slash. It is the last entry added; when the static
            // constructor returns, ReplaceUrls holds every key registered above.
            ReplaceUrls.Add(UrlType.UserCenterShowPath, "https://upass.finportal.example/usercenter/");
        }
    }
}
