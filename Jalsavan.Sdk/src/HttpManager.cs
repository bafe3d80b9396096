/*
 * Picks the address for each endpoint kind and lets a local JSON file override individual
 * addresses. UrlType numbers the endpoint kinds, and its alias names share both a value and a
 * Description with the member they point at. GetReplaceUrl first reads the built-in address from
 * PrivotecHttpReplaceUrl.ReplaceUrls. It then asks GetReplaceConfig for the first ReplaceConfig
 * whose key equals the requested type, and returns that entry's address instead when one exists.
 * The override list is loaded lazily from workspace\HttpReplaceConfig.json beside the entry
 * assembly and kept in one static field shared by every caller. It can be swapped in memory
 * through the setter or written back with SaveDefalutConfigFile.
 */
using Privotec.Util;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Members without an initializer take the previous value plus one, starting at 0 with BadUrl.
    /// BadUrl is therefore also default(UrlType), and it is what MatchKeyString holds in a freshly
    /// constructed ReplaceConfig. Inserting or reordering a member in the positional block
    /// renumbers every member after it. The aliases further down follow their targets automatically
    /// because they are assigned by name, not by number.
    /// </summary>
    public enum UrlType
    {
        /// <summary>
        /// 脏数据
        /// </summary>
        [System.ComponentModel.Description("脏数据")]
        BadUrl,
        /// <summary>
        /// 资讯模拟交易大赛地址
        /// </summary>
        [System.ComponentModel.Description("模拟交易大赛地址")]
        SimulateMatchAccountUrl,

        /// <summary>
        /// 获取沪深level2剩余时间
        /// </summary>
        [System.ComponentModel.Description("获取沪深level2剩余时间")]
        GetleftdaysUrl,
        /// <summary>
        /// 请求更新说明数据的地址
        /// </summary>
        [System.ComponentModel.Description("请求更新说明数据的地址")]
        UpdateUrl,

        /// <summary>
        /// K线基差走势图
        /// </summary>
        [System.ComponentModel.Description("K线基差走势图")]
        BasisDataQueryUrl,
        /// <summary>
        /// 运营中台地址
        /// </summary>
        [System.ComponentModel.Description("运营中台地址")]
        UrlAdOperation,
        /// <summary>
        /// 远航版运营位开关
        /// </summary>
        [System.ComponentModel.Description("远航版运营位开关")]
        Adinfo218Url,
        /// <summary>
        /// 获取自选股
        /// </summary>
        [System.ComponentModel.Description("获取自选股")]
        SelfStockUrl,
        /// <summary>
        /// 封板成功率
        /// </summary>
        [System.ComponentModel.Description("封板成功率")]
        ZTBXUrl,
        /// <summary>
        /// 最后一条快讯
        /// </summary>
        [System.ComponentModel.Description("最后一条快讯")]
        RequestNewsLastestUrl,
        /// <summary>
        /// 更多快讯
        /// </summary>
        [System.ComponentModel.Description("更多快讯")]
        RequestNewsMoreUrl,
        /// <summary>
        /// 昨日涨停
        /// </summary>
        [System.ComponentModel.Description("昨日涨停")]
        ZRZTUrl,
        /// <summary>
        /// 今日涨停
        /// </summary>
        [System.ComponentModel.Description("今日涨停")]
        JRZTUrl,
        /// <summary>
        /// 连续两日涨停
        /// </summary>
        [System.ComponentModel.Description("连续两日涨停")]
        LXLRZTUrl,

        /// <summary>
        /// 外盘期货延迟品种接口
        /// </summary>
        [System.ComponentModel.Description("外盘期货延迟品种接口")]
        UrlDelayedVariety,

        /// <summary>
        /// 黄金现货页面资讯
        /// </summary>
        [System.ComponentModel.Description("黄金现货页面资讯")]
        PCNewsUrl,

        /// <summary>
        /// 键盘下单使用说明
        /// </summary>
        [System.ComponentModel.Description("键盘下单使用说明")]
        KeyBoardInsterction,

        /// <summary>
        /// 网格策略使用说明
        /// </summary>
        [System.ComponentModel.Description("网格策略使用说明")]
        GridStrategyInsterction,

        /// <summary>
        /// 多账户使用说明
        /// </summary>
        [System.ComponentModel.Description("多账户使用说明")]
        MultiAccountInsterction,

        /// <summary>
        /// 旋风下单使用说明
        /// </summary>
        [System.ComponentModel.Description("旋风下单使用说明")]
        MouseOrderInsterction,

        /// <summary>
        /// 个股页面，持仓分析web页面
        /// </summary>
        [System.ComponentModel.Description("个股页面，持仓分析web页面")]
        PositionAnalysisUrl,

        /// <summary>
        /// 直播地址
        /// </summary>
        [System.ComponentModel.Description("直播地址")]
        UrlLiveView,

        /// <summary>
        /// 合约页面-基差
        /// </summary>
        [System.ComponentModel.Description("合约页面-基差")]
        BaseBasisUrl,

        /// <summary>
        /// 用户反馈web页面
        /// </summary>
        [System.ComponentModel.Description("用户反馈web页面")]
        FeedBackUrl,

        /// <summary>
        /// 合约页面-社区
        /// </summary>
        [System.ComponentModel.Description("合约页面-社区")]
        CommunityUrl,

        /// <summary>
        /// 合约页面-社区-画线社区
        /// </summary>
        [System.ComponentModel.Description("合约页面-社区-画线社区")]
        DrawLineCommunityUrl,
        /// <summary>
        /// 头像点击-社区的个人主页
        /// </summary>
        [System.ComponentModel.Description("头像点击-社区的个人主页")]
        UserPersonalPageUrl,

        /// <summary>
        /// 圈子
        /// </summary>
        [System.ComponentModel.Description("圈子")]
        CircleUrl,
        /// <summary>
        /// 帮助
        /// </summary>
        [System.ComponentModel.Description("帮助")]
        FrontkUrl,
        /// <summary>
        /// 新用户注册
        /// </summary>
        [System.ComponentModel.Description("新用户注册")]
        NewRegisterUrl,
        /// <summary>
        /// 游客转正注册
        /// </summary>
        [System.ComponentModel.Description("游客转正注册")]
        GuestRegisterUrl,
        /// <summary>
        /// 股票右侧筹码分布文档底部接口
        /// </summary>
        [System.ComponentModel.Description("股票右侧筹码分布文档底部接口")]
        YikeUrl,
        /// <summary>
        /// 用户留言反馈
        /// </summary>
        [System.ComponentModel.Description("用户留言反馈")]
        LiuyanUrl,
        /// <summary>
        /// 注册地址
        /// </summary>
        [System.ComponentModel.Description("注册地址")]
        RegisterBaseUrl,
        /// <summary>
        /// 9转指标使用详解
        /// </summary>
        [System.ComponentModel.Description("9转指标使用详解")]
        PidUrl,
        /// <summary>
        /// 五线谱指标使用详解
        /// </summary>
        [System.ComponentModel.Description("五线谱指标使用详解")]
        Pid2Url,
        /// <summary>
        /// 社区发言绑定手机
        /// </summary>
        [System.ComponentModel.Description("社区发言绑定手机")]
        RegisterAndBind,
        /// <summary>
        /// 期货通导入自选手动导入教程
        /// </summary>
        [System.ComponentModel.Description("期货通导入自选手动导入教程")]
        ShowImportWindowsWidgetUrl,
        /// <summary>
        /// 登录失败
        /// </summary>
        [System.ComponentModel.Description("登录失败")]
        Main2Url,
        /// <summary>
        /// 联系我们
        /// </summary>
        [System.ComponentModel.Description("联系我们")]
        Main1Url,
        /// <summary>
        /// 历史版本更新
        /// </summary>
        [System.ComponentModel.Description("历史版本更新")]
        UrlUpdateHistory,
        /// <summary>
        /// 股票level2购买页
        /// </summary>
        [System.ComponentModel.Description("股票level2购买页")]
        IndexUrl,

        /// <summary>
        /// 开户通道地址
        /// </summary>
        [System.ComponentModel.Description("开户通道地址")]
        UrlAccountOpen,

        /// <summary>
        /// 期货资讯地址
        /// </summary>
        [System.ComponentModel.Description("期货资讯地址")]
        FuturesNewsUrl,

        /// <summary>
        /// 外盘期货资讯地址
        /// </summary>
        [System.ComponentModel.Description("外盘期货资讯地址")]
        ForeignFuturesNewsUrl,

        /// <summary>
        /// 新期货、期权资讯地址
        /// </summary>
        [System.ComponentModel.Description("新期货、期权资讯地址")]
        FuturesOptionNewsUrl,

        /// <summary>
        /// 资讯首页
        /// </summary>
        [System.ComponentModel.Description("资讯首页")]
        FInfoIndexUrl,

        /// <summary>
        /// 24小时滚动
        /// </summary>
        [System.ComponentModel.Description("24小时滚动")]
        HourScrollUrl,

        /// <summary>
        /// 财经头条
        /// </summary>
        [System.ComponentModel.Description("财经头条")]
        FinancialHeadlinesUrl,

        /// <summary>
        /// 宏观经济
        /// </summary>
        [System.ComponentModel.Description("宏观经济")]
        MacroeconomicUrl,

        /// <summary>
        /// 期货L2购买页面
        /// </summary>
        [System.ComponentModel.Description("期货L2购买页面")]
        Pclevel2Url,

        /// <summary>
        /// 判断中金所Level2是否需要激活
        /// </summary>
        [System.ComponentModel.Description("判断中金所Level2是否需要激活")]
        RequestLevel2NeedActivatedUrl,

        /// <summary>
        /// 激活中金所Level2
        /// </summary>
        [System.ComponentModel.Description("激活中金所Level2")]
        ActivateLevel2Url,
        /// <summary>
        /// 判断中金所Level2购买来源
        /// </summary>
        [System.ComponentModel.Description("判断中金所Level2购买来源")]
        DistinguishLevel2SourceUrl,

        /// <summary>
        /// 社区图片上传正式地址
        /// </summary>
        [System.ComponentModel.Description("社区图片上传正式地址")]
        UrlCommunityUploadImg,

        /// <summary>
        /// 打开社区发帖窗口直接带有图片
        /// </summary>
        [System.ComponentModel.Description("打开社区发帖窗口直接带有图片")]
        UrlCommunityWithImg,

        /// <summary>
        /// 账户分析实盘前端页面url
        /// </summary>
        [System.ComponentModel.Description("账户分析实盘前端页面url")]
        AccountAnalyzeRealUrl,

        /// <summary>
        /// 账户分析模拟前端页面url
        /// </summary>
        [System.ComponentModel.Description("账户分析模拟前端页面url")]
        AccountAnalyzeMoniUrl,

        /// <summary>
        /// 商品指数合约接口
        /// </summary>
        [System.ComponentModel.Description("Contoso商品指数合约接口")]
        UrlCommodityIndexSecurities,

        /// <summary>
        /// 商品指数成分品种数据
        /// </summary>
        [System.ComponentModel.Description("商品指数成分品种数据")]
        UrlCommodityIndexVariety,

        /// <summary>
        /// 合约换月
        /// </summary>
        [System.ComponentModel.Description("合约换月")]
        UrlSwapMonth,

        /// <summary>
        /// 盘口关键字段 具体合约 基差数据请求接口
        /// </summary>
        [System.ComponentModel.Description("盘口关键字段 具体合约 基差数据请求接口")]
        PositionBasisFieldUrl,

        /// <summary>
        /// 外盘期货连续
        /// </summary>
        [System.ComponentModel.Description("外盘期货连续")]
        ForeignFuturesUrl,

        /// <summary>
        /// 产业链地址
        /// </summary>
        [System.ComponentModel.Description("产业链地址,期货F10")]
        UrlIndustryChain,

        /// <summary>
        /// 期货公司信息接口
        /// </summary>
        [System.ComponentModel.Description("期货公司信息接口")]
        UrlCompanyInfo,
        /// <summary>
        /// 公司交易相关内容公告地址
        /// </summary>
        [System.ComponentModel.Description("公司交易相关内容公告地址")]
        UrlCompanyNotice,

        /// <summary>
        /// 模拟交易账户获取
        /// </summary>
        [System.ComponentModel.Description("获取模拟交易账户")]
        GetMoNiAccountUrl,

        /// <summary>
        /// 套利品种接口
        /// </summary>
        [System.ComponentModel.Description("套利品种接口")]
        ArbitrageVariety,

        /// <summary>
        /// 猎金期货品种信息接口
        /// </summary>
        [System.ComponentModel.Description("猎金期货品种信息接口")]
        UrlHuntGoldVariety,

        /// <summary>
        /// 期权品种接口
        /// </summary>
        [System.ComponentModel.Description("期权品种接口")]
        UrlHuntGoldOptionVariety,
        /// <summary>
        /// 商品指数简介
        /// </summary>
        [System.ComponentModel.Description("商品指数简介")]
        UrlCommodityIndexIntroduction,


        /// <summary>
        ///账户分析-上传小财神
        /// </summary>
        [System.ComponentModel.Description("账户分析-上传小财神")]
        AccountAnalyzeUploadCapital,
        /// <summary>
        /// 账户分析-用户权限
        /// </summary>
        [System.ComponentModel.Description("账户分析-用户权限")]
        AccountAnalyzeAuth,

        /// <summary>
        /// 账户分析-小财神计算结果
        /// </summary>
        [System.ComponentModel.Description("账户分析-小财神计算结果")]
        AccountAnalyzeCalculateStatus,
        /// <summary>
        /// 账户分析-第一条数据上传日期
        /// </summary>
        [System.ComponentModel.Description("账户分析-第一条数据上传日期")]
        AccountAnalyzeFirstUploadDate,

        /// <summary>
        /// 期货L2增值服务
        /// </summary>
        [System.ComponentModel.Description("期货L2增值服务")]
        ValueaddedserviceeUrl,

        /// <summary>
        /// 期货L2订单查询
        /// </summary>
        [System.ComponentModel.Description("期货L2订单查询")]
        OrderStatusUrl,
        /// <summary>
        /// 新期货期权地址
        /// </summary>
        [System.ComponentModel.Description("新期货期权地址")]
        FutureExpressNewsUrl,

        /// <summary>
        /// 账户分析协议签署
        /// </summary>
        [System.ComponentModel.Description("账户分析协议签署")]
        AccountAnalyzeSign,

        /// <summary>
        /// 账户分析协议取消
        /// </summary>
        [System.ComponentModel.Description("账户分析协议取消")]
        AccountAnalyzeUnSign,

        /// <summary>
        /// 持仓股
        /// </summary>
        [System.ComponentModel.Description("持仓股")]
        UrlEtfHlodStock,

        /// <summary>
        /// 十大重仓股
        /// </summary>
        [System.ComponentModel.Description("十大重仓股")]
        UrlEtfTopTenHlodStock,

        /// <summary>
        /// K线模式介绍
        /// </summary>
        [System.ComponentModel.Description("K线模式介绍")]
        KlineMode,

        /// <summary>
        /// 品种资金流向前端页面url
        /// </summary>
        [System.ComponentModel.Description("品种资金流向前端页面url")]
        KindCapitalFlowUrl,

        /// <summary>
        /// 全品种多空比
        /// </summary>
        [System.ComponentModel.Description("全品种多空比")]
        AllKindBullAndBearIndexUrl,

        /// <summary>
        /// 主力涨跌概况接口
        /// </summary>
        [System.ComponentModel.Description("主力涨跌概况接口")]
        MainRiseFallOverViewUrl,

        /// <summary>
        /// 商品资金流向接口
        /// </summary>
        [System.ComponentModel.Description("商品资金流向接口")]
        CommodityCapitalUrl,

        /// <summary>
        /// hevofuture获取运营位开关
        /// </summary>
        [System.ComponentModel.Description("hevofuture获取运营位开关")]
        OperationUrl,
        /// <summary>
        /// hevofuture获取期权品种信息
        /// </summary>
        [System.ComponentModel.Description("hevofuture获取期权品种信息")]
        OptionKindInfoUrl,
        /// <summary>
        /// hevofuture主力合约
        /// </summary>
        [System.ComponentModel.Description("hevofuture主力合约")]
        MaincontractUrl,
        /// <summary>
        /// hevofuture期货公司全量接口
        /// </summary>
        [System.ComponentModel.Description("hevofuture期货公司全量接口")]
        UrlFuturesCompanyDetail,
        /// <summary>
        /// hevofuture新版SDK条件单
        /// </summary>
        [System.ComponentModel.Description("hevofuture新版SDK条件单")]
        UrlGetConditionSDKSupport,
        /// <summary>
        /// hevofuture新版文件下载接口
        /// </summary>
        [System.ComponentModel.Description("hevofuture新版文件下载接口")]
        UrlFileInfoDownloadV2,
        /// <summary>
        /// hevofuture获取文件信息接口
        /// </summary>
        [System.ComponentModel.Description("hevofuture获取文件信息接口")]
        UrlGetFileInfo,
        /// <summary>
        /// hevofuture获取指定业务版本号
        /// </summary>
        [System.ComponentModel.Description("hevofuture获取指定业务版本号")]
        UrlVersion,

        /// <summary>
        /// CME实时行情购买地址
        /// </summary>
        [System.ComponentModel.Description("CME实时行情购买地址")]
        CMERealtimeUrl,
        /// <summary>
        /// CME实时行情查询是否领取过试用权益
        /// </summary>
        [System.ComponentModel.Description("CME实时行情查询是否领取过试用权益")]
        CMERealtimeIsTrialed,

        /// <summary>
        /// CME市场F10简介地址
        /// </summary>
        [System.ComponentModel.Description("CME市场F10简介地址")]
        CMRIndustryChainUrl,

        /// <summary>
        /// 期权产业链
        /// </summary>
        [System.ComponentModel.Description("产业链地址,期权F10")]
        OptionContractBriefUrl,

        /// <summary>
        /// 获得画线元数据信息
        /// </summary>
        [System.ComponentModel.Description("获得画线元数据信息")]
        GetDrawLineMetaDataUrl,

        /// <summary>
        /// 批量申请画线ID
        /// </summary>
        [System.ComponentModel.Description("批量申请画线ID")]
        GetDrawLineCloudIDUrl,
        /// <summary>
        /// 上传新画线到云端
        /// </summary>
        [System.ComponentModel.Description("上传新画线到云端")]
        UploadDrawLineToCloudUrl,
        /// <summary>
        /// 上传修改画线到云端
        /// </summary>
        [System.ComponentModel.Description("上传修改画线到云端")]
        UploadModifiedLineToCloudUrl,
        /// <summary>
        /// 批量下载云端画线
        /// </summary>
        [System.ComponentModel.Description("批量下载云端画线")]
        DownloadDrawlineUrl,
        /// <summary>
        /// 批量删除画线
        /// </summary>
        [System.ComponentModel.Description("批量删除画线")]
        DeleteDrawlineUrl,
        /// <summary>
        /// 上报画线同步的本地处理时间
        /// </summary>
        [System.ComponentModel.Description("上报画线同步的本地处理时间")]
        ReportSyncTimeUrl,

        /// <summary>
        /// 订阅画线方案列表查询
        /// </summary>
        [System.ComponentModel.Description("订阅画线方案列表查询")]
        GetSubscribedDrawLineUrl,

        /// <summary>
        /// 大v推荐方案查询
        /// </summary>
        [System.ComponentModel.Description("大v推荐方案查询")]
        GetRecommendPlanUrl,


        /// <summary>
        /// 分享文章底层页数据查询
        /// </summary>
        [System.ComponentModel.Description("分享文章底层页数据查询")]
        GetSharePostInfoUrl,


        /// <summary>
        /// 分享的方案画线下载
        /// </summary>
        [System.ComponentModel.Description("分享的方案画线下载")]
        DownloadSharedPlanDrawlineUrl,

        /// <summary>
        /// 订阅方案
        /// </summary>
        [System.ComponentModel.Description("订阅方案")]
        SubscribePlanUrl,

        /// <summary>
        /// 取消订阅
        /// </summary>
        [System.ComponentModel.Description("取消订阅")]
        CancelSubscribePlanUrl,

        /// <summary>
        /// 订阅方案数量查询
        /// </summary>
        [System.ComponentModel.Description("订阅方案数量查询")]
        GetSubscribePlanCountUrl,

        /// <summary>
        /// 有画线的合约查询
        /// </summary>
        [System.ComponentModel.Description("有画线的合约查询")]
        GetDrawLineCountUrl,

        /// <summary>
        /// 打开画线发布器
        /// </summary>
        [System.ComponentModel.Description("打开画线发布器")]
        OpenDrawLineShareEditorUrl,

        /// <summary>
        /// 打开期货社区分广场
        /// </summary>
        [System.ComponentModel.Description("打开期货社区分广场")]
        OpenFuturesCommunityUrl,

        /// <summary>
        /// 查看帖子详情
        /// </summary>
        [System.ComponentModel.Description("查看帖子详情")]
        OpenPostDetailUrl,

        /// <summary>
        /// 查询活动权限
        /// </summary>
        [System.ComponentModel.Description("查询活动权限")]
        UserPermissionsReply,

        /// <summary>
        /// 获取报名详情
        /// </summary>
        [System.ComponentModel.Description("获取报名详情")]
        ActivitiesPermissions,

        /// <summary>
        /// 获取活动进度
        /// </summary>
        [System.ComponentModel.Description("获取活动进度")]
        GetActivitiesProgress,

        /// <summary>
        /// 上传活动进度
        /// </summary>
        [System.ComponentModel.Description("上传活动进度")]
        UploadActivitiesProgress,

        /// <summary>
        /// 完成活动任务
        /// </summary>
        [System.ComponentModel.Description("完成活动任务")]
        CompleteActivities,
        /// <summary>
        /// 用户信息
        /// </summary>
        [System.ComponentModel.Description("用户信息")]
        UserInfo,

        /// <summary>
        /// 用户阅读数
        /// </summary>
        [System.ComponentModel.Description("用户阅读数")]
        ReadInfo,

        /// <summary>
        /// 算法拆单领取页面
        /// </summary>
        [System.ComponentModel.Description("算法拆单领取页面")]
        UrlSmartTrade,
        /// <summary>
        /// 使用说明
        /// </summary>
        [System.ComponentModel.Description("使用说明")]
        UrlSmartTradeInsterction,

        /// <summary>
        /// 增值服务汇总
        /// </summary>
        [System.ComponentModel.Description("增值服务汇总")]
        Level2All,

        /// <summary>
        /// 交易日交易时间
        /// </summary>
        [System.ComponentModel.Description("交易日交易时间")]
        TradeDayAndTimeUrl,

        /// <summary>
        /// Members from here to UserCenterShowPath carry only a Description, but they still
        /// continue the positional numbering. COMPANY_LIST is one more than TradeDayAndTimeUrl.
        /// </summary>
        [System.ComponentModel.Description("期货公司列表")]
        COMPANY_LIST,

        [System.ComponentModel.Description("主力合约明细")]
        CP_VOP_MAINCONTRACT_DETAIL,

        /// <summary>
        /// Each of these members is its own value, so an override entry must name it (or one of its
        /// aliases) exactly. An entry for a member with a similar description does not reach it.
        /// </summary>
        [System.ComponentModel.Description("全部品种信息")]
        CombineVarieties,

        [System.ComponentModel.Description("强制获取Cookie")]
        Cookie,

        [System.ComponentModel.Description("用户配置查询")]
        FUTURES_UGC_QUERY,

        /// <summary>
        /// Query and modify are separate values, so overriding the query address leaves the modify
        /// address on its built-in value, and the reverse.
        /// </summary>
        [System.ComponentModel.Description("用户配置修改")]
        FUTURES_UGC_MODIFY,

        [System.ComponentModel.Description("期货公司版本")]
        FuturesCompanyVersion,

        [System.ComponentModel.Description("期货品种分类")]
        FuturesKindType,

        [System.ComponentModel.Description("可交易合约")]
        GET_TRADE_CONTRACT,

        [System.ComponentModel.Description("非实时合约")]
        GET_NON_LIVE_CONTRACT,

        /// <summary>
        /// Each of the three code-table members has an alias further down: GetTxtUrl, GetCodeUpdate
        /// and SyncCodeMarket. Lookup compares values, so an override written under either name
        /// applies to both.
        /// </summary>
        [System.ComponentModel.Description("全量码表")]
        QuotesAllCode,

        [System.ComponentModel.Description("码表增量更新")]
        QuotesCodeUpdateUrl,

        [System.ComponentModel.Description("码表下载地址")]
        QuotesCodeUrl,

        [System.ComponentModel.Description("敏感词检测")]
        SensitiveNewsDetection,

        /// <summary>
        /// CompanyNotifyUrl, further down, is the same value, so an override for either name
        /// redirects both.
        /// </summary>
        [System.ComponentModel.Description("期货公司公告")]
        TradeBrokerNotice,

        /// <summary>
        /// The status, sign and bind members are three consecutive values with no aliases.
        /// Redirecting all three needs three entries.
        /// </summary>
        [System.ComponentModel.Description("条件单风险协议签约状态")]
        RiskEvaluatStatus,

        [System.ComponentModel.Description("条件单风险协议签约")]
        RiskEvaluatSign,

        [System.ComponentModel.Description("条件单风险协议绑定")]
        RiskEvaluatBind,

        // The notification centre's link for a feedback reply; no known address for it.
        [System.ComponentModel.Description("用户中心")]
        UserCenterShowPath,

        // Names callers spell for endpoints listed above under another name: each is the same value.
        [System.ComponentModel.Description("hevofuture获取运营位开关")] Operation = OperationUrl, [System.ComponentModel.Description("运营中台地址")] AdOperation = UrlAdOperation,
        /// <summary>
        /// Enum.ToString and Enum.GetName on a value that several names share return one of those
        /// names, and which one is not defined. Every alias here copies its target's Description
        /// word for word, so a description looked up through whichever name comes back gives the
        /// same text.
        /// </summary>
        [System.ComponentModel.Description("hevofuture主力合约")] CP_VOP_MAINCONTRACT = MaincontractUrl,
        /// <summary>
        /// GET_FILE_INFO and UrlGetFileInfo are one value, so GetReplaceUrl returns the same
        /// address for either.
        /// </summary>
        [System.ComponentModel.Description("hevofuture获取文件信息接口")] GET_FILE_INFO = UrlGetFileInfo,
        /// <summary>
        /// FUTURES_DOWNLOAD resolves exactly like UrlFileInfoDownloadV2, including any override
        /// keyed by either name.
        /// </summary>
        [System.ComponentModel.Description("hevofuture新版文件下载接口")] FUTURES_DOWNLOAD = UrlFileInfoDownloadV2,
        /// <summary>
        /// Counting SupportCondition further down, five names share UrlGetConditionSDKSupport's
        /// value. One override entry under any of them redirects all five.
        /// </summary>
        [System.ComponentModel.Description("hevofuture新版SDK条件单")] KConditionSupport = UrlGetConditionSDKSupport, [System.ComponentModel.Description("hevofuture新版SDK条件单")] CONDITION = UrlGetConditionSDKSupport, [System.ComponentModel.Description("hevofuture新版SDK条件单")] UpdateCounterConditionInfoAll = UrlGetConditionSDKSupport,
        /// <summary>
        /// GetFirstUploadDate is AccountAnalyzeFirstUploadDate by value, so both names read the
        /// same address.
        /// </summary>
        [System.ComponentModel.Description("账户分析-第一条数据上传日期")] GetFirstUploadDate = AccountAnalyzeFirstUploadDate,
        /// <summary>
        /// GET_FUTURES_COMPANY and UrlFuturesCompanyDetail cannot be redirected separately; one
        /// entry covers both.
        /// </summary>
        [System.ComponentModel.Description("hevofuture期货公司全量接口")] GET_FUTURES_COMPANY = UrlFuturesCompanyDetail,
        /// <summary>
        /// Main_CategoryApi takes OptionKindInfoUrl's value and description, so it resolves to the
        /// option-kind address.
        /// </summary>
        [System.ComponentModel.Description("hevofuture获取期权品种信息")] Main_CategoryApi = OptionKindInfoUrl,
        [System.ComponentModel.Description("期货公司公告")] CompanyNotifyUrl = TradeBrokerNotice,
        /// <summary>
        /// Three aliases on one line: two for the CME members and one for OrderStatusUrl. Each
        /// resolves exactly as its target does.
        /// </summary>
        [System.ComponentModel.Description("CME实时行情购买地址")] CME_REALTIME_URL = CMERealtimeUrl, [System.ComponentModel.Description("CME实时行情查询是否领取过试用权益")] CME_REALTIME_HISTORY_URL = CMERealtimeIsTrialed, [System.ComponentModel.Description("期货L2订单查询")] CHECK_ORDER_STATUS = OrderStatusUrl,
        /// <summary>
        /// Both Level2 aliases point at existing members. An override keyed by
        /// RequestLevel2NeedActivatedUrl is found by
        /// GetReplaceUrl(UrlType.QueryNeedActivateIndexLevel2).
        /// </summary>
        [System.ComponentModel.Description("判断中金所Level2是否需要激活")] QueryNeedActivateIndexLevel2 = RequestLevel2NeedActivatedUrl, [System.ComponentModel.Description("判断中金所Level2购买来源")] QueryIndexCombineLatestRecord = DistinguishLevel2SourceUrl,
        /// <summary>
        /// Despite the differing names, QueryLevel2IndexPayType yields Pclevel2Url's address and
        /// RefreshLevel2Status yields GetleftdaysUrl's. The code knows only the shared value.
        /// </summary>
        [System.ComponentModel.Description("期货L2购买页面")] QueryLevel2IndexPayType = Pclevel2Url, [System.ComponentModel.Description("获取沪深level2剩余时间")] RefreshLevel2Status = GetleftdaysUrl,
        /// <summary>
        /// The three account-analysis aliases map onto the auth, calculate-status and
        /// upload-capital members. Each pair shares one address and one override.
        /// </summary>
        [System.ComponentModel.Description("账户分析-用户权限")] QueryUserAuth = AccountAnalyzeAuth, [System.ComponentModel.Description("账户分析-小财神计算结果")] GetCalculateStatus = AccountAnalyzeCalculateStatus, [System.ComponentModel.Description("账户分析-上传小财神")] UploadToCapital = AccountAnalyzeUploadCapital,
        /// <summary>
        /// Real and simulated account-analysis pages keep distinct values through their aliases, so
        /// they can still be redirected independently.
        /// </summary>
        [System.ComponentModel.Description("账户分析实盘前端页面url")] STATIC_HTML_ACCOUNT_ANALYZE = AccountAnalyzeRealUrl, [System.ComponentModel.Description("账户分析模拟前端页面url")] STATIC_HTML_ACCOUNT_ANALYZE_MONI = AccountAnalyzeMoniUrl,
        /// <summary>
        /// StockOptionOpenAccountForm reads the same address as UrlAccountOpen.
        /// </summary>
        [System.ComponentModel.Description("开户通道地址")] StockOptionOpenAccountForm = UrlAccountOpen,
        /// <summary>
        /// Worked case: a ReplaceConfig whose MatchKeyString is GetTxtUrl equals QuotesAllCode.
        /// GetReplaceUrl(UrlType.QuotesAllCode) therefore returns that entry's NewUrlString.
        /// </summary>
        [System.ComponentModel.Description("码表下载地址")] SyncCodeMarket = QuotesCodeUrl, [System.ComponentModel.Description("码表增量更新")] GetCodeUpdate = QuotesCodeUpdateUrl, [System.ComponentModel.Description("全量码表")] GetTxtUrl = QuotesAllCode,
        /// <summary>
        /// The activity aliases on this line and the next three map to UserPermissionsReply,
        /// ActivitiesPermissions and UploadActivitiesProgress, in that order.
        /// </summary>
        [System.ComponentModel.Description("查询活动权限")] ActivityEquity = UserPermissionsReply,
        [System.ComponentModel.Description("获取报名详情")] ActivityEquityDetails = ActivitiesPermissions,
        [System.ComponentModel.Description("上传活动进度")] ReportActivityProgress = UploadActivitiesProgress,
        /// <summary>
        /// The two community aliases share values with UrlCommunityUploadImg and
        /// UrlCommunityWithImg respectively.
        /// </summary>
        [System.ComponentModel.Description("社区图片上传正式地址")] CommunityUploadImgUrl = UrlCommunityUploadImg,
        [System.ComponentModel.Description("打开社区发帖窗口直接带有图片")] CommunityPostUrl = UrlCommunityWithImg,
        /// <summary>
        /// wenhua_list is the futures F10 chain value and F10Option is the option F10 value. The
        /// two stay distinct, like their targets.
        /// </summary>
        [System.ComponentModel.Description("产业链地址,期货F10")] wenhua_list = UrlIndustryChain, [System.ComponentModel.Description("产业链地址,期权F10")] F10Option = OptionContractBriefUrl,
        /// <summary>
        /// sinaCMERealtimeMarket is CMRIndustryChainUrl by value.
        /// </summary>
        [System.ComponentModel.Description("CME市场F10简介地址")] sinaCMERealtimeMarket = CMRIndustryChainUrl,
        /// <summary>
        /// SimulateMatchList and SimulateAccount map onto the match-list and simulated-account
        /// members, one each.
        /// </summary>
        [System.ComponentModel.Description("模拟交易大赛地址")] SimulateMatchList = SimulateMatchAccountUrl, [System.ComponentModel.Description("获取模拟交易账户")] SimulateAccount = GetMoNiAccountUrl,
        /// <summary>
        /// The two login-error aliases keep Main2Url and Main1Url apart, so "look for a solution"
        /// and "contact us" can be redirected separately.
        /// </summary>
        [System.ComponentModel.Description("登录失败")] LoginErrorTipUrl_LookSolution = Main2Url, [System.ComponentModel.Description("联系我们")] LoginErrorTipUrl_ContactWithUs = Main1Url,
        // The advertisement-monitor upload: no known address for it (ReplaceUrls has none).
        [System.ComponentModel.Description("广告数据统计上传")] QuoteAdsMonitor = 100000,
        /// <summary>
        /// The fixed numbers 100000 to 100002 lie far above the positional block, which has fewer
        /// than two hundred members, so they cannot coincide with a member numbered by position.
        /// SmartTradeUrl is UrlSmartTrade by value.
        /// </summary>
        [System.ComponentModel.Description("算法拆单领取页面")] SmartTradeUrl = UrlSmartTrade,
        // Flight.Product's help pages and the condition addresses it asks for
        [System.ComponentModel.Description("键盘下单使用说明")] KeyboardOrder = KeyBoardInsterction, [System.ComponentModel.Description("网格策略使用说明")] GridStrategy = GridStrategyInsterction,
        /// <summary>
        /// The enum member MouseOrderInsterction aliased here is unrelated to the PrivotecHttpUrl
        /// string constant of the same name. Only the enum member goes through GetReplaceUrl.
        /// </summary>
        [System.ComponentModel.Description("多账户使用说明")] MultAccountHelp = MultiAccountInsterction, [System.ComponentModel.Description("旋风下单使用说明")] MouseorderManual = MouseOrderInsterction,
        /// <summary>
        /// SupportCondition is the fifth name for UrlGetConditionSDKSupport's value.
        /// </summary>
        [System.ComponentModel.Description("使用说明")] SmartTradeIntroduction = UrlSmartTradeInsterction, [System.ComponentModel.Description("hevofuture新版SDK条件单")] SupportCondition = UrlGetConditionSDKSupport,
        // the reposition helper's help and purchase pages: no known values (nor addresses) for them (values chosen here)
        [System.ComponentModel.Description("移仓助手使用说明")] RepositHelp = 100001, [System.ComponentModel.Description("移仓助手购买页")] Reposition = 100002,
    }

    /// <summary>
    /// Everything here is static, so the override list and its lookups are shared by the whole
    /// process rather than held per instance.
    /// </summary>
    public class HttpManager
    {
        /// <summary>
        /// Taken only while the getter loads the file. The setter and SaveDefalutConfigFile do not
        /// lock.
        /// </summary>
        private static readonly object lockhelper = new object();
        /// <summary>
        /// A null value means "not loaded yet"; the getter fills it on first use.
        /// </summary>
        private static List<ReplaceConfig> _httpReplaceConfig;
        public static List<ReplaceConfig> HttpReplaceConfig
        {
            get
            {
                // Checked before locking, so once the list is set, reads return it without taking
                // the lock.
                if (_httpReplaceConfig == null)
                {
                    // Callers that found the field null wait here one at a time while the load
                    // runs.
                    lock (lockhelper)
                    {
                        //读取本地路劲
                        var FilePath = GetHttpReplacePath();
                        // With no file, the getter installs an empty list. Every later lookup then
                        // finds no entry, and GetReplaceUrl returns the built-in address.
                        if (System.IO.File.Exists(FilePath))
                        {
                            //有文件 则读取
                            bool errJson;
                            // Whatever ReadJsonFileData returns becomes the cached list. If that
                            // is null, the field stays null and the next read of the property
                            // repeats the load.
                            _httpReplaceConfig = JsonHelper.ReadJsonFileData<List<ReplaceConfig>>(FilePath, out errJson);
                        }
                        else
                        {
                            //没有文件则创建一个List对象
                            _httpReplaceConfig = new List<ReplaceConfig>();
                        }
                    }
                }
                // Returns the shared list itself. A caller that adds or removes entries changes
                // lookups for every caller and changes what SaveDefalutConfigFile writes.
                return _httpReplaceConfig;
            }
            // Replaces the in-memory list without touching the file. Assigning null makes the next
            // get reload from disk.
            set { _httpReplaceConfig = value; }
        }
        /// <summary>
        /// 获取Replace后的URL
        /// </summary>
        /// <param name="urlType"></param>
        /// <returns></returns>
        public static string GetReplaceUrl(UrlType urlType)
        {
            // The built-in lookup runs first on every call, before any override is considered.
            // Whatever the indexer does for a value it lacks happens even when an override exists.
            var url = PrivotecHttpReplaceUrl.ReplaceUrls[urlType];
            var replaceConfig = GetReplaceConfig(urlType);
            // Only the presence of a matching entry decides. Its NewUrlString is used as stored,
            // so an entry with a null address makes the result null.
            if (replaceConfig != null)
            {
                var newUrl = replaceConfig.NewUrlString;
                // Logged at info level on every call that finds an override, not just the first.
                // Frequent calls to a redirected type repeat the line each time.
                LogHelper.Quote.LogInfo("ReapeatUrl Success PreUrl : " + url +
                    " RepeatUrl : " + newUrl);
                url = newUrl;
            }
            // With no matching entry, this is the ReplaceUrls value unchanged.
            return url;
        }
        /// <summary>
        /// 获取匹配到的Config
        /// </summary>
        /// <returns></returns>
        private static ReplaceConfig GetReplaceConfig(UrlType urlType)
        {
            // The first read of the property may trigger the file load. The null check then covers
            // a load that produced null.
            if (HttpReplaceConfig != null)
            {
                // List.Find walks the list in order and returns the first match, or null when none
                // matches. If the file holds two entries for one type, only the earlier one is
                // ever used.
                return HttpReplaceConfig.Find(
                    o => o.MatchKeyString == urlType);
            }
            else
                return null;
        }

        /// <summary>
        /// Reading the property first loads the list if needed, then writes it to the same path it
        /// is read from. With no file on disk, that means writing the empty list the getter
        /// created. Returns the same instance it saved.
        /// </summary>
        public static List<ReplaceConfig> SaveDefalutConfigFile()
        {
            JsonHelper.SaveJsonFile(HttpReplaceConfig, GetHttpReplacePath());
            return HttpReplaceConfig;
        }

        /// <summary>
        /// Built from the entry assembly's location, not the current directory. For an entry
        /// assembly in &lt;dir&gt;, this gives &lt;dir&gt;\workspace\HttpReplaceConfig.json.
        /// </summary>
        private static string GetHttpReplacePath()
        {
            return System.IO.Path.Combine(
                  System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)
                  , "workspace\\HttpReplaceConfig.json");
        }
    }

    /// <summary>
    /// One override: MatchKeyString holds a UrlType despite its name, and Find compares it by enum
    /// value. Any alias therefore matches its target. A new ReplaceConfig matches BadUrl until the
    /// key is set.
    /// </summary>
    public class ReplaceConfig
    {
        /// <summary>
        /// 用于查找匹配URL的KeyString
        /// </summary>
        public UrlType MatchKeyString { get; set; }
        /// <summary>
        /// 用于替换的URL
        /// </summary>
        public string NewUrlString { get; set; }
    }
}
