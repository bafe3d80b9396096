using Privotec.UI;
using System;
using System.Windows.Media;
using GalvoLin.Abstractions;
using System.Collections.Generic;

namespace GalvoLin
{
    /// <summary>
    /// 散點系列視覺
    /// </summary>
    public class ScatterSeriesVisual : PointsSeriesVisual
    {
        public override ContextData DefaultData => null;

        public override Func<Dictionary<string, DataGroup>, Brush> Color 
        {
            // Red is used whenever no Color has been assigned.
            get => base.Color ?? ((groups) => Brushes.Red);
            set => base.Color = value;
        }

        /// <summary>
        /// Draws nothing; only the data and colour settings of the series apply.
        /// </summary>
        public override void PlotToDc(DrawingContext dc)
        {
        }
    }

    /// <summary>
    /// Pairs a series' X and Y values with the axes they are placed on, plus a display name and a
    /// line brush.
    /// </summary>
    public class SeriesData
    {
        public int Id { get; set; }

        /// <summary>
        /// 顯示名稱
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 折線的顏色
        /// </summary>
        public Brush Color { get; set; }

        /// <summary>
        /// X 點取得值
        /// </summary>
        public IVariable XValue { get; set; }
        /// <summary>
        /// X 值軸
        /// </summary>
        public AxisVisual<IVariable> AxisX { get; set; }


        /// <summary>
        /// Y 點取得值
        /// </summary>
        public IVariable YValue { get; set; }
        /// <summary>
        /// Y 值軸
        /// </summary>
        public AxisVisual<IVariable> AxisY { get; set; }
    }
}
