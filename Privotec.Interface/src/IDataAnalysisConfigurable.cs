/*
 * Configures a grid of data analysis cells. The layout part sets cell margin and border, and the
 * main interface adds analysis types, the chart borders, resizing by columns and rows, and a
 * layout reset.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.Interface
{
    public interface IDataAnalysisConfigurable : IDataAnalysisLayoutConfigurable
    {
        DataAnalysis[] DataAnalysisTypes { get; set; }

        List<Border> Charts { get; }

        void Resize(int col, int row);

        void ResetLayout();
    }

    public interface IDataAnalysisLayoutConfigurable
    {
        GridLength CellMargin { get; set; }

        Thickness CellBorderThickness { get; set; }
    }
}
