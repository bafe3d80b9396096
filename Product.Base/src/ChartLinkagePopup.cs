using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Flight.Base;
using Privotec.UI;

namespace Product.Base
{
    /// <summary>
    /// The chart group's linkage popup: tells which charts follow this one's period and security
    /// (the charts of the same named group, through LinkageManager), for the kind of group shown.
    /// </summary>
    public class ChartLinkagePopup : Popup
    {
        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap, MaxWidth = 220 };

        public ChartLinkagePopup(ChartGroupBusType chartGroupType)
        {
            StaysOpen = false;
            Placement = PlacementMode.Bottom;
            var border = new Border { BorderThickness = new Thickness(1), Child = _text };
            border.SetResourceReference(Border.BackgroundProperty, BrushKeys.F2);
            border.SetResourceReference(Border.BorderBrushProperty, BrushKeys.L3);
            _text.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C1);
            Child = border;
            SetChartGroupType(chartGroupType);
        }

        public void SetChartGroupType(ChartGroupBusType chartGroupType)
        {
            _text.Text = chartGroupType == ChartGroupBusType.MutilPeriodGroup
                ? "多周期图：各周期图表随当前品种联动"
                : "图表联动：同一分组的图表随本图周期与品种联动";
        }
    }
}
