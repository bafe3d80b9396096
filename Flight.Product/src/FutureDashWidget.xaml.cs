/*
 * Shows a wrapping grid of quote values for one futures security and moves cells that do not fit
 * into a drop-down popup. The constructor builds the layout and fills the item collections from
 * the saved field list, or from the first six catalogue entries. It then hooks visibility, size,
 * trader and config events. StartDataFeed sizes the grid, requests a snapshot, fetches leverage
 * separately and then subscribes to pushes, which are marshalled to the dispatcher and written
 * into matching items of both collections. ChangeSize decides how many columns and rows fit,
 * collapses the items that do not, reveals their copies in MoreItemsCollection and adds a
 * placeholder cell with field ID 0; clicking a value whose field reports IsBad opens the popup.
 */
using Flight.Base;
using Flight.Quote;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Binding = System.Windows.Data.Binding;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using UserControl = System.Windows.Controls.UserControl;

namespace Flight.Product
{
    /// <summary>
    /// Acts as its own binding source: every cell's height binds to DockPanelHeight on this
    /// instance, while width and visibility bind to each item.
    /// </summary>
    public class FutureDashWidget : Controls.Widget, ISecuritySettable, ISetFields, INotifyPropertyChanged, IDiyMenuItemSettable, IDiyWidget, IDisposable
    {
        private Grid _mainGrid;
        private ItemsControl _itemsControl;
        private Popup _moreItemsPop;
        private ItemsControl _moreItemsControl;
        /// <summary>
        /// Number of columns the wrap panel fits, set by ChangeSize to at least 1; the slot
        /// counting and the popup height divide by it, so ChangeSize must run before them.
        /// </summary>
        private int _columeIndex = 0;
        #region private measure data
        /// <summary>
        /// Narrowest cell width used to derive the column count; DOCKPANELMINHEIGHT is the row
        /// height below which items overflow into the popup.
        /// </summary>
        private const double DOCKPANELWIDTH = 90;
        private const double DOCKPANELMINHEIGHT = 20;
        #endregion

        #region solid data
        /// <summary>
        /// Catalogue of every selectable field keyed by FieldID; the saved key string picks from
        /// it.
        /// </summary>
        private Dictionary<uint, Privotec.Core.Field> _allItemsDic;
        private ObservableCollection<FutureDashItem> _itemsCollection;
        /// <summary>
        /// Holds a collapsed copy of each real field, made visible when its main cell is collapsed
        /// for lack of room.
        /// </summary>
        private ObservableCollection<FutureDashItem> _moreItemCollection;
        #endregion
        private Privotec.Core.Security _security;
        /// <summary>
        /// Position fields left out of subscriptions for arbitrage markets; UpdateItem shows "--"
        /// for them when a snapshot lacks them.
        /// </summary>
        private readonly List<Privotec.Core.QuoteField> _arbitrageExceptFields = new List<Privotec.Core.QuoteField>() { Privotec.Core.QuoteFields.pre_posistion, Privotec.Core.QuoteFields.position, Privotec.Core.QuoteFields.position_increase_daily };
        public ObservableCollection<FutureDashItem> ItemsCollection
        {
            get { return _itemsCollection; }
            set { _itemsCollection = value; }
        }
        public ObservableCollection<FutureDashItem> MoreItemsCollection
        {
            get { return _moreItemCollection; }
            set { _moreItemCollection = value; }
        }

        public Privotec.Core.Security security
        {
            get { return _security; }
            set
            {
                // Same or bad securities are ignored, so reassigning the current value does not
                // restart the feed.
                if (_security == value || Security.IsNullOrBad(value))return;

                _security = value;
                // Security-dependent items are fixed up before the feed starts, so the field list
                // built for the request already includes or excludes them.
                SetLabelVisibility();
                if (IsVisible)
                {
                    StartDataFeed();
                }
            }
        }

        /// <summary>
        /// Computed afresh on every read from current item visibility, so a request and each push
        /// see the fields showing at that moment. Main cells must be visible, need a request, be
        /// real and not the leverage field; popup copies only need to be visible and need a
        /// request.
        /// </summary>
        private List<QuoteField> _subscribeFields
        {
            get
            {
                List<QuoteField> fieldList =
                    ItemsCollection.Where(dr => dr.ItemVis == Visibility.Visible && dr.NeedRequest && !dr.Field.IsBad && !IsTradeField(dr.Field))
                        .Select(dr => dr.Field as QuoteField).ToList();
                if(MoreItemsCollection!=null)
                    fieldList.AddRange(MoreItemsCollection.Where(dr => dr.ItemVis == Visibility.Visible && dr.NeedRequest)
                        .Select(dr => dr.Field as QuoteField).ToList());
                // For arbitrage markets the position fields are dropped even if the user chose
                // them.
                if (security.Market.IsArbitrageMarket())
                {
                    _arbitrageExceptFields.ForEach(r=>fieldList.Remove(r));
                }
                return fieldList;
            }
        }
        /// <summary>
        /// Jobs of the current subscription; stopped and cleared before each new subscription and
        /// on stop.
        /// </summary>
        private List<DataPushJob> _pushJobs = new List<DataPushJob>();

        /// <summary>
        /// Field initializers run inside the constructor, so this records the thread that built the
        /// widget, which IsUiThread compares against.
        /// </summary>
        int _uiThread = Thread.CurrentThread.ManagedThreadId;
        private readonly object _deferredLock = new object();
        public bool IsUiThread
        {
            get { return Thread.CurrentThread.ManagedThreadId == _uiThread; }
        }

        private double _dockPanelHeight = 26;
        /// <summary>
        /// Every cell binds to this with the widget as source, so the setter must raise
        /// PropertyChanged for the rows to resize.
        /// </summary>
        public double DockPanelHeight
        {
            get { return _dockPanelHeight; }
            set
            {
                _dockPanelHeight = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DockPanelHeight)));
            }
        }

        private List<DiyMenuItem> _MenuItems = new List<DiyMenuItem>();
        public List<DiyMenuItem> MenuItems
        {
            get { return _MenuItems; }
            set { _MenuItems = value; }
        }

        private bool _isDiyWidget;
        public bool IsDiyWidget
        {
            get { return _isDiyWidget; }
            set { _isDiyWidget = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public FutureDashWidget()
        {
            // The grid must exist before CreateDefaultLayout wraps it, and the collections before
            // InitView binds the items control to them.
            _mainGrid = new Grid { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center };
            _itemsCollection = new ObservableCollection<FutureDashItem>();
            _moreItemCollection = new ObservableCollection<FutureDashItem>();
            _security = Security.BadSecurity;
            Content = CreateDefaultLayout();

            // InitView binds to ItemsCollection before InitData fills it, so cells appear through
            // collection change notifications.
            InitView();
            InitData();

            // The trader and both config subscriptions are undone in Dispose(bool).
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged += Trader_TraderChanged;
            SizeChanged += OnSizeChanged;
            IsVisibleChanged += FutureTradePositionWidget_IsVisibleChanged;

            AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, OnRiseTypeChanged);
            AppService.ConfigAccessor.Subscribe<MouseOrderItemsConfigModel, MouseOrderItemsSection>(s => s.KeyValueSettingItems, OnMouseOrderItemsChanged);
        }

        /// <summary>
        /// Feeds run only while visible: showing restarts request and subscription, hiding stops
        /// the push jobs.
        /// </summary>
        private void FutureTradePositionWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                StartDataFeed();
            }
            else
            {
                StopDataFeed();
            }
        }

        private void OnMouseOrderItemsChanged()
        {
            OnPositionSettingChanged();
        }

        #region private events

        private void Trader_TraderChanged(Flight.Base.BrokerAccount brokerAccount)
        {
            RefreshTradeItem();
        }

        /// <summary>
        /// Rebuilds both collections from the saved key string, then restarts the feed so the
        /// subscription matches the new fields.
        /// </summary>
        private void OnPositionSettingChanged()
        {
            InitItemsCollection();
            if (IsVisible)
            {
                StartDataFeed();
            }
        }
        /// <summary>
        /// Restarts the feed when the rise and fall mode setting changes, so every value is
        /// requested and formatted again.
        /// </summary>
        private void OnRiseTypeChanged()
        {
            if (IsVisible)
            {
                StartDataFeed();
            }
        }
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ChangeSize((sender as FutureDashWidget).ActualWidth, (sender as FutureDashWidget).ActualHeight);
        }
        #endregion

        private void ChangeSize(double width, double height, bool needCollapsedCount = true)
        {
            // Zero size occurs before layout; returning keeps the column count from being derived
            // from it.
            if (width == 0 || height == 0) return;

            // 12 pixels are kept back before dividing into 90-pixel columns; a width of 372 gives
            // 360, hence 4 columns.
            double newWidth = width - 12;
            _columeIndex = (int)(newWidth / DOCKPANELWIDTH);
            // At least one column, so the later divisions by _columeIndex are defined.
            if (_columeIndex == 0)
            {
                _columeIndex = 1;
            }

            // Each cell gets an equal share of the width, so cells stretch to fill a row; 360 over
            // 4 columns gives 90.
            int columeWidth = (int)(newWidth / _columeIndex);

            foreach (var item in ItemsCollection)
            {
                item.SetDockPanelWidth(columeWidth);
            }
            foreach (var item in MoreItemsCollection)
            {
                item.SetDockPanelWidth(columeWidth);
            }

            // Rows needed for the counted slots; with needCollapsedCount true every real item
            // counts, collapsed ones included, so a resize reconsiders all of them. Ten
            // single-width items in 4 columns need 3 rows.
            int rowNum = (int)Math.Ceiling(Convert.ToDecimal(GetFuturePositionItemsVisCount(needCollapsedCount)) / _columeIndex);
            double newHeight = height;
            // With zero rows the division gives infinity and the else branch runs. Worked case:
            // height 50 over 3 rows is 16.7, under 20, so rows become 20 high, the visible limit
            // is (int)(50/20)*4 = 8 slots, and the placeholder is added.
            if (newHeight/ rowNum < DOCKPANELMINHEIGHT)
            {
                DockPanelHeight = DOCKPANELMINHEIGHT;
                SetVisibleFuturePositionItems((int)( newHeight / DOCKPANELMINHEIGHT) * _columeIndex);
                AddFuturePositionItem(new Privotec.Core.QuoteField(0, "", Privotec.Core.FieldDataType.STRING, 1), false);
                // The recursive call counts only visible items; in the example 7 real items
                // remain, needing 2 rows of 25, which passes the height check, so it stops.
                ChangeSize(width, height, false);

            }
            else
            {
                
                // The whole height is shared among the rows, e.g. 50 over 2 rows gives 25.
                DockPanelHeight =rowNum==0? DOCKPANELMINHEIGHT : newHeight / rowNum;

                // When the rows now fit every real item, the placeholder is removed and the limit
                // is set one above the total, so all items become visible. In the example 2 rows
                // times 4 columns is 8, below the 10 items, so the overflow stays.
                if ((int)(newHeight / DockPanelHeight) * _columeIndex >= GetFuturePositionItemsVisCount(true))
                {
                    RemoveFuturePositionItem(new Privotec.Core.QuoteField(0, "", Privotec.Core.FieldDataType.STRING, 1));
                    SetVisibleFuturePositionItems(GetFuturePositionItemsVisCount(true)+1);
                }

            }
        }

        /// <summary>
        /// Built once on first use; the popup lists MoreItemsCollection with the same item template
        /// as the main grid and closes when the user clicks elsewhere.
        /// </summary>
        private void CreateMoreItemsPop()
        {
            var _moreItemsBorder = new Border
            {
                BorderThickness = new Thickness(1)
            };
            _moreItemsBorder.CornerRadius = new CornerRadius(2);
            BorderExtension.SetBackgroundKey(_moreItemsBorder, BrushKeys.F3);
            BorderExtension.SetBorderBrushKey(_moreItemsBorder, BrushKeys.L2);
            _moreItemsPop = new Popup
            {
                AllowsTransparency = true,
                Placement = PlacementMode.Bottom,
                PopupAnimation = PopupAnimation.Slide,
                StaysOpen = false,
            };
            _moreItemsControl = GetFutureTradePositionItem(MoreItemsCollection);

            _moreItemsBorder.Child = _moreItemsControl;

            _moreItemsPop.Child = _moreItemsBorder;
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            FutureDashItem item = (sender as TextBlock).DataContext as FutureDashItem;

            // Only a value belonging to an item whose field reports IsBad opens the overflow popup
            // below the widget.
            if (item != null && item.Field.IsBad)
            {
                if (_moreItemsPop == null)
                {
                    CreateMoreItemsPop();
                }
                _moreItemsPop.Width = this.ActualWidth + 2;
                // Two-column copies count twice, as in the main grid. Five visible copies, one of
                // them two-column, in 4 columns give 6 slots, so the popup is 2 rows of
                // DockPanelHeight.
                int itemsCount = 0;
                foreach (var temp in MoreItemsCollection)
                {
                    if(temp.ItemVis == Visibility.Visible)
                    {
                        itemsCount++;
                        if (temp.IsTwoColumn())
                        {
                            itemsCount++;
                        }
                    }
                }
                _moreItemsPop.Height = (int)Math.Ceiling((double)itemsCount / _columeIndex) * DockPanelHeight;
                _moreItemsPop.PlacementTarget = this;
                _moreItemsPop.IsOpen = true;
            }
        }

        private void InitView()
        {
            _itemsControl = GetFutureTradePositionItem(ItemsCollection);
            _mainGrid.AddChild(_itemsControl, 0, 0);
        }

        /// <summary>
        /// Fills the leverage cells, which UpdateItem skips, from trading data rather than quotes.
        /// Main-grid leverage items are taken whether visible or not; popup copies only when
        /// visible.
        /// </summary>
        private async Task RefreshTradeItem()
        {
            string fut_order_code = "";
            Privotec.Core.Security fut_security = default;
            bool forbid = Jalsavan.Sdk.SecurityHelper.IsForbidFutOrder(security, out fut_security);
            var _tradeitems = ItemsCollection.Where(dr => IsTradeField(dr.Field)).ToList();
            _tradeitems.AddRange(MoreItemsCollection.Where(dr => dr.ItemVis == Visibility.Visible && IsTradeField(dr.Field)).ToList());
            // When futures orders are forbidden for this security, each such cell shows "--" and
            // no order code is looked up.
            if (forbid)
            {
                foreach (var tempitem in _tradeitems)
                {
                    tempitem.Number = "--";
                }
                return;
            }
            // The order code comes from the futures security returned by the forbid check.
            fut_order_code= await Privotec.Sdk.FutureHelper.GetFutOrderCode(fut_security);

            foreach (var _tradeitem in _tradeitems)
            {
                if (_tradeitem.Field.Equals(QuoteFields.trade_lever))
                {
                    double lev = await TradeDataAssist.GetLeverage(AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount(), fut_order_code);
                    // A negative leverage is treated as unavailable and shown as "--".
                    if (lev < 0)
                    {
                        _tradeitem.Number = "--";
                        continue;
                    }
                    _tradeitem.Number = lev.ToString();
                }
            }

        }

        /// <summary>
        /// Builds an items control for either collection: a wrap panel of dock panels, each holding
        /// the label and the value. Because height binds to this widget's DockPanelHeight, one
        /// property change resizes every row in both the grid and the popup.
        /// </summary>
        private ItemsControl GetFutureTradePositionItem(ObservableCollection<FutureDashItem> items)
        {
            var itemsControl = new ItemsControl { Margin = new Thickness(5, 0, 0, 0), ItemsSource = items };
            ItemsPanelTemplate itemsPanelTemplate = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            itemsControl.ItemsPanel = itemsPanelTemplate;

            var dataTemplate = new DataTemplate();
            var dockPanel = new FrameworkElementFactory(typeof(DockPanel));
            dockPanel.SetBinding(DockPanel.WidthProperty, new Binding("DockPanelWidth"));
            dockPanel.SetBinding(DockPanel.VisibilityProperty, new Binding("ItemVis"));
            dockPanel.SetBinding(DockPanel.HeightProperty, new Binding() { Source = this, Path = new PropertyPath(nameof(FutureDashWidget.DockPanelHeight)) });
            // With LastChildFill off, the value block keeps its own width beside the label instead
            // of filling the remainder.
            dockPanel.SetValue(DockPanel.LastChildFillProperty, false);

            var textBlock = new FrameworkElementFactory(typeof(TextBlock));
            textBlock.SetValue(DockPanel.DockProperty, Dock.Left);
            textBlock.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            textBlock.SetBinding(DockPanel.VisibilityProperty, new Binding("TextVis"));
            textBlock.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Smaller);
            textBlock.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            textBlock.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            textBlock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            textBlock.SetValue(TextBlock.PaddingProperty, new Thickness(3));
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.Gray7);

            var textBlock1 = new FrameworkElementFactory(typeof(TextBlock));
            textBlock1.SetValue(DockPanel.DockProperty, Dock.Left);
            textBlock1.SetBinding(TextBlock.TextProperty, new Binding("Number"));
            textBlock1.SetBinding(TextBlockForegroundHelper.SourceResourceKeyProperty, new Binding("NumberForeground"));
            textBlock1.SetBinding(TextBlock.FontSizeProperty, new Binding("NumberFontSize"));
            // Only the value block reacts to clicks: the up handler may open the popup, and the
            // down handler marks the press handled.
            textBlock1.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(TextBlock_MouseUp));
            textBlock1.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(TextBlock_MouseDown));
            textBlock1.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            textBlock1.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            textBlock1.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            textBlock1.SetValue(TextBlock.PaddingProperty, new Thickness(3));


            dockPanel.AppendChild(textBlock);
            dockPanel.AppendChild(textBlock1);
            dataTemplate.VisualTree = dockPanel;
            itemsControl.ItemTemplate = dataTemplate;
            return itemsControl;
        }

        /// <summary>
        /// Marks the left button press on a value as handled so it does not bubble to the widget's
        /// ancestors.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Only the leverage field counts as a trade field; bad fields never do.
        /// </summary>
        private bool IsTradeField(Privotec.Core.Field field)
        {
            if (!field.IsBad)
            {
                if (field.Equals(QuoteFields.trade_lever))
                {
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// Registers 22 selectable fields; Add throws if two share a FieldID. The default layout
        /// takes the first six entries the dictionary enumerates.
        /// </summary>
        private void InitData()
        {
            _allItemsDic = new Dictionary<uint, Privotec.Core.Field>();
            _allItemsDic.Add(QuoteFields.rise_percentage.FieldID, QuoteFields.rise_percentage);
            _allItemsDic.Add(QuoteFields.high.FieldID, QuoteFields.high);
            _allItemsDic.Add(QuoteFields.low.FieldID, QuoteFields.low);
            _allItemsDic.Add(QuoteFields.index_futures_average.FieldID, QuoteFields.index_futures_average);
            _allItemsDic.Add(QuoteFields.volume_ratio.FieldID, QuoteFields.volume_ratio);
            _allItemsDic.Add(QuoteFields.pre_settlement.FieldID, QuoteFields.pre_settlement);
            _allItemsDic.Add(QuoteFields.open.FieldID, QuoteFields.open);
            _allItemsDic.Add(QuoteFields.position_increase_daily.FieldID, QuoteFields.position_increase_daily);
            _allItemsDic.Add(QuoteFields.upperlim.FieldID, QuoteFields.upperlim);
            _allItemsDic.Add(QuoteFields.pre_posistion.FieldID, QuoteFields.pre_posistion);
            _allItemsDic.Add(QuoteFields.lowerlim.FieldID, QuoteFields.lowerlim);
            _allItemsDic.Add(QuoteFields.position.FieldID, QuoteFields.position);
            _allItemsDic.Add(QuoteFields.amplitude.FieldID, QuoteFields.amplitude);
            _allItemsDic.Add(QuoteFields.latest_transaction_volume_shou.FieldID, QuoteFields.latest_transaction_volume_shou);
            _allItemsDic.Add(QuoteFields.TransactionVolume.FieldID, QuoteFields.TransactionVolume);
            _allItemsDic.Add(QuoteFields.transaction_amount.FieldID, QuoteFields.transaction_amount);
            _allItemsDic.Add(QuoteFields.out_volume.FieldID, QuoteFields.out_volume);
            _allItemsDic.Add(QuoteFields.settlement_price.FieldID, QuoteFields.settlement_price);
            _allItemsDic.Add(QuoteFields.in_volume.FieldID, QuoteFields.in_volume);
            _allItemsDic.Add(QuoteFields.prev_close.FieldID, QuoteFields.prev_close);
            _allItemsDic.Add(QuoteFields.futures_rise_one_minutes.FieldID, QuoteFields.futures_rise_one_minutes);
            _allItemsDic.Add(QuoteFields.trade_lever.FieldID, QuoteFields.trade_lever);
            InitItemsCollection();
        }

        /// <summary>
        /// Clears both collections and rebuilds them from the saved comma-separated FieldIDs.
        /// Entries that do not parse or are not catalogued are skipped, and AddFuturePositionItem
        /// drops repeats, so "3,abc,3" yields just the field with ID 3 if it is catalogued.
        /// </summary>
        private void InitItemsCollection()
        {
            ItemsCollection.Clear();
            MoreItemsCollection.Clear();

            string keyData = MouseOrderTradeManager.GetKeyDataString();
            if (!string.IsNullOrEmpty(keyData))
            {
                foreach (string s in keyData.Split(','))
                {
                    if (uint.TryParse(s, out uint v))
                    {
                        if (_allItemsDic.ContainsKey(v))
                        {
                            AddFuturePositionItem(_allItemsDic[v]);
                        }
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<uint, Privotec.Core.Field> keyValuePair in _allItemsDic.Take(6))
                {

                    AddFuturePositionItem(keyValuePair.Value);

                }
            }
            // Security-dependent items are adjusted after every rebuild.
            SetLabelVisibility();
        }
        #region 请求与推送
        /// <summary>
        /// Replaces the subscription: old jobs are stopped and cleared first so pushes for a
        /// previous security or field list stop arriving. A new one is made only if the widget is
        /// still visible.
        /// </summary>
        private async Task SubscribQuotation()
        {
            _pushJobs?.Stop();
            _pushJobs?.Clear();

            if (this.IsVisible)
            {
                // The field list is read now, so it reflects the visibility set by the ChangeSize
                // call in StartDataFeed.
                var pushJobs = await DataCenterWrap.SubscribeRealtimeV2(new List<Privotec.Core.Security> { _security }, _subscribeFields);

                foreach (var item in pushJobs)
                {
                    item.Pushed += QuotationPushed;
                }

                _pushJobs.AddRange(pushJobs);
            }
        }

        /// <summary>
        /// Writes to main cells and popup copies alike, so a value collapsed into the popup is
        /// current when the popup opens.
        /// </summary>
        private void UpdateTradeQuotation(Dictionary<Privotec.Core.Field, object> datalist, bool is_push)
        {
            foreach (FutureDashItem item in ItemsCollection)
            {
                UpdateItem(datalist, is_push, item);
            }
            if (MoreItemsCollection != null)
            {
                foreach (FutureDashItem item in MoreItemsCollection)
                {
                    UpdateItem(datalist, is_push, item);
                }
            }

        }

        private void QuotationPushed(DataPushJob pushJob, DataResponse dataResponse)
        {

            // Runs on the push thread; pushes that changed nothing for the current security are
            // dropped before anything is queued on the dispatcher.
            if (!(dataResponse as DataResponseV2).AsPushChanged().ContainsKey(_security))
            {
                return;
            }
            // Updates are sent to the dispatcher because cells are bound to the UI, and the field
            // list is read there too because the UI thread rebuilds the item collections.
            this.Dispatcher.InvokeAsync(() =>
            {
                // The push is decoded against the field list current at dispatch time.
                GenericSubscribePushData data = new GenericSubscribePushData((dataResponse as DataResponseV2), _subscribeFields);
                var datalist = data.FindDataBySecurity(_security);
                if (datalist == null)
                {
                    return;
                }
                UpdateTradeQuotation(datalist, true);
            });
        }

        /// <summary>
        /// Formats one field into its cell. On pushes, a value flagged as no-update keeps the
        /// previous display; snapshot calls with isPush false always write.
        /// </summary>
        private void UpdateItem(Dictionary<Privotec.Core.Field, object> datalist, bool isPush, FutureDashItem item)
        {
            // Leverage is filled by RefreshTradeItem, so quote data never overwrites it.
            if (item.Field.Equals(QuoteFields.trade_lever))
            {
                return;
            }
            if (!item.Field.IsBad && datalist.ContainsKey(item.Field))
            {
                if (isPush)
                {
                    if (datalist[item.Field] is double && datalist[item.Field].ValueAsDouble().IsPushNoUpdate())
                    {
                        return;
                    }
                    if (datalist[item.Field] is string && datalist[item.Field].ValueAsString().IsPushNoUpdate())
                    {
                        return;
                    }
                }
                // Fields with no text format fall back to FieldValueFormat.Default.
                if (!FieldConvertors.TextMap.TryGetValue(item.Field, out var fieldFormat))
                {
                    fieldFormat = FieldValueFormat.Default;
                }
                string number = FieldTextConverter.Convert(_security, item.Field, datalist, fieldFormat);
                var numberBrushKey = BrushKeys.DataFieldValue;

                //设置”涨跌幅“的颜色与涨跌色一致
                if (item.Field.Equals(QuoteFields.futures_rise_one_minutes))
                {
                    // The formatted text is reparsed and rebuilt with two decimals, a percent sign
                    // and a plus for gains: 0.1234 becomes "+0.12%" with the rise brush, -0.5
                    // becomes "-0.50%" with the fall brush.
                    double value = double.Parse(number);
                    if (value > 0)
                    {
                        number = "+" + value.ToString("F2") + "%";
                        numberBrushKey = BrushKeys.DataRise;
                    }
                    else if (value == 0)
                    {
                        number = value.ToString("F2") + "%";
                        numberBrushKey = BrushKeys.DataUnchanged;
                    }
                    else if (value < 0)
                    {
                        number = value.ToString("F2") + "%";
                        numberBrushKey = BrushKeys.DataFall;
                    }
                }


                item.Number = number;

                // Values of seven or more characters use the smallest font, e.g. "12345.6";
                // "+0.12%" has six and keeps the smaller one.
                item.NumberFontSize = Theme.Doubles[number.Length >= 7 ? FontKeys.Smallest : FontKeys.Smaller];

                item.NumberForeground = numberBrushKey;

                if (!FieldConvertors.ColorMap.TryGetValue(item.Field, out var fieldColor))
                {
                    fieldColor = FieldValueColor.Null;
                }
                // Single-color fields keep the brush chosen above; for the others the brush is
                // derived from the data and may replace it.
                if (!FieldColorKeyCoverter.is_single_color(fieldColor))
                {
                    // When the text equals that particular marker string, the C2 brush is used
                    // instead of a computed color.
                    if (number == "停牌")
                    {
                        item.NumberForeground = BrushKeys.C2;
                    }
                    else if (!(fieldColor == FieldValueColor.PreCloseForZero
                    && item.Field.FieldID == QuoteFields.index_futures_average.FieldID
                    && !datalist.ContainsKey(QuoteFields.pre_settlement)))
                    {
                        // Not reached for the average price field with PreCloseForZero coloring
                        // when the data lacks pre_settlement, so that cell keeps the brush set
                        // above.
                        item.NumberForeground = FieldColorKeyCoverter.Convert(_security, item.Field, datalist, fieldColor);
                    }
                }
            }
            else
            {
                // Only snapshot results get here; an arbitrage-excluded position field missing
                // from the data shows "--", as it is not requested for arbitrage markets.
                if (!isPush && _arbitrageExceptFields.Contains(item.Field))
                {
                    item.Number = "--";
                    item.NumberForeground = BrushKeys.DataUnchanged;
                }
            }
        }

        private async Task RequestTradeQuotation()
        {
            // The security is captured before the await so a change during the request can be
            // detected.
            var securityTemp = _security;
            var response = await DataCenterWrap.RequestRealtimeV2(securityTemp, _subscribeFields);

            //请求回来代码已经变了，直接退出吧，后面会重新请求的
            if (!securityTemp.Equals(_security))
            {
                return;
            }

            var reply = new Privotec.Core.RealtimeReplyData(response, _subscribeFields);
            //DataResponseV2Extension里面会lazy look dataResponse的数据缓存，reset一下；
            response.Reset();

            // An empty reply, or one without this security, marks every labelled main cell except
            // leverage as "--" in C2 at size 13; popup copies are left as they are.
            if (reply.data.Count == 0 || !reply.data.ContainsKey(securityTemp))
            {
                foreach (FutureDashItem item in ItemsCollection)
                {
                    if (!string.IsNullOrEmpty(item.Text) && !item.Field.Equals(QuoteFields.trade_lever))
                    {
                        item.Number = "--";   // 错误code返回的时候，在界面显示“--”
                        item.NumberFontSize = 13;
                        item.NumberForeground = BrushKeys.C2;
                    }
                }
                return;
            }

            // Dispatcher.Invoke blocks until the update has run, so the awaiting caller continues
            // only after the cells are written.
            if (IsUiThread)
            {
                
                HandleBegininvoke(reply);
            }
            else
            {
                this.Dispatcher.Invoke(new Action<RealtimeReplyData>(HandleBegininvoke), reply);
            }
        }
        /// <summary>
        /// Writes snapshot data under _deferredLock and logs any exception instead of rethrowing;
        /// reply.data is keyed by the current _security, so a missing key ends up in the log.
        /// </summary>
        private void HandleBegininvoke(RealtimeReplyData reply)
        {
            try
            {
                lock (_deferredLock)
                {
                    UpdateTradeQuotation(reply.data[_security], false);// false先按非推送处理；方便实时
                }


            }
            catch (System.Exception ex)
            {
                Privotec.Util.LogHelper.Trade.LogError("HandleBegininvoke : " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Removes the first item with the field from each collection; the break is needed because
        /// removing inside foreach makes the next iteration throw.
        /// </summary>
        private void RemoveFuturePositionItem(Privotec.Core.Field field)
        {
            foreach (FutureDashItem item in ItemsCollection)
            {
                if (item.Field.Equals(field))
                {
                    ItemsCollection.Remove(item);
                    break;
                }
            }
            foreach (FutureDashItem item in MoreItemsCollection)
            {
                if (item.Field.Equals(field))
                {
                    MoreItemsCollection.Remove(item);
                    break;
                }
            }
        }


        /// <summary>
        /// Adds a cell only if no main item has the field yet. It mirrors the cell into
        /// MoreItemsCollection as a collapsed copy, unless it is the ID-0 placeholder or its Number
        /// contains the marker text.
        /// </summary>
        private void AddFuturePositionItem(Privotec.Core.Field field, bool needRequest = true)
        {

            if (ItemsCollection.Count(dr => dr.Field.Equals(field)) <= 0)
            {
                FutureDashItem it;
                //涨跌停是静态数据，为了改变控件样式放ItemsCollection里
                if (field.Equals(QuoteFields.upperlim) || field.Equals(QuoteFields.lowerlim) || field.IsBad)
                {
                    it = new FutureDashItem(field, true);
                }
                else if (!needRequest)
                {
                    it = new FutureDashItem(field, false, needRequest);
                }
                else
                {
                    it = new FutureDashItem(field, false);
                }

                // Bad fields get the C2 brush.
                if (field.IsBad)
                {
                    it.NumberForeground = BrushKeys.C2;
                }
                else
                {
                    if (!FieldConvertors.ColorMap.TryGetValue(it.Field, out var fieldColor))
                    {
                        fieldColor = FieldValueColor.Null;
                    }
                    if (FieldColorKeyCoverter.is_single_color(fieldColor))
                    {
                        // Single-color fields get their fixed brush at creation, shown until the
                        // first data update sets one.
                        it.NumberForeground = FieldColorKeyCoverter.get_single_brush(fieldColor);
                    }
                }
                ItemsCollection.Add(it);
                if (!it.Number.Contains("更多") && it.Field.FieldID != 0)
                {
                    AddMoreFuturePositionItem(it);
                }
            }

        }

        /// <summary>
        /// Counts grid slots used by real items, visible ones only unless needCollapsedCount is
        /// true. A two-column item takes two slots, plus an empty one when it would start in the
        /// last column and so wraps: in 4 columns, three singles count 3, then the wide item counts
        /// 4, becomes 5 and then 6.
        /// </summary>
        private int GetFuturePositionItemsVisCount(bool needCollapsedCount = false)
        {
            int count = 0;
            foreach (var item in ItemsCollection)
            {
                if (!item.Field.IsBad&&(needCollapsedCount ||item.ItemVis == Visibility.Visible))
                {
                    count++;
                    if (item.IsTwoColumn())
                    {
                        if (count % _columeIndex == 0)
                        {
                            count++;
                        }
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Shows main items while their running slot count is below index and collapses the rest,
        /// revealing the matching popup copy for each collapsed one. Items whose field reports
        /// IsBad stay visible regardless. With index 8, 4 columns and single-width items, the first
        /// 7 show.
        /// </summary>
        private void SetVisibleFuturePositionItems(int index)
        {
            // All popup copies are collapsed first, so only those of currently collapsed main
            // items end up visible.
            foreach (var temp in MoreItemsCollection)
            {
                temp.ItemVis = Visibility.Collapsed;
            }

            int count = 0;
            foreach (var item in ItemsCollection)
            {
                if (!item.Field.IsBad)
                {
                    count++;
                    if (item.IsTwoColumn())
                    {
                        if (count % _columeIndex == 0)
                        {
                            count++;
                        }
                        count++;
                    }
                }
                
                if (count < index || item.Field.IsBad)
                {
                    item.ItemVis = Visibility.Visible;
                }
                else
                {
                    item.ItemVis = Visibility.Collapsed;
                    int i = MoreItemsCollection.ToList().FindIndex(x => x.Field.Equals(item.Field));
                    if (i != -1)
                    {
                        MoreItemsCollection[i].ItemVis = Visibility.Visible;
                    }
                }
            }
        }

        private void AddMoreFuturePositionItem(FutureDashItem item)
        {
            FutureDashItem futureDashItem = item.Copy();
            // The copy starts collapsed; SetVisibleFuturePositionItems reveals it when its main
            // cell is collapsed.
            futureDashItem.ItemVis = Visibility.Collapsed;
            MoreItemsCollection.Add(futureDashItem);
        }
        private void SetLabelVisibility()
        {
            // QZXCCBHL is removed and re-added only for treasury futures that are not DIY indexes,
            // which moves it to the end of both collections; futures_base_diff and spot_price are
            // always removed.
            RemoveFuturePositionItem(QuoteFields.QZXCCBHL);
            if (Jalsavan.Sdk.SecurityHelper.IsTreasuryFuture(_security) && !Jalsavan.Sdk.SecurityHelper.IsFuturesDIYIndex(_security))
            {
                AddFuturePositionItem(QuoteFields.QZXCCBHL);
            }
            RemoveFuturePositionItem(QuoteFields.futures_base_diff);
            RemoveFuturePositionItem(QuoteFields.spot_price);
        }

        /// <summary>
        /// Required by ISetFields; does nothing.
        /// </summary>
        public void SetFields(string Key)
        {

        }

        #region 实现普通interface

        /// <summary>
        /// Wraps the shared grid in a UserControl with default font settings; the constructor uses
        /// it as Content, so _mainGrid must exist first.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            var uc = new UserControl
            {
                Content = _mainGrid
            };
            uc.SetDefaultFontConfig();
            return uc;
        }

        /// <summary>
        /// Lays out first so the request asks only for fields that fit, then stops old pushes,
        /// fetches a snapshot, refreshes leverage and subscribes. Errors from the request are
        /// logged and the subscription still runs.
        /// </summary>
        public async Task StartDataFeed()
        {
            ChangeSize(this.ActualWidth, this.ActualHeight);
            // A bad security stops here, after the resize.
            if (Privotec.Core.Security.IsNullOrBad(_security)) return;

            // 异常情况捕捉
            try
            {
                StopDataFeed();

                await RequestTradeQuotation();
                RefreshTradeItem();

            }
            catch (Exception ex)
            {
                Privotec.Util.LogHelper.Trade.LogError("FutureTradePositionWidget StartDataFeed : " + ex.Message);
            }
            await SubscribQuotation();
        }

        /// <summary>停止数据更新</summary>
        public void StopDataFeed()
        {
            _pushJobs?.Stop();
            _pushJobs?.Clear();
        }

        /// <summary>销毁数据推送接口</summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Undoes the trader and config subscriptions made in the constructor and stops pushes; the
        /// disposing flag is not consulted.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, int>(s => s.RiseAndFallMode, OnRiseTypeChanged);
            AppService.GetService<ITradeCallerManagerService>().MainTraderChanged -= Trader_TraderChanged;
            AppService.ConfigAccessor.Unsubscribe<MouseOrderItemsConfigModel, MouseOrderItemsSection>(s => s.KeyValueSettingItems, OnMouseOrderItemsChanged);
            StopDataFeed();
        }


        #endregion
    }
}
