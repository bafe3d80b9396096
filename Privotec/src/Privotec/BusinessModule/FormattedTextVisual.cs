/*
 * Draws each formatted text of DataParameter at its own point, inside the clip region when one is
 * set. The clip stays pushed until the context is closed, so it applies to every text.
 */
using System.Windows.Media;
using Privotec.Interface;

namespace Privotec.BusinessModule
{
    public class FormattedTextVisual : DrawingVisual, IFormattedTextVisual, IPaintDrawingVisual
    {
        public FormattedTextDataSet DataParameter { get; set; } = new FormattedTextDataSet();

        public void DoPlot()
        {
            var dc = this.RenderOpen();
            if (DataParameter.ClipRectangle != null)
            {
                dc.PushClip(DataParameter.ClipRectangle);
            }
            foreach (var ppt in DataParameter.points)
            {
                dc.DrawText(ppt.formattedText, ppt.drawPoint);
            }
            dc.Close();
        }


        public System.Windows.Media.DrawingVisual AsDrawingVisual()
        {
            return this;
        }

    }
}
