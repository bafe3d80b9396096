/*
 * Shared helpers for the drawing tools: colour packing to and from an int, a factory that turns a
 * numeric tool id into a new graphics object, and a lazily filled per-type cache of Tool objects.
 * Graphics objects are created fresh on each call. GetToolByType instead hands out one shared Tool
 * per ToolType, kept in the static _tools array for the life of the process. Types that neither
 * switch covers give null.
 */
using Privotec.Core;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Model;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace Privotec.DrawLineTool.Util
{
    internal static class HelperFunctions
    {
        /// <summary>
        /// Indexed by the ToolType value, so every ToolType passed to GetToolByType must be below
        /// 150; a slot stays null until GetToolByType first fills it.
        /// </summary>
        private static Tool[] _tools = new Tool[150];

        /// <summary>
        /// Returns the system arrow cursor on every read.
        /// </summary>
        public static Cursor DefaultCursor
        {
            get { return Cursors.Arrow; }
        }

        /// <summary>
        /// Packs red into the low byte, green into the next and blue into the third, dropping
        /// alpha. Example: R 0x12, G 0x34 and B 0x56 give 0x563412.
        /// </summary>
        public static int ColorToInt(System.Windows.Media.Color clr)
        {
            Byte r = clr.R;
            Byte g = clr.G;
            return (clr.B << 16) + (g << 8) + r;
        }

        /// <summary>
        /// Inverse of ColorToInt: bits above the third byte are ignored, and the result is fully
        /// opaque because FromRgb sets alpha to 255.
        /// </summary>
        public static System.Windows.Media.Color IntToColor(int clr)
        {
            Byte r = (byte)(clr & 0xFF);
            Byte g = (byte)((clr & 0xFF00) >> 8);
            Byte b = (byte)((clr & 0xFF0000) >> 16);
            return System.Windows.Media.Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Creates a new, unattached graphics object for a numeric ToolType id on every call; ids
        /// without a case, such as Pointer, give null.
        /// </summary>
        public static GraphicsBase CreateGraphicsById(int typeId)
        {
            switch (typeId)
            {
                // Each case casts the ToolType to int, so incoming ids must match the enum's
                // numeric values.
                case (int)ToolType.Line://直线
                    return new GraphicsLine();
                case (int)ToolType.Graffiti:
                    return new GraphicsGraffitiLine();
                case (int)ToolType.PathLine:
                    return new GraphicsPathLine();
                case (int)ToolType.StraightLine://线段
                    return new GraphicsStraightLine();
                case (int)ToolType.HalfLine://射线
                    return new GraphicsHalfLine();
                case (int)ToolType.ArrowLine://箭头线
                    return new GraphicsArrowLine();
                case (int)ToolType.Ellipse:
                    return new GraphicsEllipse();
                case (int)ToolType.Rectangle:
                    return new GraphicsRectangle();
                case (int)ToolType.HorizonLine:
                    return new GraphicsHorizonLine();
                case (int)ToolType.VerticalLine:
                    return new GraphicsVerticalLine();
                case (int)ToolType.ParallelLine:
                    return new GraphicsParallelLine();
                case (int)ToolType.PeriodLine:
                    return new GraphicsPeriodLine();
                case (int)ToolType.Lang3Line:
                    return new Graphics3LangLine();
                case (int)ToolType.Lang5Line:
                    return new Graphics5LangLine();
                case (int)ToolType.Lang8Line:
                    return new Graphics8LangLine();
                case (int)ToolType.GoldenSectionLine:
                    return new GraphicsGoldenSectionLine();
                case (int)ToolType.JiangEnAngleLine:
                    return new GraphicsJiangEnAngleLine();
                case (int)ToolType.Text:
                    return new GraphicsText();
                case (int)ToolType.FibPeriodLine://斐波那契周期
                    return new GraphicsFibPeriodLine();
                case (int)ToolType.AmplitudeRuler://振幅标尺
                    return new GraphicsAmplitudeRuler();
                case (int)ToolType.TimeRuler://时间标尺
                    return new GraphicsTimeRuler();
                case (int)ToolType.WaveRuler://波浪标尺
                    return new GraphicsWaveRuler();
                case (int)ToolType.ChannelLine://通道线
                    return new GraphicsChannelLine();
                case (int)ToolType.SpeedResistance://速度阻力线
                    return new GraphicsSpeedResistance();
                case (int)ToolType.AndrewPichforkLine://安德鲁干草叉
                    return new GraphicsAndrewPichForkLine();
                case (int)ToolType.FenceLine://栅栏
                    return new GraphicsFenceLine();
                case (int)ToolType.PercentageLine://百分比线
                    return new GraphicsPercentageLine();
                case (int)ToolType.TargetMeasureLine://目标位测量线
                    return new GraphicsTargetMeasureLine();
                case (int)ToolType.TrueCircle://圆形
                    return new GraphicsTrueCircle();
                case (int)ToolType.NewBoxLine://新长方体
                    return new GraphicsNewBoxLine();
                case (int)ToolType.ResistanceArchLine://阻力线
                    return new GraphicsResistanceArchLine();
                case (int)ToolType.Callout://标注
                    return new GraphicsCallout();
                case (int)ToolType.ArrowMarkUp://向上箭头
                    return new GraphicsArrowMarkUp();
                case (int)ToolType.ArrowMarkDown://向下箭头
                    return new GraphicsArrowMarkDown();
                case (int)ToolType.ArrowMarker://箭头指标
                    return new GraphicsArrowMarker();
                case (int)ToolType.RegressionTrend://回归趋势线
                    return new GraphicsRegressionTrend();
                case (int)ToolType.Triangle://三角形
                    return new GraphicsTriangle();
                case (int)ToolType.BullProfitLine://多头盈亏线
                    return new GraphicsBullProfitLossLine();
                case (int)ToolType.BearProfitLine://空头盈亏线
                    return new GraphicsBearProfitLossLine();
                case (int)ToolType.FlagChannelLine://旗型通道线
                    return new GraphicsFlagChannelLine();
                default:
                    return null;
            }
        }
        /// <summary>
        /// Builds the Tool for a type on first request and caches it, so all callers share that
        /// instance and any state it holds. Several types share one Tool class with the same
        /// constructor argument, so changing a group's argument affects every type listed in it.
        /// </summary>
        public static Tool GetToolByType(ToolType type)
        {
            // A null slot means not yet built. A type with no case below leaves the slot null, so
            // each later call runs the switch again and still returns null.
            if (_tools[(int)type] == null)
            {
                switch (type)
                {
                    case ToolType.Line://直线
                    case ToolType.GoldenSectionLine://黄金分割线
                    case ToolType.PeriodLine://周期线
                    case ToolType.FibPeriodLine://斐波那契周期
                    case ToolType.PercentageLine:
                    case ToolType.HalfLine://射线
                    case ToolType.StraightLine://线段
                    case ToolType.Lang8Line:
                    case ToolType.Lang5Line://五浪线
                    case ToolType.Lang3Line://三浪线
                    case ToolType.ArrowLine://箭头线
                    case ToolType.RegressionTrend:
                    case ToolType.TrueCircle:
                    case ToolType.ResistanceArchLine:
                    case ToolType.TimeRuler:
                    case ToolType.SpeedResistance:
                    case ToolType.JiangEnAngleLine:
                    case ToolType.TargetMeasureLine:
                    case ToolType.AmplitudeRuler:
                        // All the types listed above get NormalTool with argument 2, unlike the
                        // groups using 3 or 4 further down.
                        _tools[(int)type] = new NormalTool(type, 2);
                        break;
                    case ToolType.BullProfitLine://多头盈亏线
                    case ToolType.BearProfitLine://空头盈亏线
                        _tools[(int)type] = new ToolProfitLossBase(type);
                        break;
                    case ToolType.Pointer:
                        _tools[(int)type] = new ToolPointer();
                        break;
                    case ToolType.Ellipse:
                    case ToolType.Rectangle:
                    case ToolType.NewBoxLine://方框
                        _tools[(int)type] = new RectangleTyeTool(type);
                        break;
                    case ToolType.ParallelLine://平行线
                    case ToolType.ChannelLine:
                    case ToolType.Triangle:
                    case ToolType.WaveRuler:
                    case ToolType.FenceLine://围栏线
                    case ToolType.AndrewPichforkLine://安德鲁干草
                        _tools[(int)type] = new NormalTool(type, 3);
                        break;
                    case ToolType.FlagChannelLine:
                        _tools[(int)type] = new NormalTool(type, 4);
                        break;
                    case ToolType.ArrowMarkUp://向上箭头
                    case ToolType.ArrowMarkDown://向下箭头
                    case ToolType.Text://文本原型
                        // ArrowMarkUp, ArrowMarkDown and Text share argument 1, while Callout and
                        // ArrowMarker below use 2.
                        _tools[(int)type] = new ToolTextBase(type, 1);
                        break;
                    case ToolType.Callout://标注
                    case ToolType.ArrowMarker://箭头指标
                        _tools[(int)type] = new ToolTextBase(type, 2);
                        break;
                    case ToolType.HorizonLine://水平线
                    case ToolType.VerticalLine://垂直线
                        _tools[(int)type] = new ToolOnePoint(type);
                        break;
                    case ToolType.PathLine://多段折线
                        _tools[(int)type] = new ToolPathLine();
                        break;
                    case ToolType.Graffiti:
                        _tools[(int)type] = new ToolGraffitiLine();
                        break;
                }
            }
            // Returns the cached instance or null; the array lookup itself throws for a ToolType
            // value of 150 or more.
            return _tools[(int)type];
        }
    }
}
