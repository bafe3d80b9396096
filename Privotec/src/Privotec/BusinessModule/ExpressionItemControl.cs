/*
 * A small rounded Border that shows one expression item as text, tinted by its kind. The
 * constructor builds the inner TextBlock, so Text can be set as soon as the control exists.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.BusinessModule
{
    public class ExpressionItemControl: Border
    {
        private ExpItemType _itemType;
        private string _text;
        private TextBlock _txtItem;

        /// <summary>
        /// Security items get a blue background, Number items gold, and all other kinds
        /// transparent; the setter applies the brush key each time a value is set.
        /// </summary>
        public ExpItemType ItemType
        {
            get { return _itemType; }
            set
            {
                _itemType = value;
                if (_itemType == ExpItemType.Security)
                {
                    BorderExtension.SetBackgroundKey(this, BrushKeys.Blue4);
                }
                else if (_itemType == ExpItemType.Number)
                {
                    BorderExtension.SetBackgroundKey(this, BrushKeys.Gold4);
                }
                else
                {
                    BorderExtension.SetBackgroundKey(this, BrushKeys.Transparent);
                }
            }
        }

        /// <summary>
        /// Carried with the item and not read anywhere in this class.
        /// </summary>
        public Security Security { get; set; }

        /// <summary>
        /// Setting the text also copies it into the inner TextBlock.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                _txtItem.Text = _text;
            }
        }

        public ExpressionItemControl()
        {
            _txtItem = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center
            };
            _txtItem.SetForegroundKey(BrushKeys.C1);

            this.Child = _txtItem;
            // Fixed 18-unit height, with 2 units of horizontal padding around the text.
            this.Height = 18;
            this.Padding = new Thickness(2, 0, 2, 0);
            this.CornerRadius = new CornerRadius(1);
        }
    }
}
