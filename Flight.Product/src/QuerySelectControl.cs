/*
 * Shows a set of choices either as a row of toggle tags or as a drop-down, choosing the row only
 * when the panel is wider than the row's measured total. The constructor builds both views from
 * the same SelectModel list and puts the tag row in a right-docked Border. On each size change the
 * Border's child is swapped between the two views. A pick in the view on show is copied to the
 * other view by Tag, and SelectChanged is raised with that Tag. SetText relabels matching items in
 * both views.
 */
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Flight.Product
{
    /// <summary>
    /// 选择模型
    /// </summary>
    public class SelectModel
    {
        public string Text { get; set; }

        public object Tag { get; set; }

        public bool IsCheck { get; set; }
    }

    public class QuerySelectControl : DockPanel
    {

        private List<SelectModel> _selectModels;
        private ComboBox _comboBox;
        /// <summary>
        /// Holds whichever view is on show. The other view is detached, so its IsVisible is false.
        /// </summary>
        private Border _border;
        private DockPanel _dockPanelRadio;
        /// <summary>
        /// Holds the same tags as _dockPanelRadio's children and is used only to total their
        /// widths.
        /// </summary>
        private List<Privotec.UI.Controls.PrivotecTag> privotecTags;
        public event Action<object> SelectChanged;

        public double RadioDockPanelWidth
        {
            get
            {
                // Adds each tag's desired width plus 5. For example, tags measuring 40, 50 and 60
                // give 165.
                double radioWidth = 0;
                privotecTags.ForEach(o => 
                {
                    radioWidth += o.DesiredSize.Width + 5;
                });

                return radioWidth;
            }
        }

        /// <summary>
        /// 是否自动大小
        /// </summary>
        public bool IsAutoSize { get; set; } = true;

        public double ComboBoxWidth { get; private set; }= 70;

        public QuerySelectControl(List<SelectModel> selectModels)
        {
            // Keeps the last child, the Border, from stretching across the panel, so it keeps its
            // own width at the right edge.
            LastChildFill = false;
            _selectModels = selectModels;
            CreatCombox();

            CreatRadio();

            _border = new Border();
            Children.Add(_border);

            SetDock(_border, Dock.Right);
            _border.Child = _dockPanelRadio;

            // Only size changes switch the view. Until the first one, the tag row is on show.
            SizeChanged += QuerySelectControl_SizeChanged;
        }

        private void QuerySelectControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsAutoSize)
            {
                // A width exactly equal to the total still falls to the drop-down. For example, a
                // total of 165 shows the row at 166 and the drop-down at 165.
                if (e.NewSize.Width > RadioDockPanelWidth)
                {
                    SetShowType(SelectType.Radio);
                }
                else
                {
                    SetShowType(SelectType.Combox);
                }
            }
        }

        /// <summary>
        /// 设置文本
        /// </summary>
        /// <param name="selectModels"></param>
        public void SetText(List<SelectModel> selectModels)
        {
            // Matches items by the ToString of their Tags, so a Tag of 3 and a Tag of "3" count as
            // the same. Items with no matching model keep their text.
            if(_comboBox is not null)
            {
                foreach (var item in _comboBox.Items)
                {
                    var text = item as TextBlock;
                    selectModels.ForEach(o => 
                    {
                        if (text.Tag.ToString() == o.Tag.ToString())
                        {
                            text.Text = o.Text;
                        }
                    });
                }
            }

            if(_dockPanelRadio is not null)
            {
                foreach (var control in _dockPanelRadio.Children)
                {
                    selectModels.ForEach(o =>
                    {
                        if (control is Privotec.UI.Controls.PrivotecTag && (control as Privotec.UI.Controls.PrivotecTag).Tag.ToString() == o.Tag.ToString())
                        {
                            (control as Privotec.UI.Controls.PrivotecTag).Content = o.Text;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 设置展示样式
        /// </summary>
        /// <param name="selectType"></param>
        public void SetShowType(SelectType selectType)
        {
            switch (selectType)
            {
                case SelectType.Combox:
                    _border.Child = _comboBox;
                    break;
                case SelectType.Radio:
                    _border.Child = _dockPanelRadio;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Combox模式
        /// </summary>
        public void CreatCombox()
        {
            // Builds the items only once. Later calls leave the existing drop-down and its items
            // as they are.
            if (_comboBox == null)
            {
                _comboBox = new ComboBox() { Height = 20, Margin = new Thickness(0, 0, 10, 0) };
                _selectModels.ForEach(o =>
                {
                    var text = new TextBlock() { Text = o.Text, Tag = o.Tag };
                    _comboBox.Items.Add(text);
                    if (o.IsCheck)
                    {
                        // If more than one model is checked, the last one ends up selected.
                        _comboBox.SelectedItem = text;
                    };
                });
                // Subscribed after the first selection is set, so building the drop-down raises no
                // SelectChanged.
                _comboBox.SelectionChanged += _comboBox_SelectionChanged;

                ComboBoxWidth = 70;
            }
        }

        private void _comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the tag row copies a pick in here, the drop-down is detached and not visible.
            // This check then keeps that copied pick from raising SelectChanged a second time.
            if (_comboBox.IsVisible)
            {
                var tag = (_comboBox.SelectedItem as TextBlock).Tag;
                SetRadioSelectByTag(tag);
                SelectChanged?.Invoke(tag);
            }
        }

        /// <summary>
        /// 使用Tag进行combox选择
        /// </summary>
        /// <param name="Tag"></param>
        private void SetComboxSelectByTag(object Tag)
        {
            foreach (var item in _comboBox.Items)
            {
                // Compares object references, not ToString as SetText does. It matches because
                // both views hold the same Tag objects taken from the models.
                if (item is TextBlock && (item as TextBlock).Tag == Tag)
                {
                    _comboBox.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// 使用Tag进行radio选择
        /// </summary>
        /// <param name="Tag"></param>
        private void SetRadioSelectByTag(object Tag)
        {
            foreach (var item in _dockPanelRadio.Children)
            {
                if (item is Privotec.UI.Controls.PrivotecTag && (item as Privotec.UI.Controls.PrivotecTag).Tag == Tag)
                {
                    (item as Privotec.UI.Controls.PrivotecTag).IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Radio模式
        /// </summary>
        public void CreatRadio()
        {
            // Unlike the drop-down, this always rebuilds the row and replaces the privotecTags list
            // that the width total is based on.
            _dockPanelRadio = new() { };
            privotecTags = new();
            _selectModels.ForEach(o =>
            {
                var privotecTag =  new Privotec.UI.Controls.PrivotecTag()
                {
                    Content = o.Text,
                    Tag = o.Tag,
                    IsChecked = o.IsCheck,
                    Margin = new Thickness(0, 2, 5, 2),
                    Padding = new Thickness(7, 0, 7, 0),
                };
                _dockPanelRadio.Children.Add(privotecTag);
                privotecTags.Add(privotecTag);
                // Subscribed after IsChecked is set, so the models' starting checks raise no
                // event.
                privotecTag.Checked += PrivotecTag_Checked;
            });
        }

        private void PrivotecTag_Checked(object sender, RoutedEventArgs e)
        {
            // The same visibility guard as the drop-down handler. Selecting by Tag in the hidden
            // drop-down does not raise SelectChanged again.
            if (_dockPanelRadio.IsVisible)
            {
                var tag = (sender as Privotec.UI.Controls.PrivotecTag).Tag;
                SetComboxSelectByTag(tag);
                SelectChanged?.Invoke((sender as Privotec.UI.Controls.PrivotecTag).Tag);
            }
        }
    }
}
