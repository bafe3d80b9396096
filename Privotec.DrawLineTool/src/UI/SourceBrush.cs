/*
 * Singleton indexer that returns a frozen Brush for a key, taken from the merged theme dictionary
 * that holds BrushKeys.F1. It finds that dictionary again whenever Theme raises
 * NewThemeColorChanged.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    /// 获得画刷
    /// </summary>
    public class SourceBrush
    {
        private ResourceDictionary TargetRd; // 根资源字典

        private SourceBrush()
        {
            // 这里很重要，要深层次找到对应的资源字典，它是根据key是否存在来判断的，key应该放在最终的ResourceDictionary里面
            TargetRd = Theme.FindResourceDictionary(BrushKeys.F1, Application.Current.Resources);

            Theme.NewThemeColorChanged += new Theme.ThemeColorChangedEventHandler(Theme_ThemeColorChanged);
        }

        internal static SourceBrush Current { get; set; } = new SourceBrush();

        private void Theme_ThemeColorChanged(object sender, System.EventArgs e)
        {
            TargetRd = Theme.FindResourceDictionary(BrushKeys.F1, Application.Current.Resources);
        }

        public Brush this[string brushkey]
        {
            get
            {
                if (string.IsNullOrEmpty(brushkey)) {
                    return Brushes.Transparent;
                }

                // Reads only TargetRd, not the whole application. A missing key or a value that
                // isn't a Brush gives null, unlike a null or empty key, which gives Transparent.
                var brush = TargetRd[brushkey] as Brush;
                if (brush is null) {
                    return null;
                }

                // freeze 冻结 之后不能修改，如果需要修改请调SourceSolidColorBrush.OpacitySolidColorBrush
                brush.Freeze();
                // The resource instance itself is frozen, so later code must replace it in the
                // dictionary rather than modify it.
                return brush;
            }
        }
    }
}
