namespace Privotec.Interface.FuturePro
{
    /// <summary>
    /// 存储行情页面里面自定义选定自选股票的头寸信息
    /// </summary>
    public class XMLPosition
    {
        /// <summary>
        /// 是否 点击配置界面的确定按钮 用于保存的xml节点的索引
        /// </summary>
        public static readonly string ConfigState = "State";
        /// <summary>
        /// 隐藏的股票自定义列表属性  A
        /// </summary>
        public static readonly string IsSeletionedStockA = "IsA";
        /// <summary>
        /// 隐藏的股票自定义列表属性  HK
        /// </summary>
        public static readonly string IsSeletionedHK = "IsHK";
        /// <summary>
        /// 隐藏的股票自定义列表属性  USA
        /// </summary>
        public static readonly string IsSeletionedUSA = "IsUSA";
        /// <summary>
        /// 隐藏的股票自定义列表属性  Self
        /// </summary>
        public static readonly string IsSeletionedSelf = "IsSelf";

        /// <summary>
        /// 表示选取了 用于存储在xml文档中
        /// </summary>
        public static readonly string Seletioned = "true";
        /// <summary>
        /// 表示没有选取了 用于存储在xml文档中
        /// </summary>
        public static readonly string NotSeletioned = "false";

       /// <summary>
       /// Name of the XML root node for the user's index configuration.
       /// </summary>
       public static readonly string rootNodeName = "UserIndexConfig";

        /// <summary>
        /// 期货是否被选中  是否显示期货自定义列表
        /// </summary>
        public static readonly string IsSelectionedFutures = "IsFutures";

        /// <summary>
        /// 默认的A股自定义列表的前缀编号
        /// </summary>
        public static readonly string StockA = "A";

        /// <summary>
        /// 当配置文件里面没有对股票数目操作的时候,开始时候的xml文档默认的 表示股票A的子节点数量--BottomIndex隐藏个数
        /// </summary>
        public static readonly string Acount = "acount";
        /// <summary>
        /// 当配置文件里面没有对股票数目操作的时候,开始时候的xml文档默认的  表示股票A的子节点数量
        /// </summary>
        public static readonly string DefaultAcount = "2";
        /// <summary>
        /// 当配置文件里面没有对股票数目操作的时候,开始时候的xml文档默认的 表示行情BottomIndexDataPad底部指数栏上面隐藏的自定义对象
        /// </summary>
        public static readonly string DefaultBottomIndexCount = "3";

        /// <summary>
        /// 用于隐藏组的名称
        /// </summary>
        public static readonly string USA = "USA";
        /// <summary>
        /// Group names used to hide the HK, Self and Futures lists, alongside USA above.
        /// </summary>
        public static readonly string HK = "HK";
        public static readonly string Self = "Self";
        public static readonly string ChinaFutures = "Futures";

        /// <summary>
        /// 用于自定义列表中的每个股票对象的自定义编号
        /// </summary>
        public static readonly string StockA_one = StockA + 1;
        /// <summary>
        /// String concatenation with StockA, so the keys are "A2" to "A5", following StockA_one
        /// ("A1").
        /// </summary>
        public static readonly string StockA_two = StockA + 2;
        public static readonly string StockA_three = StockA + 3;
        public static readonly string StockA_four = StockA + 4;
        public static readonly string StockA_five = StockA + 5;
        /// <summary>
        /// Per-item keys for the other groups follow the pattern of a letter prefix plus an index
        /// from 1 to 3.
        /// </summary>
        public static readonly string HK_one = "H1";
        public static readonly string HK_two = "H2";
        public static readonly string HK_three = "H3";
        public static readonly string USA_one = "U1";
        public static readonly string USA_two = "U2";
        public static readonly string USA_three = "U3";
        public static readonly string Self_one = "S1";
        public static readonly string Self_two = "S2";
        public static readonly string Self_three = "S3";
        /// <summary>
        /// The futures keys use the "CF" prefix.
        /// </summary>
        public static readonly string ChinaFuturesOne = "CF1";
        public static readonly string ChinaFuturesTwo = "CF2";
        public static readonly string ChinaFuturesThree = "CF3";

        /// <summary>
        /// security 特有的字段名称 ---证券代码
        /// </summary>
        public static readonly string security_code = "code";
        /// <summary>
        /// security 特有的字段名称 ---证券市场
        /// </summary>
        public static readonly string security_market = "market";
        /// <summary>
        /// security 特有的字段名称 ---证券名称
        /// </summary>
        public static readonly string security_name = "name";

        /// <summary>
        /// 指数总览等来源--该指数对象是来自默认的市场------默认的点击事件不需要变化-------便于区分事件的传入-------xml文件的属性标签
        /// </summary>
        public static readonly string IsWhereFrom = "IsWhereFrom";

        /// <summary>
        /// 指数总览等来源--该指数对象是来自默认的市场------默认的点击事件不需要变化-------便于区分事件的传入-------xml文件的字段标签
        /// </summary>
        public static readonly string IsFromDefault = "default";

        /// <summary>
        /// 指数总览等来源--该指数对象是来自用户自己设置的市场------默认的点击事件不需要变化-------便于区分事件的传入-------xml文件的字段标签
        /// </summary>
        public static readonly string IsFromUserControl = "userControl";
    }
}
