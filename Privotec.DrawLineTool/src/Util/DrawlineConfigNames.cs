using System;

namespace Privotec.DrawLineTool.Util
{
    /// <summary>
    /// Holds the setting keys, stored attribute names and state file names for the line-drawing
    /// tool. Every value is a literal string, so renaming a value orphans any data already saved
    /// under the old key, while renaming a field only touches the code that refers to it.
    /// </summary>
    public static class DrawlineConfigNames
    {
        /// <summary>
        /// 推荐画线的字段
        /// </summary>
        public static readonly string ToolBarBtn2 = @"ToolBarBtn2";

        /// <summary>
        /// 画线工具选中
        /// </summary>
        public static readonly string MoreDrawline = @"moredrawline";

        /// <summary>
        /// 是否连续
        /// </summary>
        public static readonly string LianXu = @"lianxu";

        /// <summary>
        /// 是否磁吸
        /// </summary>
        public static readonly string CiXi = @"cixi";

        /// <summary>
        /// 跨周期
        /// </summary>
        public static readonly string CrossPeriodTool = @"crossperioddrawline";

        /// <summary>
        /// 可见
        /// </summary>
        public static readonly string Visible = @"visible";

        /// <summary>
        /// 隐藏
        /// </summary>
        public static readonly string Hide = @"hide";

        /// <summary>
        /// 删除
        /// </summary>
        public static readonly string Delete = @"delete";

        /// <summary>
        /// 画线小刀
        /// </summary>
        public static readonly string DrawLineCommunity = @"drawlinecommunity";

        /// <summary>
        /// 我的计划
        /// </summary>
        public static readonly string PlanManager = @"planmanager";

        /// <summary>
        /// 分享
        /// </summary>
        public static readonly string PlanShare = @"planshare";

        /// <summary>
        /// 测量
        /// </summary>
        public static readonly string MeasureTool = @"measuretool";

        /// <summary>
        /// 历史节点
        /// </summary>
        public static readonly string Location = @"location";

        /// <summary>
        /// 用法说明
        /// </summary>
        public static readonly string Illustration = @"illustration";

        /// <summary>
        /// 涂鸦第一次使用提醒
        /// </summary>
        public static readonly string GraffitiStartTipVisible = @"GraffitiStartTipVisible";

        /// <summary>
        /// 涂鸦第一次选择元素后使用提醒
        /// </summary>
        public static readonly string GraffitiEndTipVisible = @"GraffitiEndTipVisible";

        /// <summary>
        /// 测量工具小红点
        /// </summary>
        public static readonly string MeasureToolRedPointVisible = @"MeasureToolRedPointVisible";

        /// <summary>
        /// 进入分享计划交易单元得上一次时间
        /// </summary>
        public static readonly string SharePlanTime = @"SharePlanTime";

        /// <summary>
        /// 进入分享计划交易单元得上一次分享计划总数
        /// </summary>
        public static readonly string SharePlanCount = @"SharePlanCount";

        #region 画线key
        /// <summary>
        /// 直线
        /// </summary>
        public static readonly string StraightLine = @"straightline";

        /// <summary>
        /// 射线
        /// </summary>
        public static readonly string HalfLine = @"halfline";

        /// <summary>
        /// 线段
        /// </summary>
        public static readonly string XianDuan = @"xianduan";

        /// <summary>
        /// 箭头
        /// </summary>
        public static readonly string Arrow = @"arrow";

        /// <summary>
        /// 水平线
        /// </summary>
        public static readonly string ShuipPing = @"shuiping";

        /// <summary>
        /// 垂直线
        /// </summary>
        public static readonly string ChuiZhi = @"chuizhi";

        /// <summary>
        /// 平行线
        /// </summary>
        public static readonly string PingXing = @"pingxing";

        /// <summary>
        /// 平行线线通道
        /// </summary>
        public static readonly string Channel = @"channel";

        /// <summary>
        /// 路径线
        /// </summary>
        public static readonly string Pathline = @"pathline";

        /// <summary>
        /// 涂鸦
        /// </summary>
        public static readonly string Graffiti = @"graffiti";

        /// <summary>
        /// 线性回归线
        /// </summary>
        public static readonly string Regressionline = @"regressionline";

        /// <summary>
        /// 矩形
        /// </summary>
        public static readonly string Rectangel = @"rectangel";

        /// <summary>
        /// 螺旋线
        /// </summary>
        public static readonly string Circle = @"circle";

        /// <summary>
        /// 正圆
        /// </summary>
        public static readonly string Truecircle = @"truecircle";

        /// <summary>
        /// 波浪尺
        /// </summary>
        public static readonly string ResistanceArchLine = @"resistancearchline";

        /// <summary>
        /// 三角形
        /// </summary>
        public static readonly string Triangle = @"triangle";

        /// <summary>
        /// 周期线
        /// </summary>
        public static readonly string Period = @"period";

        /// <summary>
        /// 费波线
        /// </summary>
        public static readonly string FibPeriod = @"fib_period";

        /// <summary>
        /// 黄金分割
        /// </summary>
        public static readonly string GoldenLine = @"golden_line";

        /// <summary>
        /// 箱体线
        /// </summary>
        public static readonly string JiangEn = @"jiang_en";

        /// <summary>
        /// 三浪
        /// </summary>
        public static readonly string LangThree = @"langthree";

        /// <summary>
        /// 五浪
        /// </summary>
        public static readonly string LangFive = @"langfive";

        /// <summary>
        /// 八浪
        /// </summary>
        public static readonly string LangEight = @"langeight";

        /// <summary>
        /// 振幅标尺
        /// </summary>
        public static readonly string AmplitudeRuler = @"amplitudeRuler";

        /// <summary>
        /// 时间标尺
        /// </summary>
        public static readonly string TimeRuler = "timeRuler";

        /// <summary>
        /// 波浪标尺
        /// </summary>
        public static readonly string WaveRuler = @"waveRuler";

        /// <summary>
        /// 速度阻抗线
        /// </summary>
        public static readonly string Speed = @"speed";

        /// <summary>
        /// 目标价测量线
        /// </summary>
        public static readonly string TargetMeasureLine = @"targetmeasureline";

        /// <summary>
        /// 新箱体线
        /// </summary>
        public static readonly string NewboxLine = @"newboxline";

        /// <summary>
        /// 百分比线
        /// </summary>
        public static readonly string PercentageLine = @"percentageline";

        /// <summary>
        /// 多头盈亏线
        /// </summary>
        public static readonly string BullProfitLossLine = @"bullprofitlossline";

        /// <summary>
        /// 空头盈亏线
        /// </summary>
        public static readonly string BearProfitLossLine = @"bearprofitlossline";

        /// <summary>
        /// 旗形通道线
        /// </summary>
        public static readonly string FlagChannelLine = @"flagchannelline";

        /// <summary>
        /// 一安德鲁音叉线
        /// </summary>
        public static readonly string AndrewPichForkLine = @"andrewpichforkline";

        /// <summary>
        /// 栅栏线
        /// </summary>
        public static readonly string FenceLine = @"fenceline";

        /// <summary>
        /// 文字图标
        /// </summary>
        public static readonly string Texticon = @"texticon";

        /// <summary>
        /// 气泡标注线
        /// </summary>
        public static readonly string Callout = @"callout";

        /// <summary>
        /// 上指标记图标
        /// </summary>
        public static readonly string ArrowMarkup = @"arrowmarkup";

        /// <summary>
        /// 下指标记图标
        /// </summary>
        public static readonly string ArrowMarkdown = @"arrowmarkdown";

        /// <summary>
        /// A型标记图标
        /// </summary>
        public static readonly string ArrowMark = @"arrowmark";

        #endregion

        #region 画线属性配置

        /// <summary>
        /// 画线节点
        /// </summary>
        public static readonly string DrawLine = @"DrawLine";

        /// <summary>
        /// 画线类型
        /// </summary>
        public static readonly string LineType = @"LineType";

        /// <summary>
        /// 分配的唯一ID
        /// </summary>
        public static readonly string CloudId = @"ID";

        /// <summary>
        /// 是否跨周期
        /// </summary>
        public static readonly string IsCrossPeriodLine = @"IsCrossPeriod";

        /// <summary>
        /// 跨周期的PeriodID
        /// </summary>
        public static readonly string PeriodID = @"PeriodID";

        /// <summary>
        /// 名字
        /// </summary>
        public static readonly string LineName = @"LineName";

        /// <summary>
        /// 线粗细
        /// </summary>
        public static readonly string LineThickness = "Width";

        /// <summary>
        /// 是否锁定
        /// </summary>
        public static readonly string IsLocked = @"IsLocked";

        /// <summary>
        /// 曲线画笔
        /// </summary>
        public static readonly string LineBrushKey = @"LineColor";

        /// <summary>
        /// 曲线不透明度
        /// </summary>
        public static readonly string LineOpacity = @"LineOpacity";

        /// <summary>
        /// 虚线类型
        /// </summary>
        public static readonly string DashLineType = @"DWStyle";

        /// <summary>
        /// 是否显示背景
        /// </summary>
        public static readonly string BackgroundVisible = @"BKShow";

        /// <summary>
        /// 背景色
        /// </summary>
        public static readonly string BackgroundBrushKey = @"BKColor";

        /// <summary>
        /// 背景色不透明度
        /// </summary>
        public static readonly string BackgroundOpacity = @"BKOpacity";

        /// <summary>
        /// 是否显示
        /// </summary>
        public static readonly string IsVisible = @"Show";

        /// <summary>
        /// 是否显示文字标注
        /// </summary>
        public static readonly string IsShowTextMark = @"MarkShow";

        /// <summary>
        /// 是否尾部延长
        /// </summary>
        public static readonly string ExtendLine = @"ExtLine";

        /// <summary>
        /// 画笔点
        /// </summary>
        public static readonly string GraffitiPath = @"GraffitiPath";

        /// <summary>
        /// 原始图上水平单位x坐标系宽度
        /// </summary>
        public static readonly string OriginXUnitWidth = "XUintW";

        /// <summary>
        /// 原始图上水平单位y坐标系宽度
        /// </summary>
        public static readonly string OriginYUnitHeight = @"YUnitH";
        /// <summary>
        /// 保存之前是否取反状态
        /// </summary>
        public static readonly string InitOverTurnState = @"IsFlip";

        /// <summary>
        /// 字体
        /// </summary>
        public static readonly string TextFontFamilyName = @"WordName";

        /// <summary>
        /// 字体颜色
        /// </summary>
        public static readonly string TextFontBrushKey = @"WordClr";

        /// <summary>
        /// 字体大小
        /// </summary>
        public static readonly string TextFontSize = @"WordSize";

        /// <summary>
        /// 文字内容
        /// </summary>
        public static readonly string TextContent = @"TextContent";

        /// <summary>
        /// 是否是粗体
        /// </summary>
        public static readonly string TextBold = @"IsBold";

        /// <summary>
        /// 是否有下划线
        /// </summary>
        public static readonly string TextUnderline = @"IsUnderline";

        /// <summary>
        /// 是否显示边框
        /// </summary>
        public static readonly string TextBorderVisible = @"BorderShow";

        /// <summary>
        /// 文字的最大长度
        /// </summary>
        public static readonly string TextMaxLength = @"TextMaxLength";

        /// <summary>
        /// 动态线配置键
        /// </summary>
        public static readonly string DynamicLineConfig = @"CustomConfig";

        /// <summary>
        /// 序列号
        /// </summary>
        public static readonly string DynamicLineIndex = @"Index";

        /// <summary>
        /// 比例
        /// </summary>
        public static readonly string DynamicLineScale = @"Scale";

        /// <summary>
        /// 背景色
        /// </summary>
        public static readonly string DynamicLineBackgroundBrushKey = @"BKColor";

        /// <summary>
        /// 是否默认选中
        /// </summary>
        public static readonly string DynamicLineIsChecked = @"IsChecked";

        /// <summary>
        /// 背景色不透明度
        /// </summary>
        public static readonly string DynamicLineBackgroundOpacity = @"BKOpacity";

        /// <summary>
        /// 快照角点风格存储的节点名称
        /// </summary>
        public static readonly string KeyPoint = @"KeyPoint";

        /// <summary>
        /// 快照角点风格存储的X的索引位置的节点名称
        /// </summary>
        public static readonly string XTime = @"XTime";

        /// <summary>
        /// 快照角点风格存储的角点相对做标点的相对距离
        /// </summary>
        public static readonly string Distance = @"Distance";

        /// <summary>
        /// 快照角点风格存储的y数据类型
        /// </summary>
        public static readonly string YDataType = @"YDataType";

        /// <summary>
        /// 快照角点风格存储的Y的数据
        /// </summary>
        public static readonly string YData = @"YData";

        /// <summary>
        /// 快照角点风格存储的开盘价
        /// </summary>
        public static readonly string OpenPrice = @"OpenPrice";

        /// <summary>
        /// 复全状态
        /// </summary>
        public static readonly string FuQuanState = "FuQuan";

        /// <summary>
        /// 测量工具中当前测量点设为基点
        /// </summary>
        public static readonly string IsBasePoint = "IsBasePt";

        /// <summary>
        /// 当前画线工具给的基点
        /// </summary>
        public static readonly string BasePoint = "BasePoint";

        /// <summary>
        /// 是否是百分比模式
        /// </summary>
        public static readonly string IsPercentageMode = @"IsPercentMode";
        #endregion

        #region ParserLine
        /// <summary>
        /// 画线hover情况下悬浮窗口的固定位置
        /// </summary>
        public static readonly String DrawLineHoverToolWindowPosition= @"DrawLineHoverToolWindowPosition";
        #endregion
        #region key对应跨周期状态存储文件名
        /// <summary>
        /// 跨周期
        /// </summary>
        public static readonly string CrossPeridFileName = @"crossperiod";
        #endregion
    }
}
