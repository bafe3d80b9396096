using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Privotec.UI;

namespace Privotec.CompositeControl.Contorls
{
    /// <summary>
    /// The pieces of the risk notes under the condition, stop and screen-trade settings.
    /// </summary>
    public static class TradeRiskTipControls
    {
        /// <summary>
        /// The link-styled title of the risk disclosure; the caller puts the order kind it covers
        /// in Tag, which the title names.
        /// </summary>
        public static TextBlock MakeTbkRiskBook()
        {
            var tbk = new TextBlock { Text = "《风险揭示书》", Cursor = Cursors.Hand, TextDecorations = TextDecorations.Underline };
            tbk.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.L4);
            tbk.Loaded += (s, e) =>
            {
                if (tbk.Tag is string kind && kind.Length > 0) tbk.Text = "《" + kind + "风险揭示书》";
            };
            return tbk;
        }
    }
}
