/*
 * Fills a code list box with one item per code, each showing the highlighted code text, an
 * optional underlying name and a right-docked tag for main contracts. SetResult first detaches the
 * mouse handler from the old items, then clears and rebuilds the list and selects the first item.
 */
using Jalsavan.Sdk;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product.Controls
{
    /// <summary>
    /// 代码管理控件
    /// </summary>
    public class FlightCodeResults : Privotec.CompositeControl.CodeResults
    {
        public FlightCodeResults() { }

        public override void SetResult(List<string> codes, string key)
        {
            // Detaching before Clear means a removed item no longer calls ListItem_MouseDown.
            foreach (ListBoxItem item in MainListBox.Items)
            {
                item.PreviewMouseDown -= this.ListItem_MouseDown;
            }

            this.MainListBox.Items.Clear();

            foreach (string code in codes)
            {
                DockPanel panel = new DockPanel();
                TextBlock tb = this.MakeResultTextBlock(code, key);

                //主力专属
                Code_F codeClass = new Code_F(code);
                // The tag's text is empty for other codes, but the block is still added, so every
                // row keeps the same 22-wide right column.
                string mainContract = QuerySupport.IsMainContract(codeClass) ? "主力" : "";
                var tbContractType = new TextBlock()
                {
                    Text = mainContract,
                    Width = 22,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextAlignment = TextAlignment.Center,
                    Padding = new Thickness(0, 0, 0, 0),
                    FontSize = 10,
                };
                tbContractType.SetResourceReference(Control.ForegroundProperty, BrushKeys.DataUnchanged);

                panel.AddChildFLight(tb);

                // Stock option underlyings also show their name after the code.
                if (codeClass.IsStockOptionSubject())
                {
                    TextBlock tbSubjectName = new TextBlock()
                    {
                        Text = codeClass.GetChineseName(),
                        Margin = new Thickness(4, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    panel.AddChildFLight(tbSubjectName);
                }

                panel.AddChildFLight(tbContractType, Dock.Right);

                //添加ListBoxItem
                var item = new ListBoxItem() { Content = panel };
                // Keeps the plain code with the item, separate from its display panel.
                item.Tag = code;
                item.Padding = new Thickness(0);
                item.PreviewMouseDown += this.ListItem_MouseDown;
                item.Margin = new Thickness(0, 0, 1, 0);
                item.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                this.MainListBox.Items.Add(item);
            }

            // An empty result leaves nothing selected.
            if (MainListBox.Items.Count > 0)
            {
                MainListBox.SelectedIndex = 0;
            }
        }
    }
}
