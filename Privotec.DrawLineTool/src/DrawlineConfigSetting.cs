/*
 * Central static configuration for the drawing tools. It holds fixed tables that map tool config
 * names to display text, tooltips and resource keys, mutable default style values for new
 * drawings, and the user's chosen toolbar list stored in an INI file. The static constructor
 * derives the INI and JSON paths from DrawLineCommon.DrawLineFolder after every field initializer
 * has built the dictionaries and defaults. LoadCustomDrawlineToolList fills CustomDrawlinesKeys
 * from the INI entry or from a built-in default set. SaveCustomDrawlineTools writes the list back
 * in the same comma form, and GetInitProfile and SaveInitProfile read and write any key in the
 * same file and section.
 */
using Privotec.DrawLineTool.UI;
using static Privotec.DrawLineTool.UI.Theme;
using Privotec.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privotec.DrawLineTool
{
    /// <summary>
    /// 配置文档设置
    /// </summary>
    internal static class DrawlineConfigSetting
    {
        /// <summary>
        /// Set by the static constructor; the public setter lets other code redirect every INI read
        /// and write, including the toolbar load and save.
        /// </summary>
        public static string UserConfigPath {  get; set; }
        /// <summary>
        /// Path of the JSON file of default properties for new lines; this class only assigns it.
        /// </summary>
        public static string NewDrawlineDefaultPropertyFilePath { get; set; }
        /// <summary>
        /// Fixed period identifiers; as const fields they are inlined at each use.
        /// </summary>
        public const int TRENDPERIODID = 8192;
        public const int WEEKPERIODID = 20480;
        public const int MONTHPERIODID = 24576;
        public const int YEARPERIODID = 28672;

        /// <summary>
        /// The getter hands out the live list, so callers that add or remove entries change what
        /// SaveCustomDrawlineTools writes. The loader may replace the whole instance, so a
        /// reference held from before can go stale.
        /// </summary>
        public static List<string> CustomDrawlinesKeys
        {
            get { return _customDrawlinesKeys; }
            private set { _customDrawlinesKeys = value; }
        }

        /// <summary>
        /// Maps each drawing type's config name to its Chinese display name. Collection
        /// initializers call Add, so a repeated key throws during type initialization and the whole
        /// class becomes unusable.
        /// </summary>
        public static readonly Dictionary<string, string> AllZiZhuDic = new Dictionary<string, string>()
        {
            { DrawlineConfigNames.StraightLine,"直线"},{ DrawlineConfigNames.HalfLine,"射线"},
            { DrawlineConfigNames.XianDuan,"线段"},{ DrawlineConfigNames.Arrow,"箭头线段"},
            { DrawlineConfigNames.ShuipPing,"水平线"},{ DrawlineConfigNames.ChuiZhi,"垂直线"},
            { DrawlineConfigNames.PingXing,"平行线" },{ DrawlineConfigNames.Channel,"通道线"},
            { DrawlineConfigNames.Pathline,"折线"},{ DrawlineConfigNames.Graffiti,"自由画线"},
            { DrawlineConfigNames.Regressionline,"线性回归带"},{ DrawlineConfigNames.Rectangel,"矩形"},
            { DrawlineConfigNames.Circle,"椭圆"},{ DrawlineConfigNames.Truecircle,"圆形"},
            { DrawlineConfigNames.ResistanceArchLine,"圆弧形"},{ DrawlineConfigNames.Triangle,"三角形"},
            { DrawlineConfigNames.Period,"等周期线"},{ DrawlineConfigNames.FibPeriod,"斐波那契周期线"},
            { DrawlineConfigNames.GoldenLine,"黄金分割线"},{ DrawlineConfigNames.JiangEn,"江恩角度线"},
            { DrawlineConfigNames.LangThree,"三浪线"},{ DrawlineConfigNames.LangFive,"五浪线"},
            { DrawlineConfigNames.LangEight,"八浪线"},{ DrawlineConfigNames.AmplitudeRuler,"幅度尺"},
            { DrawlineConfigNames.TimeRuler,"时间尺"},{ DrawlineConfigNames.WaveRuler,"波浪尺"},
            { DrawlineConfigNames.Speed,"速阻线"},{ DrawlineConfigNames.TargetMeasureLine,"度量目标线"},
            { DrawlineConfigNames.NewboxLine,"箱体线"},{ DrawlineConfigNames.PercentageLine,"百分比回撤线"},
            { DrawlineConfigNames.BullProfitLossLine,"多头盈亏线"},{ DrawlineConfigNames.BearProfitLossLine,"空头盈亏线"},
            { DrawlineConfigNames.FlagChannelLine,"旗形通道线"},{ DrawlineConfigNames.AndrewPichForkLine,"安德鲁音叉线"},
            { DrawlineConfigNames.FenceLine,"栅形线"},
            { DrawlineConfigNames.Texticon,"文本"},{ DrawlineConfigNames.Callout,"注释"},
            { DrawlineConfigNames.ArrowMarkup,"上涨箭头"},{ DrawlineConfigNames.ArrowMarkdown,"下跌箭头"},
            { DrawlineConfigNames.ArrowMark,"趋势箭头"}

        };

        /// <summary>
        /// Same key-to-text pattern, for toolbar function buttons instead of drawing types.
        /// </summary>
        public static readonly Dictionary<string, string> AllToolTipDic = new Dictionary<string, string>()
        {
            { DrawlineConfigNames.MoreDrawline, "更多画线"}, { DrawlineConfigNames.LianXu, "连续画线"},
            { DrawlineConfigNames.CiXi, "画线节点自动吸附"},{ DrawlineConfigNames.CrossPeriodTool, "跨周期画线"},
            { DrawlineConfigNames.Visible, "全部显示"},{ DrawlineConfigNames.Hide, "全部隐藏"},
            { DrawlineConfigNames.Delete, "全部删除"},{ DrawlineConfigNames.DrawLineCommunity, "画线社区"},
            { DrawlineConfigNames.PlanManager, "方案管理"},{ DrawlineConfigNames.PlanShare, "分享" },
            { DrawlineConfigNames.MeasureTool, "测量工具"},
        };

        /// <summary>
        /// Covers every key of both maps above, plus Location and Illustration, which have no text
        /// entry there. Lookups that move from this map into the text maps must allow for a missing
        /// key.
        /// </summary>
        public static readonly Dictionary<string, string> AllNameGeometryDic = new Dictionary<string, string>()
        {
            { DrawlineConfigNames.StraightLine,"Drawline.Type.StraightLine"},{ DrawlineConfigNames.HalfLine,"Drawline.Type.HalfLine"},
            { DrawlineConfigNames.XianDuan,"Drawline.Type.XianDuan"},{ DrawlineConfigNames.Arrow,"Drawline.Type.Arrow"},
            { DrawlineConfigNames.ShuipPing,"Drawline.Type.ShuiPing"},{ DrawlineConfigNames.ChuiZhi,"Drawline.Type.ChuiZhi"},
            { DrawlineConfigNames.PingXing,"Drawline.Type.PingXing"},{ DrawlineConfigNames.Rectangel,"Drawline.Type.Rectangle"},
            { DrawlineConfigNames.Circle,"Drawline.Type.Circle"},{ DrawlineConfigNames.Period,"Drawline.Type.Period"},
            { DrawlineConfigNames.FibPeriod,"Drawline.Type.FibPeriod"},{ DrawlineConfigNames.GoldenLine,"Drawline.Type.GoldenLine"},
            { DrawlineConfigNames.JiangEn,"Drawline.Type.JiangEn"},{ DrawlineConfigNames.LangThree,"Drawline.Type.3lang"},
            { DrawlineConfigNames.LangFive,"Drawline.Type.5lang"},{ DrawlineConfigNames.LangEight,"Drawline.Type.8lang"},
            { DrawlineConfigNames.AmplitudeRuler,"Drawline.Type.AmplitudeRuler"},{ DrawlineConfigNames.TimeRuler,"Drawline.Type.TimeRuler"},
            { DrawlineConfigNames.WaveRuler,"Drawline.Type.WaveRuler"},{ DrawlineConfigNames.Speed,"Drawline.Type.Speed"},
            { DrawlineConfigNames.Channel,"Drawline.Type.Channel"},{ DrawlineConfigNames.Texticon,"Drawline.Type.Text"},
            { DrawlineConfigNames.Pathline,"Drawline.Type.PathLine"},{ DrawlineConfigNames.Truecircle,"Drawline.Type.TrueCircle"},
            { DrawlineConfigNames.ResistanceArchLine,"Drawline.Type.ResistanceArchLine"},{ DrawlineConfigNames.TargetMeasureLine,"Drawline.Type.TargetMeasureLine"},
            { DrawlineConfigNames.NewboxLine,"Drawline.Type.NewBoxLine"},{ DrawlineConfigNames.AndrewPichForkLine,"Drawline.Type.AndrewPichForkLine"},
            { DrawlineConfigNames.FenceLine,"Drawline.Type.FenceLine"},{ DrawlineConfigNames.Callout,"Drawline.Type.Callout"},
            { DrawlineConfigNames.ArrowMarkup,"Drawline.Type.ArrowMarkUp"},{ DrawlineConfigNames.ArrowMarkdown,"Drawline.Type.ArrowMarkDown"},
            { DrawlineConfigNames.ArrowMark,"Drawline.Type.ArrowMark"},{ DrawlineConfigNames.Graffiti,"Drawline.Type.Graffiti"},
            { DrawlineConfigNames.Regressionline,"Drawline.Type.RegressionLine"},{ DrawlineConfigNames.Triangle,"Drawline.Type.Triangle"},
            { DrawlineConfigNames.PercentageLine,"Drawline.Type.Percentage"},{ DrawlineConfigNames.BullProfitLossLine,"Drawline.Type.BullProfitLoss"},
            { DrawlineConfigNames.BearProfitLossLine,"Drawline.Type.BearProfitLoss"},{ DrawlineConfigNames.FlagChannelLine,"Drawline.Type.FlagChannel"},

            { DrawlineConfigNames.Location,"Drawline.HoverTool.Location"},{DrawlineConfigNames.MoreDrawline,"Drawline.Tool.More"},
            { DrawlineConfigNames.LianXu,"Drawline.Tool.LianXu"},
            { DrawlineConfigNames.CrossPeriodTool,"Drawline.Tool.CrossPeriodDrawLine"},
            { DrawlineConfigNames.CiXi,"Drawline.Tool.CiXi"},
            { DrawlineConfigNames.Hide,"Drawline.Tool.Hide"},{ DrawlineConfigNames.Visible,"Drawline.Tool.Visible"},{ DrawlineConfigNames.Delete,"Drawline.Tool.Delete"},
            { DrawlineConfigNames.MeasureTool,"Drawline.Tool.MeasureTool"},{ DrawlineConfigNames.DrawLineCommunity,"Drawline.Tool.DrawLineCommunity"},
            { DrawlineConfigNames.PlanManager,"Drawline.Tool.PlanManager"},{ DrawlineConfigNames.PlanShare,"Drawline.Tool.PlanShare"},
            { DrawlineConfigNames.Illustration,"Drawline.Tool.Illustration"}

        };

        /// <summary>
        /// Field initializers have already run when this body executes. DrawLineFolder is read only
        /// once here, so a later change to it does not move the files. For example, folder D gives
        /// D\config.ini and D\NewLineDefaultProperty.json.
        /// </summary>
        static DrawlineConfigSetting()
        {
            UserConfigPath = DrawLineCommon.DrawLineFolder + "\\config.ini";
            NewDrawlineDefaultPropertyFilePath = DrawLineCommon.DrawLineFolder + "\\NewLineDefaultProperty.json";
        }

        /// <summary>
        /// 获取初始化配置方法
        /// </summary>
        /// <param name="key">键</param>
        /// <returns>值</returns>
        public static string GetInitProfile(string key)
        {
            // Reads from the "config" section of the file at UserConfigPath as it stands at call
            // time, so a changed path applies from the next read on.
            return IniFile.GetInitKeyValue(_configName, key, UserConfigPath);
        }

        /// <summary>
        /// 保存初始化配置方法
        /// </summary>
        /// <param name="key"> 键</param>
        /// <param name="value">值</param>
        public static void SaveInitProfile(string key, string value)
        {
            // Writes into the same section and file that GetInitProfile reads from.
            IniFile.SaveIniFile(_configName, key, value, UserConfigPath);
        }



        /// <summary>
        /// Section name shared by every INI read and write in this class.
        /// </summary>
        private static string _configName = "config";

        /// <summary>
        /// Stays empty until LoadCustomDrawlineToolList runs.
        /// </summary>
        private static List<string> _customDrawlinesKeys = new List<string>();

        #region Init
        /// <summary>
        /// Mutable defaults for the lines, backgrounds and text of new drawings. No method in this
        /// class loads or saves them, and Yellow6 serves as line, background, font and border
        /// colour alike.
        /// </summary>
        public static string DefaultLineBrushKey { get; set; } = BrushKeys.Yellow6;

        public static double DefaultLineOpacity { get; set; } = 1;

        public static double DefaultLineThickness { get; set; } = 1;

        public static bool DefaultBackgroundVisible { get; set; } = true;

        public static string DefaultBackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// A fill opacity of 0.15 gives shape backgrounds 15 percent coverage.
        /// </summary>
        public static double DefaultBackgroundOpacity { get; set; } = 0.15;

        public static int DefaultDashLineType { get; set; } = 0;

        public static string DefaultTextFontBrushKey { get; set; } = BrushKeys.Yellow6;

        public static string DefaultTextBorderBrushKey { get; set; } = BrushKeys.Yellow6;

        public static bool DefaultTextBorderVisible { get; set; } = false;

        public static string DefaultTextBackgroundBrushKey { get; set; } = BrushKeys.F1;

        public static double DefaultTextBackgroundOpacity { get; set; } = 0.15;

        public static bool DefaultTextBold { get; set; } = false;

        public static bool DefaultTextUnderline { get; set; } = false;



        /// <summary>
        /// The callout and the three arrow-mark groups below each pair font or border keys with a
        /// fully opaque background, unlike the 0.15 used for general shapes and text.
        /// </summary>
        public static string DefaultCalloutBorderBrushKey { get; set; } = BrushKeys.Blue6;

        public static string DefaultCalloutFontBrushKey { get; set; } = BrushKeys.Gray9;

        public static string DefaultCalloutBackgroundBrushKey { get; set; } = BrushKeys.Blue6;

        public static double DefaultCalloutBackgroundOpacity { get; set; } = 1;



        public static string DefaultArrowMarkUpFontBrushKey { get; set; } = BrushKeys.Red6;

        public static string DefaultArrowMarkUpBackgroundBrushKey { get; set; } = BrushKeys.Red6;

        public static double DefaultArrowMarkUpBackgroundOpacity { get; set; } = 1;



        public static string DefaultArrowMarkDownFontBrushKey { get; set; } = BrushKeys.Green6;

        public static string DefaultArrowMarkDownBackgroundBrushKey { get; set; } = BrushKeys.Green6;

        public static double DefaultArrowMarkDownBackgroundOpacity { get; set; } = 1;



        public static string DefaultArrowMarkerFontBrushKey { get; set; } = BrushKeys.Blue6;

        public static string DefaultArrowMarkerBackgroundBrushKey { get; set; } = BrushKeys.Blue6;

        public static double DefaultArrowMarkerBackgroundOpacity { get; set; } = 1;

        /// <summary>
        /// Read from Theme at type initialization, so a later change to Theme.DefaultFontFamily or
        /// Theme.Fonts.Normal does not update these two defaults.
        /// </summary>
        public static string DefaultTextFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();

        public static double DefaultTextFontSize { get; set; } = Theme.Fonts.Normal;

        #endregion
        /// <summary>
        /// 加载自选设置
        /// </summary>
        public static void LoadCustomDrawlineToolList()
        {
            // Clearing first keeps a reload from appending to entries loaded earlier.
            CustomDrawlinesKeys.Clear();
            // A missing file skips straight to the default list.
            if (System.IO.File.Exists(UserConfigPath))
            {
                string customLine = IniFile.GetInitKeyValue(_configName, DrawlineConfigNames.ToolBarBtn2, UserConfigPath);
                // Both an empty value and "-1" count as no saved choice.
                if (!string.IsNullOrEmpty(customLine) && customLine != "-1")
                {
                    // RemoveEmptyEntries drops blanks from doubled or trailing commas; for
                    // example, "chengya,3lang,,texticon," yields StraightLine, LangThree and
                    // "texticon". Unknown tokens are kept as they are, and duplicates are not
                    // removed.
                    foreach (string line in customLine.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // Only these four tokens are renamed to config names; any other token is
                        // treated as a config name already.
                        if (line == "chengya") { CustomDrawlinesKeys.Add(DrawlineConfigNames.StraightLine); }
                        else if (line == "3lang") { CustomDrawlinesKeys.Add(DrawlineConfigNames.LangThree); }
                        else if (line == "5lang") { CustomDrawlinesKeys.Add(DrawlineConfigNames.LangFive); }
                        else if (line == "8lang") { CustomDrawlinesKeys.Add(DrawlineConfigNames.LangEight); }
                        else { CustomDrawlinesKeys.Add(line); }
                    }
                }
            }
            // This fallback covers a missing file, an empty or "-1" value, and a value made only
            // of commas. It assigns a new list rather than filling the cleared one.
            if (CustomDrawlinesKeys.Count <= 0)
            {
                // The ten default keys are written as literal strings rather than through
                // DrawlineConfigNames.
                CustomDrawlinesKeys = new List<string>() {
                    "straightline", "xianduan", "pingxing",
                    "rectangel", "fib_period", "golden_line",
                    "jiang_en", "timeRuler", "waveRuler",
                    "texticon"
                };
            }
        }

        /// <summary>
        /// Builds the comma form that LoadCustomDrawlineToolList reads: ["a","b"] becomes "a,b,",
        /// and the trailing comma is dropped as an empty entry on load. An empty list saves "",
        /// which loads back as the default set.
        /// </summary>
        public static void SaveCustomDrawlineTools()
        {
            string customKeyString = "";
            foreach (string key in CustomDrawlinesKeys)
            {
                customKeyString = $"{customKeyString}{key},";
            }
            SaveInitProfile(DrawlineConfigNames.ToolBarBtn2, customKeyString);
        }
    }
}
