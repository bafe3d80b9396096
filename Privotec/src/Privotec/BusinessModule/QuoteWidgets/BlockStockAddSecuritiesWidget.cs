/*
 * Each text change in the box runs a search in the hit list; a picked hit goes to Add. Add asks
 * the injected BlockManager whether the security is already in the set block, adds it otherwise,
 * and reports the outcome in the status line. Both BlockManager and block must be set before a
 * pick does anything. The header stays collapsed until ShowHeader is called.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Adding securities to a block (WidgetKeys.BlockStockAddSecurities): the securities whose code
    /// or name match the typed key (KeyboardElfSearch); a clicked hit is added to the block through
    /// the block manager the caller hands in, unless it is in the block already.
    /// </summary>
    public class BlockStockAddSecuritiesWidget : Widget, IHeaderSet, IBlockStockSetable, IBlockSettable
    {
        /// <summary>
        /// Collapsed, so the title takes no space until ShowHeader makes it visible.
        /// </summary>
        private readonly TextBlock _header = new TextBlock { Margin = new Thickness(4), Visibility = Visibility.Collapsed };
        private readonly TextBox _input = new TextBox { Margin = new Thickness(4) };
        private readonly KeyboardElfHitList _hits = new KeyboardElfHitList { Height = 210 };
        private readonly TextBlock _status = new TextBlock { Margin = new Thickness(4) };
        private Block _block;

        public BlockStockAddSecuritiesWidget()
        {
            var panel = new StackPanel { Width = 260 };
            panel.Children.Add(_header);
            panel.Children.Add(_input);
            panel.Children.Add(_hits);
            panel.Children.Add(_status);
            Content = panel;
            // Every keystroke starts a new search with the box's full text.
            _input.TextChanged += (sender, e) => _hits.Find(_input.Text);
            _hits.Picked += Add;
        }

        public IBlockStockChangeSetable BlockManager { get; set; }

        public Block block
        {
            get => _block;
            set
            {
                _block = value;
                // Concatenation uses the block's ToString; a null block leaves just the prefix.
                _header.Text = "添加证券到 " + value;
            }
        }

        public bool IsSortDefaultHeader { get; set; }

        public void ShowHeader()
        {
            _header.Visibility = Visibility.Visible;
        }

        private void Add(Security security)
        {
            // With no manager or no block a pick is dropped without any status text.
            if (BlockManager == null || _block == null)
            {
                return;
            }
            // Checked first so a repeated pick reports it instead of calling AddSecurityToBlock
            // again.
            if (BlockManager.IsInBlock(_block, security))
            {
                _status.Text = security.Code + " 已在板块中";
            }
            else
            {
                // The one security is wrapped in a one-item list; the bool result chooses the
                // success or failure text.
                _status.Text = security.Code + (BlockManager.AddSecurityToBlock(_block, new List<Security> { security }) ? " 已添加" : " 添加失败");
            }
        }
    }
}
