/*
 * Defines more settings shapes for XmlSerializer, together with plain option classes.
 * FloatSetting, security_watch_assist_layout, PositionBlockModel and JalsavanFavoriteInfoModel
 * bind elements and attributes by exact name. The two root models share one root element, so the
 * class chosen to read a file decides how it is read. ProductTradeSettings, RightConfigModel and
 * TradeHistoryGridHeadConfigModel carry no XML attributes and take their defaults from property
 * initializers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Flight.Base
{
    /// <summary>
    /// FloatSetting 元素对应的.NET类
    /// </summary>
    public class FloatSetting
    {
        /// <summary>
        /// 悬浮球期货
        /// </summary>
        [XmlElement("Future")]
        public StringXmlElement Future { get; set; }
        /// <summary>
        /// 悬浮球股票
        /// </summary>
        [XmlElement("Stock")]
        public StringXmlElement Stock { get; set; }
    }

    /// <summary>
    /// Security_watch_assist_layout 元素对应的.NET类
    /// </summary>
    public class security_watch_assist_layout
    {
        /// <summary>
        /// 小窗口布局
        /// </summary>
        [XmlElement("smallwindow_layout_selector")]
        public StringXmlElement smallwindow_layout_selector { get; set; }
        /// <summary>
        /// 小窗口字段设置
        /// </summary>
        [XmlElement("small_window")]
        public security_watch_assist_layout_item small_window { get; set; }

        /// <summary>
        /// small_window is created here so it is non-null even when the XML lacks it;
        /// smallwindow_layout_selector has no default and stays null.
        /// </summary>
        public security_watch_assist_layout()
        {
            small_window = new security_watch_assist_layout_item();
        }
    }

    /// <summary>
    /// Security_watch_assist_layout_item 元素对应的.NET类
    /// </summary>
    public class security_watch_assist_layout_item
    {
        /// <summary>
        /// Four numbered slots, each with an ID and a Name as separate elements; the model does
        /// nothing to keep a slot's ID and Name consistent.
        /// </summary>
        [XmlElement("grid1_field_ID")]
        public StringXmlElement grid1_field_ID { get; set; }
        [XmlElement("grid2_field_ID")]
        public StringXmlElement grid2_field_ID { get; set; }
        [XmlElement("grid3_field_ID")]
        public StringXmlElement grid3_field_ID { get; set; }
        [XmlElement("grid4_field_ID")]
        public StringXmlElement grid4_field_ID { get; set; }
        [XmlElement("grid1_field_Name")]
        public StringXmlElement grid1_field_Name { get; set; }
        [XmlElement("grid2_field_Name")]
        public StringXmlElement grid2_field_Name { get; set; }
        [XmlElement("grid3_field_Name")]
        public StringXmlElement grid3_field_Name { get; set; }
        [XmlElement("grid4_field_Name")]
        public StringXmlElement grid4_field_Name { get; set; }
    }

 
    /// <summary>
    /// The root element name "privotec" is shared with JalsavanFavoriteInfoModel, so the root name alone
    /// does not tell the two file shapes apart.
    /// </summary>
    [XmlRoot("privotec")]
    public class PositionBlockModel
    {
        [XmlElement("PositionColRow")]
        public PositionBlockColRow PositionColRow { get; set; }
    }

    public class PositionBlockColRow
    {

        /// <summary>
        /// Col and Row are int attributes: a missing attribute leaves 0, and text that is not an
        /// integer makes deserialization fail.
        /// </summary>
        [XmlAttribute("Col")]
        public int Col { get; set; }

        [XmlAttribute("Row")]
        public int Row { get; set; }

        /// <summary>
        /// XmlElement on a list means there is no wrapper element: each PositionIndex element
        /// directly under PositionColRow becomes one entry, in document order.
        /// </summary>
        [XmlElement("PositionIndex")]
        public List<PositionBlockPositionIndex> PositionIndices { get; set; }

    }

    public class PositionBlockPositionIndex
    {
        [XmlAttribute("Index")]
        public int Index { get; set; }
        /// <summary>
        /// Index and Id are separate integers; nothing here requires either to be unique or to
        /// follow list order.
        /// </summary>
        [XmlAttribute("Id")]
        public int Id { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
    }



    /// <summary>
    /// Defaults come only from initializers. Booleans without one (CancelConfirm,
    /// MoneyPercentEnabled, StopAutoWhenOpen, CondiPriceLimitEnabled, AutoCancel, AutoChase) start
    /// false, MoneyPercent and LotsType start at 0, and the confirmation switches start true.
    /// </summary>
    public class ProductTradeSettings
    {

        public bool CancelConfirm { get; set; }

        public bool MoneyPercentEnabled { get; set; }

        public decimal MoneyPercent { get; set; }

        public int LotsType { get; set; }

        public LimitStopBasePrice StopBasePrice { get; set; }

        public bool StopAutoWhenOpen { get; set; }

        public bool CondiPriceLimitEnabled { get; set; }

        /// <summary>
        /// 默认报价类型(委托价)
        /// </summary>
        public string DefaultOrderPrice { get; set; } = "最新价";
        /// <summary>
        /// 默认平仓委托价
        /// </summary>
        public string DefaultCloseOrderPrice { get; set; } = "对价";

        /// <summary>
        /// 下单确认(总开关)
        /// </summary>
        public bool OrderConfirm { get; set; } = true;

        /// <summary>
        /// 合约一键反手
        /// </summary>
        public bool BackHandConfirm { get; set; } = true;
        /// <summary>
        /// 修改价格确认
        /// </summary>
        public bool ModifyPriceConfirm { get; set; } = true;

        /// <summary>
        /// 平仓可平确认
        /// </summary>
        public bool CloseAvailableConfirm { get; set; } = true;



        /// <summary>
        /// 点击持仓列表
        /// </summary>
        public string PointPositionListNum { get; set; } = "该合约默认手数";

        /// <summary>
        /// 反手委托类型
        /// </summary>
        public string BackhandOrderType { get; set; } = "对价";

        /// <summary>
        /// 比例平仓委托类型
        /// </summary>
        public string RatioPingCang { get; set; } = "对价";

        /// <summary>
        /// 一键清仓委托类型
        /// </summary>
        public string AccountClearOrderType { get; set; } = "对价";

        public string FirstTypeList { get; set; } = string.Empty;

        public bool ThreeKeyDoubleClickFastClose { get; set; } = true;

        /// <summary>
        /// 锁仓委托类型
        /// </summary>
        public string LockOrderType { get; set; } = "对价";

   

        /// <summary>
        /// 交易手数
        /// </summary>
        public string LotsMultiple { get; set; } = "1|2|3|5";

        /// <summary>
        /// Like LotsMultiple, this is one pipe-separated string of four values; the class neither
        /// splits nor checks it, so any text can be stored.
        /// </summary>
        public string LotsPercent { get; set; } = "30|50|80|100";

        /// <summary>
        /// 跳数
        /// </summary>
        public int GlobalPointsLots { get; set; } = 1;


        /// <summary>
        /// 基准价格
        /// </summary>
        public string OverPriceBasicPrice { get; set; } = "对手价";
        /// <summary>
        /// 买入超价全局跳数
        /// </summary>
        public int OverPriceGlobalPointBuyOver { get; set; } = 1;
        /// <summary>
        /// 卖出超价全局跳数
        /// </summary>
        public int OverPriceGlobalPointSellOver { get; set; } = 1;

        /// <summary>
        /// Stored as a plain int with default 3; no range is enforced here.
        /// </summary>
        public int FollowPriceTriggeringConditions { get; set; } = 3;
        /// <summary>
        /// 追价方式
        /// </summary>
        public string FollowingPrice { get; set; } = "阶梯追价";
        /// <summary>
        /// 停止条件
        /// </summary>
        public string StopFollowPriceStep { get; set; } = "不终止";
        /// <summary>
        /// 委托价(止损)
        /// </summary>
        public string StopOrderPriceType { get; set; } = "对手价";
        /// <summary>
        /// 委托价(止盈)
        /// </summary>
        public string StopProfitPriceType { get; set; } = "对手价";

        /// <summary>
        /// 止损止盈气泡
        /// </summary>
        public bool ShowCreateStopWin { get; set; } = true;

        /// <summary>
        /// 修改止盈气泡
        /// </summary>
        public bool ShowMotifyStopWin { get; set; } = true;

        /// <summary>
        /// 止损单持仓成本价拖拽
        /// </summary>
        public bool DragCostStop { get; set; } = true;

        /// <summary>
        /// 止损止盈有效次数
        /// </summary>
        public string StopValidCount { get; set; } = "永久有效";

        /// <summary>
        /// 止损止盈默认方式
        /// </summary>
        public StopOrderType StopDefaultStrategy { get; set; } = StopOrderType.LimitStopOrder;

        /// <summary>
        /// 自动止损跳数
        /// </summary>
        public int LossGlobalPoint { get; set; } = 10;

        /// <summary>
        /// 自动止盈跳数
        /// </summary>
        public int ProfitGlobalPoint { get; set; } = 10;

        /// <summary>
        /// 默认条件单类型
        /// </summary>
        public string CondiDefaultOrderType { get; set; } = OrderType.CPT.GetEnumDescription();

        /// <summary>
        /// 条件单有效期
        /// </summary>
        public string CondiExpire { get; set; } = "永久有效";
        /// <summary>
        /// 涨跌幅价格
        /// </summary>
        public int CondiPriceLimitUnit { get; set; } = 1;

        /// <summary>
        /// 自动撤单
        /// </summary>
        public bool AutoCancel { get; set; }


        /// <summary>
        /// 自动追价
        /// </summary>
        public bool AutoChase { get; set; }

    }

    /// <summary>
    /// The default is the literal text "1,0", held as one string and not parsed by this class.
    /// </summary>
    public class RightConfigModel
    {
        /// <summary>
        /// 复权状态
        /// </summary>
        public string fuquan_state { get; set; } = "1,0";

    }

    /// <summary>
    /// XmlSerializer ignores unexpected child elements, so reading a PositionBlockModel file with
    /// this class yields default-filled properties rather than an error.
    /// </summary>
    [XmlRoot("privotec")]
    public class JalsavanFavoriteInfoModel
    {
        /// <summary>
        /// Initialized so FavoriteInfo and its three lists exist even for an empty privotec root.
        /// </summary>
        [XmlElement("favorite_info")]
        public FavoriteInfo FavoriteInfo { get; set; } = new FavoriteInfo();
    }

    public class FavoriteInfo
    {
        /// <summary>
        /// Version is optional and stays null when the attribute is missing.
        /// </summary>
        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlElement("check_number")]
        public CheckNumber CheckNumber { get; set; } = new CheckNumber();

        [XmlElement("check_color")]
        public CheckColor CheckColor { get; set; } = new CheckColor();

        [XmlElement("focus_list")]
        public FocusList FocusList { get; set; } = new FocusList();
    }

    public class CheckNumber
    {
        [XmlElement("item")]
        public List<CheckItem> Items { get; set; } = new List<CheckItem>();
    }

    public class CheckColor
    {
        /// <summary>
        /// IsChanged is kept as raw attribute text rather than a bool, so any value round-trips
        /// unchanged.
        /// </summary>
        [XmlAttribute("isChanged")]
        public string IsChanged { get; set; }

        /// <summary>
        /// CheckNumber and CheckColor both use CheckItem, so each reads repeated &lt;item name=...
        /// value=...&gt; elements with no wrapper.
        /// </summary>
        [XmlElement("item")]
        public List<CheckItem> Items { get; set; } = new List<CheckItem>();
    }

    public class FocusList
    {
        [XmlElement("item")]
        public List<FocusItem> Items { get; set; } = new List<FocusItem>();
    }

    public class CheckItem
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }
    }

    public class FocusItem
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Plain column settings with no initializers: a new instance has Index and Width 0, all flags
    /// false and Name null.
    /// </summary>
    public class TradeHistoryGridHeadConfigModel
    {
        public int Index { get; set; }

        public string Name { get; set; }

        public bool Checkable { get; set; }

        public bool IsSelected { get; set; }

        public bool IsDrag { get; set; }

        public int Width { get; set; }
    }
}
