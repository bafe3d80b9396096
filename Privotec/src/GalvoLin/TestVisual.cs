/*
 * Draws the fixed text "Click Me!" in 36-unit Verdana with the theme's Gray1 brush at (200, 116)
 * each time Plot runs; DefaultData is null, so the visual supplies no data of its own.
 */
using Privotec.UI;
using System.Windows;
using System.Windows.Media;

namespace GalvoLin
{
    public class TestVisual : ModuleDrawingVisual
    {
        public TestVisual() 
        {
        }



        public override ContextData DefaultData => null;

        public override void Plot()
        {

            using (var dc = RenderOpen())
            {
                // The en-us culture and left-to-right flow fix the text layout whatever the
                // current culture is.
                var text = new FormattedText("Click Me!",
                                            System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                            FlowDirection.LeftToRight,
                                            new Typeface("Verdana"),
                                            36,
                                            Theme.Brushes[BrushKeys.Gray1]);
                dc.DrawText(text, new Point(200, 116));
            }
        }
    }
}
