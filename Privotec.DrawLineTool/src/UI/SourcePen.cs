/*
 * Builds frozen Pens. The two MakePen overloads take the brush from Theme.SolidColorBrushes by
 * key, with a thickness of 1 when none is given, and CreateFrozenPen uses the brush that is passed
 * in. Freezing makes each pen read-only.
 */
using System.Windows.Media;

namespace Privotec.DrawLineTool.UI
{
    /// <summary>
    ///  主题系统的 画笔源
    /// </summary>
    public class SourcePen
    {
        private SourcePen()
        {
        }

        /// <summary>
        /// 传画刷key 和笔线条宽度
        /// </summary>
        /// <param name="brushkey"></param>
        /// <param name="thickness"></param>
        /// <param name="dashStyle">虚线线条样式，可以不传所以默认值是null，可以传例如DashStyles.Dash 作为虚线线条样式</param>
        /// <returns></returns>
        public Pen MakePen(string brushkey, double thickness, System.Windows.Media.DashStyle dashStyle = null)
        {
            // The indexer gives Transparent for a null or empty key and null when the key is
            // missing from the theme dictionary.
            var pen = new System.Windows.Media.Pen(Theme.SolidColorBrushes[brushkey], thickness);
            if (dashStyle != null) {
                pen.DashStyle = dashStyle;
            }

            pen.Freeze();

            return pen;
        }

        /// <summary>
        /// 传画刷key
        /// </summary>
        /// <param name="brushkey"></param>
        /// <returns></returns>
        public Pen MakePen(string brushkey)
        {
            var pen = new System.Windows.Media.Pen(Theme.SolidColorBrushes[brushkey], 1);
            pen.Freeze();

            return pen;
        }

        public Pen CreateFrozenPen(System.Windows.Media.Brush brush, double thickness, System.Windows.Media.DashStyle dashStyle = null)
        {
            var pen = new Pen(brush, thickness);
            if (dashStyle != null) {
                pen.DashStyle = dashStyle;
            }

            // Freeze throws InvalidOperationException when the pen cannot be frozen, for example
            // when the passed brush cannot be frozen.
            pen.Freeze();

            return pen;
        }

        internal static SourcePen Current { get; set; } = new SourcePen();
    }
}
