/*
 * Holds the string keys under which the themed brushes are stored in the application's resource
 * dictionaries. Every property returns a fixed "Brush.<Name>" string, and nothing here reads or
 * writes a dictionary itself. SourceBrush and SourceSolidColorBrush look these strings up in the
 * merged dictionary that Theme.FindResourceDictionary locates by searching for the F1 key, so F1
 * must be defined in whichever theme dictionary is merged in. The business keys are also written
 * out as plain strings in BizKeyList. LinkBrushesDic pairs most business keys with one step of the
 * ten-step palettes declared at the end, all of which are get-only static properties set once when
 * the type initializes.
 */
using System.Collections.Generic;

namespace Privotec.DrawLineTool.UI
{
    //颜色命名规则: 常用色中的颜色值从1-5   01-02 新门户切换主题时，常用话刷需要切换，其他画刷写死在每个类中，不需要转换
    //拓展颜色中的颜色值依次从1-10   03-04
    //功能色中的颜色值从1-5   05

    /// <summary>
    /// 画刷命名规则
    /// </summary>
    public sealed class BrushKeys
    {
        /// <summary>
        /// The private constructor stops any instance from being created; every member is static,
        /// so callers use BrushKeys.F1 and the like directly.
        /// </summary>
        private BrushKeys()
        {
        }
        #region 基本画刷
        //10 类型透明背景使用
        public static string Transparent { get; } = "Brush.Transparent";
        /// <summary>
        /// 系统最底层的背景色
        /// </summary>
        public static string F1 { get; } = "Brush.F1";
        /// <summary>
        /// 系统最深层次的背景色
        /// </summary>
        public static string F2 { get; } = "Brush.F2";
        /// <summary>
        /// 系统次层背景色
        /// </summary>
        public static string F3 { get; } = "Brush.F3";
        /// <summary>
        /// 系统可选中的前景色
        /// </summary>
        public static string F4 { get; } = "Brush.F4";
        /// <summary>
        /// 系统选择中的前景色
        /// </summary>
        public static string F5 { get; } = "Brush.F5";
        /// <summary>
        /// 文字色
        /// </summary>
        public static string T1 { get; } = "Brush.T1";
        /// <summary>
        /// 文字色,较深
        /// </summary>
        public static string T2 { get; } = "Brush.T2";
        /// <summary>
        /// 文字色,较浅
        /// </summary>
        public static string T3 { get; } = "Brush.T3";
        /// <summary>
        /// 文字色,标注色
        /// </summary>
        public static string T4 { get; } = "Brush.T4";
        /// <summary>
        /// 添加一组常用色用于业务相关
        /// 主要含义是中性色 不具备业务含义
        /// </summary>
        public static string C1 { get; } = "Brush.C1";
        /// <summary>
        /// 常用色二
        /// </summary>
        public static string C2 { get; } = "Brush.C2";
        /// <summary>
        /// 常用色三
        /// </summary>
        public static string C3 { get; } = "Brush.C3";
        /// <summary>
        /// 常用色四
        /// </summary>
        public static string C4 { get; } = "Brush.C4";
        /// <summary>
        /// 常用色五
        /// </summary>
        public static string C5 { get; } = "Brush.C5";

        /// <summary>
        /// 功能色
        /// </summary>
        public static string L1 { get; } = "Brush.L1";
        /// <summary>
        /// 功能色
        /// </summary>
        public static string L2 { get; } = "Brush.L2";
        /// <summary>
        /// 功能色
        /// </summary>
        public static string L3 { get; } = "Brush.L3";
        /// <summary>
        /// 功能色
        /// </summary>
        public static string L4 { get; } = "Brush.L4";

        /// <summary>
        /// Holds the same fifteen strings, in the same order, as the properties of the business
        /// region below. They are written out as literals rather than read from those properties,
        /// so renaming one of those keys means editing both places. Every entry except "Brush.Drop"
        /// also appears as a key of LinkBrushesDic, which has one extra key, "Brush.ControlRise",
        /// that is not listed here.
        /// </summary>
        public static readonly string[] BizKeyList = {
            "Brush.Drop",
            "Brush.DataRise",
            "Brush.DataUnchanged",
            "Brush.DataFall",
            "Brush.CandleRise",
            "Brush.CandleFall",
            "Brush.DataFieldValue",
            "Brush.DataTrendLine",
            "Brush.DataAveLine",
            "Brush.SelfSecurityName",
            "Brush.SecurityName",
            "Brush.NewTrend1",
            "Brush.NewTrend2",
            "Brush.NewTrend3",
            "Brush.PositionLine" };

        #endregion
        #region 业务中使用的主题关联色
        /// <summary>
        /// 底色
        /// </summary>
        public static string Drop { get; } = "Brush.Drop";
        /// <summary>
        /// 涨色
        /// </summary>
        public static string DataRise { get; } = "Brush.DataRise";
        /// <summary>
        /// 平盘色
        /// </summary>
        public static string DataUnchanged { get; } = "Brush.DataUnchanged";
        /// <summary>
        /// 跌色
        /// </summary>
        public static string DataFall { get; } = "Brush.DataFall";
        /// <summary>
        /// K线涨色
        /// </summary>
        public static string CandleRise { get; } = "Brush.CandleRise";
        /// <summary>
        /// K线跌色
        /// </summary>
        public static string CandleFall { get; } = "Brush.CandleFall";
        /// <summary>
        /// 数值
        /// </summary>
        public static string DataFieldValue { get; } = "Brush.DataFieldValue";
        /// <summary>
        /// 数据趋势线
        /// </summary>
        public static string DataTrendLine { get; } = "Brush.DataTrendLine";
        /// <summary>
        /// 数据平均线
        /// </summary>
        public static string DataAveLine { get; } = "Brush.DataAveLine";
        /// <summary>
        /// 单品种标题
        /// </summary>
        public static string SelfSecurityName { get; } = "Brush.SelfSecurityName";
        /// <summary>
        /// 标题
        /// </summary>
        public static string SecurityName { get; } = "Brush.SecurityName";

        /// <summary>
        /// These four keys have no summary. In LinkBrushesDic they are paired with Purple7,
        /// Orange7, Pink7 and Yellow7 in that order, and they are the last four entries of
        /// BizKeyList.
        /// </summary>
        public static string NewTrend1 { get; } = "Brush.NewTrend1";
        public static string NewTrend2 { get; } = "Brush.NewTrend2";
        public static string NewTrend3 { get; } = "Brush.NewTrend3";
        public static string PositionLine { get; } = "Brush.PositionLine";
        #endregion

        #region M版底层使用的主题关联色
        /// <summary>
        /// Linear and Baseline are not referenced by BizKeyList or LinkBrushesDic. Like every key
        /// here, they resolve only if the loaded theme dictionary defines "Brush.Linear" and
        /// "Brush.Baseline".
        /// </summary>
        public static string Linear { get; } = "Brush.Linear";

        public static string Baseline { get; } = "Brush.Baseline";

        /// <summary>
        /// Each palette below has steps 1 to 10 of one hue, and the key is "Brush." followed by the
        /// hue and step, so Red6 is "Brush.Red6". LinkBrushesDic uses Red6 as the value for
        /// DataRise, CandleRise and "Brush.ControlRise".
        /// </summary>
        public static string Red1 { get; } = "Brush.Red1";
        public static string Red2 { get; } = "Brush.Red2";
        public static string Red3 { get; } = "Brush.Red3";
        public static string Red4 { get; } = "Brush.Red4";
        public static string Red5 { get; } = "Brush.Red5";
        public static string Red6 { get; } = "Brush.Red6";
        public static string Red7 { get; } = "Brush.Red7";
        public static string Red8 { get; } = "Brush.Red8";
        public static string Red9 { get; } = "Brush.Red9";
        public static string Red10 { get; } = "Brush.Red10";

        /// <summary>
        /// In LinkBrushesDic, Green6 is paired with DataFall and Green5 with CandleFall, so falling
        /// data and falling candles use different steps of the palette, while their rising
        /// counterparts share Red6.
        /// </summary>
        public static string Green1 { get; } = "Brush.Green1";
        public static string Green2 { get; } = "Brush.Green2";
        public static string Green3 { get; } = "Brush.Green3";
        public static string Green4 { get; } = "Brush.Green4";
        public static string Green5 { get; } = "Brush.Green5";
        public static string Green6 { get; } = "Brush.Green6";
        public static string Green7 { get; } = "Brush.Green7";
        public static string Green8 { get; } = "Brush.Green8";
        public static string Green9 { get; } = "Brush.Green9";
        public static string Green10 { get; } = "Brush.Green10";

        /// <summary>
        /// Blue7 is the value paired with DataTrendLine in LinkBrushesDic.
        /// </summary>
        public static string Blue1 { get; } = "Brush.Blue1";
        public static string Blue2 { get; } = "Brush.Blue2";
        public static string Blue3 { get; } = "Brush.Blue3";
        public static string Blue4 { get; } = "Brush.Blue4";
        public static string Blue5 { get; } = "Brush.Blue5";
        public static string Blue6 { get; } = "Brush.Blue6";
        public static string Blue7 { get; } = "Brush.Blue7";
        public static string Blue8 { get; } = "Brush.Blue8";
        public static string Blue9 { get; } = "Brush.Blue9";
        public static string Blue10 { get; } = "Brush.Blue10";

        /// <summary>
        /// No DarkBlue step is used as a value in LinkBrushesDic.
        /// </summary>
        public static string DarkBlue1 { get; } = "Brush.DarkBlue1";
        public static string DarkBlue2 { get; } = "Brush.DarkBlue2";
        public static string DarkBlue3 { get; } = "Brush.DarkBlue3";
        public static string DarkBlue4 { get; } = "Brush.DarkBlue4";
        public static string DarkBlue5 { get; } = "Brush.DarkBlue5";
        public static string DarkBlue6 { get; } = "Brush.DarkBlue6";
        public static string DarkBlue7 { get; } = "Brush.DarkBlue7";
        public static string DarkBlue8 { get; } = "Brush.DarkBlue8";
        public static string DarkBlue9 { get; } = "Brush.DarkBlue9";
        public static string DarkBlue10 { get; } = "Brush.DarkBlue10";

        /// <summary>
        /// Cyan6 is the value paired with DataFieldValue in LinkBrushesDic.
        /// </summary>
        public static string Cyan1 { get; } = "Brush.Cyan1";
        public static string Cyan2 { get; } = "Brush.Cyan2";
        public static string Cyan3 { get; } = "Brush.Cyan3";
        public static string Cyan4 { get; } = "Brush.Cyan4";
        public static string Cyan5 { get; } = "Brush.Cyan5";
        public static string Cyan6 { get; } = "Brush.Cyan6";
        public static string Cyan7 { get; } = "Brush.Cyan7";
        public static string Cyan8 { get; } = "Brush.Cyan8";
        public static string Cyan9 { get; } = "Brush.Cyan9";
        public static string Cyan10 { get; } = "Brush.Cyan10";

        /// <summary>
        /// Yellow7 is the value paired with PositionLine in LinkBrushesDic.
        /// </summary>
        public static string Yellow1 { get; } = "Brush.Yellow1";
        public static string Yellow2 { get; } = "Brush.Yellow2";
        public static string Yellow3 { get; } = "Brush.Yellow3";
        public static string Yellow4 { get; } = "Brush.Yellow4";
        public static string Yellow5 { get; } = "Brush.Yellow5";
        public static string Yellow6 { get; } = "Brush.Yellow6";
        public static string Yellow7 { get; } = "Brush.Yellow7";
        public static string Yellow8 { get; } = "Brush.Yellow8";
        public static string Yellow9 { get; } = "Brush.Yellow9";
        public static string Yellow10 { get; } = "Brush.Yellow10";

        /// <summary>
        /// In LinkBrushesDic, Gold8 is paired with SecurityName and Gold7 with DataAveLine.
        /// </summary>
        public static string Gold1 { get; } = "Brush.Gold1";
        public static string Gold2 { get; } = "Brush.Gold2";
        public static string Gold3 { get; } = "Brush.Gold3";
        public static string Gold4 { get; } = "Brush.Gold4";
        public static string Gold5 { get; } = "Brush.Gold5";
        public static string Gold6 { get; } = "Brush.Gold6";
        public static string Gold7 { get; } = "Brush.Gold7";
        public static string Gold8 { get; } = "Brush.Gold8";
        public static string Gold9 { get; } = "Brush.Gold9";
        public static string Gold10 { get; } = "Brush.Gold10";

        /// <summary>
        /// Orange7 is the value paired with NewTrend2 in LinkBrushesDic.
        /// </summary>
        public static string Orange1 { get; } = "Brush.Orange1";
        public static string Orange2 { get; } = "Brush.Orange2";
        public static string Orange3 { get; } = "Brush.Orange3";
        public static string Orange4 { get; } = "Brush.Orange4";
        public static string Orange5 { get; } = "Brush.Orange5";
        public static string Orange6 { get; } = "Brush.Orange6";
        public static string Orange7 { get; } = "Brush.Orange7";
        public static string Orange8 { get; } = "Brush.Orange8";
        public static string Orange9 { get; } = "Brush.Orange9";
        public static string Orange10 { get; } = "Brush.Orange10";

        /// <summary>
        /// Pink7 is the value paired with NewTrend3 in LinkBrushesDic.
        /// </summary>
        public static string Pink1 { get; } = "Brush.Pink1";
        public static string Pink2 { get; } = "Brush.Pink2";
        public static string Pink3 { get; } = "Brush.Pink3";
        public static string Pink4 { get; } = "Brush.Pink4";
        public static string Pink5 { get; } = "Brush.Pink5";
        public static string Pink6 { get; } = "Brush.Pink6";
        public static string Pink7 { get; } = "Brush.Pink7";
        public static string Pink8 { get; } = "Brush.Pink8";
        public static string Pink9 { get; } = "Brush.Pink9";
        public static string Pink10 { get; } = "Brush.Pink10";

        /// <summary>
        /// Purple7 is the value paired with NewTrend1 in LinkBrushesDic.
        /// </summary>
        public static string Purple1 { get; } = "Brush.Purple1";
        public static string Purple2 { get; } = "Brush.Purple2";
        public static string Purple3 { get; } = "Brush.Purple3";
        public static string Purple4 { get; } = "Brush.Purple4";
        public static string Purple5 { get; } = "Brush.Purple5";
        public static string Purple6 { get; } = "Brush.Purple6";
        public static string Purple7 { get; } = "Brush.Purple7";
        public static string Purple8 { get; } = "Brush.Purple8";
        public static string Purple9 { get; } = "Brush.Purple9";
        public static string Purple10 { get; } = "Brush.Purple10";

        /// <summary>
        /// Gray9 is the value for both DataUnchanged and SelfSecurityName in LinkBrushesDic. Static
        /// field and auto-property initializers run in the order they appear, so every key that
        /// LinkBrushesDic reads must stay declared above it. A property moved below it would still
        /// be null when the dictionary is built: as a dictionary key that throws
        /// ArgumentNullException, and as a value it silently stores null.
        /// </summary>
        public static string Gray1 { get; } = "Brush.Gray1";
        public static string Gray2 { get; } = "Brush.Gray2";
        public static string Gray3 { get; } = "Brush.Gray3";
        public static string Gray4 { get; } = "Brush.Gray4";
        public static string Gray5 { get; } = "Brush.Gray5";
        public static string Gray6 { get; } = "Brush.Gray6";
        public static string Gray7 { get; } = "Brush.Gray7";
        public static string Gray8 { get; } = "Brush.Gray8";
        public static string Gray9 { get; } = "Brush.Gray9";
        public static string Gray10 { get; } = "Brush.Gray10";

        //业务色中可配的，配置与轮廓图，基权K线，分时图，指标图相关
        //如果需求增加时，在此数组增加一个元素Key //18.3缺少有关联性的Brush,在此数组增加两个元素Key
        public static Dictionary<string, string> LinkBrushesDic = new Dictionary<string, string> { { DataRise, Red6 }, { DataFall, Green6 }, { CandleRise, Red6 }, { CandleFall, Green5 }, { DataUnchanged, Gray9 }, { DataFieldValue, Cyan6 }, { SelfSecurityName, Gray9 }, { SecurityName, Gold8 }, { DataTrendLine, Blue7 }, { DataAveLine, Gold7 }, { NewTrend1, Purple7 }, { NewTrend2, Orange7 }, { NewTrend3, Pink7 }, { PositionLine, Yellow7 }, {"Brush.ControlRise", Red6} };
        #endregion
    }
}
