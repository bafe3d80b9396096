/*
 * Provides a filter strip for a tab control of order queries, made of a four-option status
 * selector and a collapsible text search panel. On Loaded it stores the nearest ancestor
 * TabControl, and both the selector and the search box act on that control's tabs, so before
 * Loaded they do nothing. Choosing a status calls Match on each tab whose content implements
 * IQueryOrderMatch and writes the returned count into the selector's label. Typed text is passed
 * to the first IQuerySearch found in each tab. The selector starts hidden until
 * SetOrderFilterVisibility shows it.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.UI.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Privotec.Sdk;

namespace Flight.Product
{
    /// <summary>
    /// QueryFilterControl.xaml 的交互逻辑
    /// </summary>
    public partial class QueryFilterControl :  UserControl
    {
        QuerySelectControl _qscOrder;
        TabControl _tabControl;
        public QueryFilterControl()
        {
            InitializeComponent();
            // Gives every TextBoxHotKeyControl inside _dp the application style registered under
            // this key, applied as an implicit style keyed by type.
            this._dp.Resources.Add(typeof(TextBoxHotKeyControl), Application.Current.Resources["DiyTextBoxHotKeyControl"] as Style);
            // Each Tag is a FilterType, which matches the cast in QscOrder_SelectChanged, and All
            // starts checked.
            _qscOrder = new QuerySelectControl(new List<SelectModel>()
            {
                new SelectModel()
                {
                    Text = "全部",
                    Tag=FilterType.All,
                    IsCheck=true,
                },
                new SelectModel()
                {
                    Text = "可撤",
                    Tag=FilterType.IsOpen,
                },
                new SelectModel()
                {
                    Text = "已撤",
                    Tag=FilterType.Canceled,
                },
                new SelectModel()
                {
                    Text = "成交",
                    Tag=FilterType.Filled,
                }
            });
            _qscOrder.Visibility = Visibility.Collapsed;
            _qscOrder.Margin = new Thickness(0, 0, 5, 0);
            _qscOrder.SelectChanged += QscOrder_SelectChanged;
            this._gridMain.AddChild(_qscOrder, 0, 0);
            this.Loaded += QueryFilterControl_Loaded;
        }
        public void SetOrderFilterVisibility(Visibility visibility)
        {
            if (_qscOrder == null)
                return;
            _qscOrder.Visibility = visibility;
        }

        private void QueryFilterControl_Loaded(object sender, RoutedEventArgs e)
        {
            _tabControl = this.FindVisualParent<TabControl>();
        }

        private void QscOrder_SelectChanged(object obj)
        {
            if (_tabControl == null)
                return;
            // Only the selected item is checked here, but the loop below visits all tabs, so every
            // matching tab is filtered. When several tabs match, the label ends up with the last
            // tab's count.
            if (!(_tabControl.SelectedItem is TabItem))
                return;
            foreach(TabItem tabItem in _tabControl.Items)
            {
                if (tabItem == null)
                    continue;
                var content = tabItem.Content as IQueryOrderMatch;
                if (content == null)
                    continue;
                var count = content.Match((FilterType)obj);
                SetSelectionText((FilterType)obj, count);
            }

        }

        private void _txtClose_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the text raises TextChanged, which passes an empty string to each tab's
            // search and shows the watermark again.
            this._dp.Visibility = Visibility.Collapsed;
            this._tb.Text = "";
        }

        private void _iconSearch_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles on IsVisible, the rendered state, and focuses the box when the panel opens
            // so typing can start at once.
            this._dp.Visibility = this._dp.IsVisible ? Visibility.Collapsed : Visibility.Visible;
            if(this._dp.Visibility == Visibility.Visible)
            {
                _tb.Focus();
            }
        }

        private void _tb_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (_tabControl == null)
                return;
            if (!(_tabControl.SelectedItem is TabItem))
                return;
            foreach (TabItem tabItem in _tabControl.Items)
            {
                if (tabItem == null)
                    continue;
                // Only the first IQuerySearch among each tab's logical children receives the text,
                // and tabs without one are skipped.
                var stackPanel = tabItem.FindLogicChildren<IQuerySearch>().ToList();
                if(stackPanel.Any())
                    stackPanel.First().Search(this._tb.Text);
            }
            UpdateWaterMark();
        }
        private void UpdateWaterMark()
        {
            // Returns when the watermark element is null; otherwise the watermark shows only while
            // the search text is empty.
            if (_tbWaterMark == null)
                return;
            this._tbWaterMark.Visibility = string.IsNullOrEmpty(this._tb.Text) ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// 设置筛选状态文本
        /// </summary>
        /// <param name="status"></param>
        /// <param name="count"></param>
        void SetSelectionText(FilterType status, int count)
        {
            // Builds a one-item list holding just the chosen option with its count, so IsOpen with
            // 3 gives "可撤(3)". Any status not listed in the switch passes an empty list.
            List<SelectModel> selectModels = new List<SelectModel>();
            switch (status)
            {
                case FilterType.All:
                    selectModels.Add(new SelectModel()
                    {
                        Text = $"全部({count})",
                        Tag = FilterType.All,
                    });
                    break;
                case FilterType.IsOpen:
                    selectModels.Add(new SelectModel()
                    {
                        Text = $"可撤({count})",
                        Tag = FilterType.IsOpen,
                    });
                    break;
                case FilterType.Canceled:
                    selectModels.Add(new SelectModel()
                    {
                        Text = $"已撤({count})",
                        Tag = FilterType.Canceled,
                    });
                    break;
                case FilterType.Filled:
                    selectModels.Add(new SelectModel()
                    {
                        Text = $"成交({count})",
                        Tag = FilterType.Filled,
                    });
                    break;
                default:
                    break;
            }
            _qscOrder.SetText(selectModels);

        }
    }
}
