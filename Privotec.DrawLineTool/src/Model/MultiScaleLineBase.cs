using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privotec.DrawLineTool.Model
{
	/// <summary>
	/// 缩放线基类
	/// </summary>
	public abstract class MultiScaleLineBase
    {
        /// <summary>
        /// 缩放配置集合
        /// </summary>
        public List<LinePropertyConfig> LinePropertyConfigs { get; set; } = new List<LinePropertyConfig>();

        /// <summary>
        /// 初始化线条属性配置
        /// </summary>
        public abstract void InitLinePropertyConfigs();

        /// <summary>
        /// 更新线条属性配置
        /// </summary>
        public void UpdateLineConfigs(GraphicsMultiScaleLinesBase graphicsMulti)
        {
            // A list that does not hold exactly 20 entries is rebuilt from the stored defaults
            // before the drawn object's levels are merged in. Regression and profit/loss drawings
            // skip this rebuild, so their lists may hold any number of entries. For example, a
            // pitchfork list with 18 entries is cleared and refilled, while a regression list with
            // 3 entries is kept as is.
            if (LinePropertyConfigs.Count != 20 && !(graphicsMulti is GraphicsRegressionTrend) && !(graphicsMulti is GraphicsProfitLossbase))
            {
                // The list is cleared first because InitLinePropertyConfigs appends entries.
                // Without the clear, the rebuilt entries would add to the stale ones.
                LinePropertyConfigs.Clear();
                InitLinePropertyConfigs();
            }
            // Levels are matched by Index, not by position in the list. If several entries share
            // an Index, only the first one found is updated.
            foreach (var config in graphicsMulti.LineConfigs)
            {
                // A level whose Index is not yet present is added as the same object the drawing
                // holds, not as a copy. Later changes to that drawing's level also show up here.
                var findConfig = LinePropertyConfigs.Find(x => x.Index == config.Index);
                if (findConfig == null)
                    LinePropertyConfigs.Add(config);

                else
                {
                    // Profit/loss drawings keep their stored Scale and take only colour,
                    // visibility and opacity from the drawn object. All other tools also take the
                    // drawn Scale.
                    if (!(graphicsMulti is GraphicsProfitLossbase))
                        findConfig.Scale = config.Scale;
                    // These three values are copied for every tool type, whatever branch above was
                    // taken.
                    findConfig.Brushkey = config.Brushkey;
                    findConfig.IsChecked = config.IsChecked;
                    findConfig.Opacity = config.Opacity;
                }
            }
        }
    }

    /// <summary>
    /// 1:3线段
    /// </summary>
    public class Lang3Line
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;

 
        
    }

    /// <summary>
    /// 1:5线段
    /// </summary>
    public class Lang5Line
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;

      
    }

    

    /// <summary>
    /// 1:8线段
    /// </summary>
    public class Lang8Line
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;


    }


    /// <summary>
    /// 谐波尺  字符波尺
    /// </summary>
    public class AmplitudeRuler
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 是否向左右延伸
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;

        /// <summary>
        /// 是否向左右延伸
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;


        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        /// 背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;
        
    }

    /// <summary>
    /// Andrew叉
    /// </summary>
    public class AndrewPichforkLine :MultiScaleLineBase
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        
        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否向左右延伸
        /// </summary>
        public bool IsExtendLine { get; set; } = false;

        /// <summary>
        /// Refills the level list with field-by-field copies of the entries in the shared default
        /// settings for this tool. Editing an entry here does not change the source entry. If the
        /// source list is empty, this list ends up empty.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            // The list is cleared before the copy so that calling this twice does not double the
            // levels.
            LinePropertyConfigs.Clear();
            // The source is the pitchfork entry of the shared default settings, reached through
            // NewLinePropertyManger. That object must be set before this runs.
            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.AndrewPichforkLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = item.Index,
                    IsChecked = item.IsChecked,
                    Scale = item.Scale,
                    Brushkey = item.Brushkey,
                    Opacity = item.Opacity,
                });
            }
        }
    }

    /// <summary>
    /// 箭型线
    /// </summary>
    public class ArrowLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否向左右延伸
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;

        /// <summary>
        /// 是否向左右延伸
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;


    }

    /// <summary>
    /// 向下箭头
    /// </summary>
    public class ArrowMarkDown
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;


        /// <summary>
        /// 文本字体名称
        /// </summary>
        public string TextFontFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();

        /// <summary>
        /// 文本字体大小
        /// </summary>
        public double TextFontSize { get; set; } = Theme.Fonts.Normal;


        /// <summary>
        /// 文本字体笔刷名称
        /// </summary>
        public string TextFontBrushKey { get; set; } = BrushKeys.Green6;

        /// <summary>
        /// 是否加粗
        /// </summary>
        public bool TextBold { get; set; } = false;

        /// <summary>
        /// 是否加下划线
        /// </summary>
        public bool TextUnderline { get; set; } = false;

        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Green6;

        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 1;
        
    }

    /// <summary>
    /// 向右箭头  向左箭头
    /// </summary>
    public class ArrowMarker
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;


        /// <summary>
        /// 文本字体名称
        /// </summary>
        public string TextFontFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();

        /// <summary>
        /// 文本字体大小
        /// </summary>
        public double TextFontSize { get; set; } = Theme.Fonts.Normal;


        /// <summary>
        /// 文本字体笔刷名称
        /// </summary>
        public string TextFontBrushKey { get; set; } = BrushKeys.Blue6;

        /// <summary>
        /// 是否加粗
        /// </summary>
        public bool TextBold { get; set; } = false;

        /// <summary>
        /// 是否加下划线
        /// </summary>
        public bool TextUnderline { get; set; } = false;

        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Blue6;

        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 1;
     
    }

    /// <summary>
    /// 向上箭头
    /// </summary>
    public class ArrowMarkUp
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;


        /// <summary>
        /// 文本字体名称
        /// </summary>
        public string TextFontFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();

        /// <summary>
        /// 文本字体大小
        /// </summary>
        public double TextFontSize { get; set; } = Theme.Fonts.Normal;


        /// <summary>
        /// 文本字体笔刷名称
        /// </summary>
        public string TextFontBrushKey { get; set; } = BrushKeys.Red6;

        /// <summary>
        /// 是否加粗
        /// </summary>
        public bool TextBold { get; set; } = false;

        /// <summary>
        /// 是否加下划线
        /// </summary>
        public bool TextUnderline { get; set; } = false;

        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Red6;

        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 1;



    }

    /// <summary>
    /// 标注文本框
    /// </summary>
    public class Callout
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;


        /// <summary>
        /// 文本字体名称
        /// </summary>
        public string TextFontFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();

        /// <summary>
        /// 文本字体大小
        /// </summary>
        public double TextFontSize { get; set; } = Theme.Fonts.Normal;


        /// <summary>
        /// 文本字体笔刷名称
        /// </summary>
        public string TextFontBrushKey { get; set; } = BrushKeys.Gray9;

        /// <summary>
        /// 是否加粗
        /// </summary>
        public bool TextBold { get; set; } = false;

        /// <summary>
        /// 是否加下划线
        /// </summary>
        public bool TextUnderline { get; set; } = false;

        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Blue6;

        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 1;

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;

        /// <summary>
        /// 边框笔刷名称
        /// </summary>
        public string BorderBrushKey { get; set; } = BrushKeys.Blue6;

        /// <summary>
        /// 边框笔刷透明度
        /// </summary>
        public double BorderOpacity { get; set; } = 1;
        
        /// <summary>
        /// 边框宽度
        /// </summary>
        public double BorderThickness { get; set; } = 2;

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool BorderVisible { get; set; } = false;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int BorderDashType { get; set; } = 0;
    }

    /// <summary>
    /// 平行通道
    /// </summary>
    public class ChannelLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;
    }

    /// <summary>
    /// 椭圆  十字椭圆
    /// </summary>
    public class Ellipse
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;


        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        /// 背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;


    }

    /// <summary>
    /// 栅栏线  双栅栏线
    /// </summary>
    public class FenceLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

    }

    /// <summary>
    /// 斐波纳序线
    /// </summary>
    public class FibPeriodLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;


    }

    /// <summary>
    /// 黄金分割
    /// </summary>
    public class GoldenSectionLine : MultiScaleLineBase
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;


        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// 是否向左延伸
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;

        /// <summary>
        /// 是否向右延伸
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;

        /// <summary>
        /// Copies each level of the shared golden-section defaults into a new LinePropertyConfig.
        /// The copy keeps Index, IsChecked, Scale, Brushkey and Opacity.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // Reads the golden-section levels from the shared default settings. The copy keeps
            // their order and their Index values.
            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.GoldenSectionLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = item.Index,
                    IsChecked = item.IsChecked,
                    Scale = item.Scale,
                    Brushkey = item.Brushkey,
                    Opacity = item.Opacity,
                });
            }
        }
    }

    /// <summary>
    /// 射线
    /// </summary>
    public class HalfLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否向左延伸
        /// </summary>
        public bool IsExtendLine { get; set; } = false;
        
    }

    /// <summary>
    /// 空中楼阁等...
    /// </summary>
    public class HorizonLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;
        
    }
    /// <summary>
    /// 江恩角度线
    /// </summary>
    public class JiangEnAngleLine: MultiScaleLineBase
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Copies the Gann-angle levels from the shared defaults into new objects, so this list and
        /// the default list can be changed separately.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // Source list for the angle levels. If it holds no entries, this list is left empty
            // after the clear.
            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.JiangEnAngleLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = item.Index,
                    IsChecked = item.IsChecked,
                    Scale = item.Scale,
                    Brushkey = item.Brushkey,
                    Opacity = item.Opacity,
                });
            }
        }
    }

    /// <summary>
    /// 线段
    /// </summary>
    public class Line
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否向左右延伸
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;

        /// <summary>
        /// 是否向左右延伸
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;

    }

    /// <summary>
    /// 空心矩形
    /// </summary>
    public class NewBoxLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;


        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        /// 背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;
    
    }

    /// <summary>
    /// 平行线段
    /// </summary>
    public class ParallelLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;
     
    }

    /// <summary>
    /// 多点连线
    /// </summary>
    public class PathLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;
        
        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;


    }

    /// <summary>
    /// 周期线
    /// </summary>
    public class PeriodLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;

    }

    /// <summary>
    /// 实心矩形
    /// </summary>
    public class RectangleLine
    {

        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;


        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        /// 背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;

    }

    /// <summary>
    /// 阻力拱  矩形波尺
    /// </summary>
    public class ResistanceArchLine: MultiScaleLineBase
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Copies the resistance-arch levels from the shared defaults into new objects, keeping
        /// Index so that UpdateLineConfigs can match them later.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // The levels are read from the ResistanceArchLine entry of the shared default
            // settings.
            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.ResistanceArchLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = item.Index,
                    IsChecked = item.IsChecked,
                    Scale = item.Scale,
                    Brushkey = item.Brushkey,
                    Opacity = item.Opacity,
                });
            }
        }
    
    }

    /// <summary>
    /// 速度阻力线
    /// </summary>
    public class SpeedResistance: MultiScaleLineBase
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

   
        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// Copies the speed-resistance levels from the shared defaults into new objects. Any levels
        /// held before are discarded.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // The levels are read from the SpeedResistance entry of the shared default settings.
            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.SpeedResistance.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = item.Index,
                    IsChecked = item.IsChecked,
                    Scale = item.Scale,
                    Brushkey = item.Brushkey,
                    Opacity = item.Opacity,
                });
            }
        }
    
    }

    /// <summary>
    /// 直线
    /// </summary>
    public class StraightLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

     
    }

    /// <summary>
    /// 目标测量线
    /// </summary>
    public class TargetMeasureLine : MultiScaleLineBase
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;
        
        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;
        
        /// <summary>
        /// 是否向左延伸
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;

        /// <summary>
        /// 是否向右延伸
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;

        /// <summary>
        /// Copies the target-measure levels from the shared defaults into new objects, so edits
        /// here do not reach the defaults.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // The levels are read from the TargetMeasureLine entry of the shared default settings.
            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.TargetMeasureLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = item.Index,
                    IsChecked = item.IsChecked,
                    Scale = item.Scale,
                    Brushkey = item.Brushkey,
                    Opacity = item.Opacity,
                });
            }
        }
    }

    /// <summary>
    /// 文本
    /// </summary>
    public class Text
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;
        /// <summary>
        /// 文本字体名称
        /// </summary>
        public string TextFontFamilyName { get; set; } = Theme.DefaultFontFamily.ToString();

        /// <summary>
        /// 文本字体大小
        /// </summary>
        public double TextFontSize { get; set; } = Theme.Fonts.Normal;


        /// <summary>
        /// 文本字体笔刷名称
        /// </summary>
        public string TextFontBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 是否加粗
        /// </summary>
        public bool TextBold { get; set; } = false;

        /// <summary>
        /// 是否加下划线
        /// </summary>
        public bool TextUnderline { get; set; } = false;

        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.F1;
        
        /// <summary>
        /// 是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;


        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        /// 边框笔刷名称
        /// </summary>
        public string BorderBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 边框笔刷透明度
        /// </summary>
        public double BorderOpacity { get; set; } = 1;
        
        /// <summary>
        /// 边框宽度
        /// </summary>
        public double BorderThickness { get; set; } = 2;

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool BorderVisible { get; set; } = false;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int BorderDashType { get; set; } = 0;

    }

    /// <summary>
    /// 时间尺 倍频时区线等
    /// </summary>
    public class TimeRuler
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;
        
        /// <summary>
        /// 是否向上延伸
        /// </summary>
        public bool IsExtendUpLine { get; set; } = false;

        /// <summary>
        /// 是否向下延伸
        /// </summary>
        public bool IsExtendDownLine { get; set; } = false;

        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        /// 背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;
        
    }

    /// <summary>
    /// 圆心圆
    /// </summary>
    public class TrueCircle
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;
        
        /// <summary>
        /// 背景笔刷名称
        /// </summary>
        public string BackgroundBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 背景笔刷透明度
        /// </summary>
        public double BackgroundOpacity { get; set; } = 0.15;

        /// <summary>
        /// 背景是否可见
        /// </summary>
        public bool BackgroundVisible { get; set; } = true;
        
    }

    /// <summary>
    /// 垂直线段
    /// </summary>
    public class VerticalLine
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;
    }

    /// <summary>
    /// 波幅尺
    /// </summary>
    public class WaveRuler : MultiScaleLineBase
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

        /// <summary>
        /// 是否显示标识文本
        /// </summary>
        public bool IsShowTextMark { get; set; } = true;

        /// <summary>
        /// 是否向左右延伸
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;

        /// <summary>
        /// 是否向左右延伸
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;

        /// <summary>
        /// Copies the wave-ruler levels from the shared defaults into new objects, keeping Index
        /// for later matching.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // The levels are read from the WaveRuler entry of the shared default settings.
            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.WaveRuler.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = item.Index,
                    IsChecked = item.IsChecked,
                    Scale = item.Scale,
                    Brushkey = item.Brushkey,
                    Opacity = item.Opacity,
                });
            }
        }
    }

    /// <summary>
    /// 涂鸦
    /// </summary>
    public class Graffiti
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 虚实线条类型
        /// </summary>
        public int DashLineType { get; set; } = 0;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;


        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;

    }

    /// <summary>
    /// 回归趋势线
    /// </summary>
    public class RegressionTrend : MultiScaleLineBase
    {
        /// <summary>
        /// 是否属性修改后应用新线条
        /// </summary>
        public bool PropertyApplyNewLine { get; set; } = true;

        /// <summary>
        /// 线条笔刷名称
        /// </summary>
        public string LineBrushKey { get; set; } = BrushKeys.Yellow6;
        
        /// <summary>
        /// 线条宽度
        /// </summary>
        public double LineThickness { get; set; } = 1;

        /// <summary>
        /// 线条透明度
        /// </summary>
        public double LineOpacity { get; set; } = 1;
        
        /// <summary>
        /// 是否向左延伸
        /// </summary>
        public bool IsExtendLeftLine { get; set; } = false;

        /// <summary>
        /// 是否向右延伸
        /// </summary>
        public bool IsExtendRightLine { get; set; } = false;

        /// <summary>
        /// Copies the regression levels from the shared defaults. UpdateLineConfigs never forces
        /// this list to 20 entries, so whatever count the defaults hold is kept.
        /// </summary>
        public override void InitLinePropertyConfigs()
        {
            LinePropertyConfigs.Clear();
            // The property is named RegressionLine but holds a RegressionTrend, and that is the
            // source read here.
            foreach (var item in NewLinePropertyManger.DrawlineDefaultProperty.RegressionLine.LinePropertyConfigs)
            {
                LinePropertyConfigs.Add(new LinePropertyConfig
                {
                    Index = item.Index,
                    IsChecked = item.IsChecked,
                    Scale = item.Scale,
                    Brushkey = item.Brushkey,
                    Opacity = item.Opacity,
                });
            }
        }
    }

    
}
