/*
 * Holds the bindable state for an asset summary panel: balance and profit strings, theme brushes,
 * panel sizes, and a list of AssetItem entries. ChangeLayout takes the available width and height
 * and picks a column count from width bands. It then sets the panel sizes and works out how many
 * entries fit. Finally it walks the list, moving each entry between inline display (ItemVis) and
 * the ShowPop flag. Most setters raise PropertyChanged on every assignment, even when the value is
 * unchanged. ListAssetViewModel must be assigned before ChangeLayout runs, because ChangeLayout
 * reads it with no null check.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

namespace Flight.Product.CustomControls
{
    public class AssetViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// These three are plain auto-properties with no change notification, so bindings to them
        /// do not refresh. ChangeLayout recomputes them on every call.
        /// </summary>
        public int ShowCount { get; set; }
        public int VisCount { get; set; }
        public int ColumnNum { get; set; }

        private ObservableCollection<AssetItem> _listAssetViewModel;
        public ObservableCollection<AssetItem> ListAssetViewModel
        {
            get { return _listAssetViewModel; }
            set
            {
                _listAssetViewModel = value;
                // Only replacing the whole collection raises this event. Adding or removing items
                // inside it relies on the collection's own CollectionChanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ListAssetViewModel"));
            }
        }

        private string _currentBalance;

        public string CurrentBalance
        {
            get { return _currentBalance; }
            set
            {
                _currentBalance = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentBalance"));
            }
        }

        private string _todayProfit;

        public string TodayProfit
        {
            get { return _todayProfit; }
            set
            {
                _todayProfit = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TodayProfit"));
            }
        }

        private string _todayProfitPercent;

        public string TodayProfitPercent
        {
            get { return _todayProfitPercent; }
            set
            {
                _todayProfitPercent = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TodayProfitPercent"));
            }
        }


        /// <summary>
        /// Apart from MainWrapPanelHight (50 here, 45 in the band), these initial sizes equal the
        /// two-column band values that ChangeLayout assigns. They apply until its first call.
        /// </summary>
        private double _wrapPanelWidth = 150;
        public double WrapPanelWidth
        {
            get { return _wrapPanelWidth; }
            set
            {
                _wrapPanelWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WrapPanelWidth"));
            }
        }

        private double _wrapPanelHight = 40;
        public double WrapPanelHight
        {
            get { return _wrapPanelHight; }
            set
            {
                _wrapPanelHight = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WrapPanelHight"));
            }
        }
        private double _countPanelHeight = 86;
        public double CountPanelHeight
        {
            get { return _countPanelHeight; }
            set
            {
                _countPanelHeight = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CountPanelHeight"));
            }
        }

        private double _mainWrapPanelWidth = 400;
        public double MainWrapPanelWidth
        {
            get { return _mainWrapPanelWidth; }
            set
            {
                _mainWrapPanelWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MainWrapPanelWidth"));
            }
        }

        private double _mainWrapPanelHight = 50;
        public double MainWrapPanelHight
        {
            get { return _mainWrapPanelHight; }
            set
            {
                _mainWrapPanelHight = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MainWrapPanelHight"));
            }
        }

        private Brush _profitForeground;

        public Brush ProfitForeground
        {
            get { return _profitForeground; }
            set
            {
                _profitForeground = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProfitForeground"));
            }
        }

        /// <summary>
        /// Holds a theme key name next to ProfitForeground. Setting it neither changes the brush
        /// nor raises PropertyChanged.
        /// </summary>
        public string ProfitForegroundKey { get; set; }

        /// <summary>
        /// Clone gives this instance its own copy of the theme brush, so changes to it leave the
        /// shared theme brush untouched. The pop border brushes below are not cloned and share the
        /// theme instance.
        /// </summary>
        private Brush _accountForeground = Privotec.UI.Theme.Brushes[Privotec.UI.BrushKeys.DataUnchanged].Clone();
        public Brush AccountForeground
        {
            get { return _accountForeground; }
            set
            {
                _accountForeground = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AccountForeground"));
            }
        }

        public string AccountForegroundKey { get; set; }

        private Brush _lineForeground;

        public Brush LineForeground
        {
            get { return _lineForeground; }
            set
            {
                _lineForeground = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LineForeground"));
            }
        }

        public string LineForegroundKey { get; set; }


        private Brush _popBorderBackground = Privotec.UI.Theme.Brushes[Privotec.UI.BrushKeys.F1];
        public Brush PopBorderBackground
        {
            get { return _popBorderBackground; }
            set
            {
                _popBorderBackground = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PopBorderBackground"));
            }
        }

        public string PopBorderBackgroundKey { get; set; } = Privotec.UI.BrushKeys.F1;

        private Brush _popBorderBorderBrush = Privotec.UI.Theme.Brushes[Privotec.UI.BrushKeys.T1];
        public Brush PopBorderBorderBrush
        {
            get { return _popBorderBorderBrush; }
            set
            {
                _popBorderBorderBrush = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PopBorderBorderBrush"));
            }
        }

        public string PopBorderBorderBrushKey { get; set; } = Privotec.UI.BrushKeys.T1;

        /// <summary>
        /// Call with the control's current size, and again whenever it changes. The entries'
        /// ItemVis and ShowPop values are mutated in place.
        /// </summary>
        public void ChangeLayout(double width, double Height)
        {
            VisCount = ColumnNum = 0;
            // Counts non-special entries that are shown either way, inline or via ShowPop. Entries
            // that are Collapsed in both, or Hidden, are left out.
            ShowCount = ListAssetViewModel.Where(o => (o.ItemVis == Visibility.Visible || o.ShowPop == Visibility.Visible) && o.IsSpecial == false).Count();

            // The bands are tested in order, so widths 364 to 367 match this first band. Widths
            // below 136, like anything 1076 or wider, fall through to the six-column else.
            if (width >= 136 && width < 368)
            {
                ColumnNum = 1;
                CountPanelHeight = 132;
                MainWrapPanelWidth = 200;
                MainWrapPanelHight = 85;
                WrapPanelWidth = 150;
                WrapPanelHight = 40;
                // The number of rows is (int)(Height / 24). With Height 100 that gives 4 rows: if
                // ShowCount is exactly 4, all four fit. Otherwise VisCount is 3, one slot fewer.
                // If Height is below 24, rows are 0 and VisCount becomes -1 unless ShowCount is 0.
                VisCount = ((int)(Height / 24) == ShowCount) ? ShowCount : (int)(Height / 24) - 1;
            }
            else if (width >= 364 && width < 542)
            {
                ColumnNum = 2;
                CountPanelHeight = 86;
                MainWrapPanelWidth = 400;
                MainWrapPanelHight = 45;
                WrapPanelWidth = 150;
                WrapPanelHight = 40;
                // The same rule applies with rows times two. For example, Height 72 gives 3 rows
                // and 6 slots; with ShowCount 8, VisCount is 5.
                VisCount = ((int)(Height / 24) * 2 == ShowCount) ? ShowCount : (int)(Height / 24) * 2 - 1;
            }
            else if (width >= 542 && width < 720)
            {
                ColumnNum = 3;
                CountPanelHeight = 65;
                // From three columns up, the main panel spans the full width, and item panels
                // switch to a single 25-high line.
                MainWrapPanelWidth = width;
                MainWrapPanelHight = 25;
                WrapPanelWidth = 250;
                WrapPanelHight = 25;
                VisCount = ((int)(Height / 24) * 3 == ShowCount) ? ShowCount : (int)(Height / 24) * 3 - 1;
            }
            else if (width >= 720 && width < 898)
            {
                ColumnNum = 4;
                CountPanelHeight = 65;
                MainWrapPanelWidth = width;
                MainWrapPanelHight = 25;
                WrapPanelWidth = 250;
                WrapPanelHight = 25;
                VisCount = ((int)(Height / 24) * 4 == ShowCount) ? ShowCount : (int)(Height / 24) * 4 - 1;
            }
            else if (width >= 898 && width < 1076)
            {
                ColumnNum = 5;
                CountPanelHeight = 65;
                MainWrapPanelWidth = width;
                MainWrapPanelHight = 25;
                WrapPanelWidth = 250;
                WrapPanelHight = 25;
                VisCount = ((int)(Height / 24) * 5 == ShowCount) ? ShowCount : (int)(Height / 24) * 5 - 1;
            }
            else
            {
                ColumnNum = 6;
                CountPanelHeight = 65;
                MainWrapPanelWidth = width;
                MainWrapPanelHight = 25;
                WrapPanelWidth = 250;
                WrapPanelHight = 25;
                VisCount = ((int)(Height / 24) * 6 == ShowCount) ? ShowCount : (int)(Height / 24) * 6 - 1;
            }
            // j counts the entries placed inline so far and is compared against VisCount slots.
            int j = 0;
            for (int i = 0; i < ListAssetViewModel.Count; i++)
            {
                var refmodel = ListAssetViewModel[i];
                // Subtracts an 8-unit gap before, between and after the columns, then divides the
                // rest by the column count. Width 400 with two columns gives (400 - 24) / 2 = 188.
                refmodel.DockPanelWidth = (width - 8 * (ColumnNum + 1)) / ColumnNum;

                // While slots remain, entries that are already visible keep their place and use
                // one slot.
                if (j <= VisCount - 1 && refmodel.ItemVis == Visibility.Visible)
                {
                    j++;
                }
                else if (j <= VisCount - 1 && refmodel.ItemVis == Visibility.Collapsed)
                {
                    // A collapsed entry flagged ShowPop is brought back inline while slots remain.
                    // A collapsed entry without ShowPop stays hidden and uses no slot.
                    if (refmodel.ShowPop == Visibility.Visible)
                    {
                        refmodel.ItemVis = Visibility.Visible;
                        refmodel.ShowPop = Visibility.Collapsed;
                        j++;
                    }
                }
                else if (j > VisCount - 1 && refmodel.ItemVis == Visibility.Visible)
                {
                    // Once the slots are used up, each visible entry is moved to ShowPop.
                    // Collapsed entries past the limit are not touched, and Hidden entries match
                    // none of the branches.
                    refmodel.ItemVis = Visibility.Collapsed;
                    refmodel.ShowPop = Visibility.Visible;
                    j++;
                }
                // This runs after the branches above and overrides their result for special
                // entries. A special entry that was visible has still used up a slot in j, even
                // though ShowCount leaves it out.
                if (refmodel.IsSpecial)
                {
                    // A special entry is shown only when some counted entries did not fit, for
                    // example VisCount 5 against ShowCount 8.
                    if (VisCount < ShowCount)
                    {
                        refmodel.ItemVis = Visibility.Visible;
                    }
                    else
                    {
                        refmodel.ItemVis = Visibility.Collapsed;
                    }

                    // A special entry is never left with ShowPop set.
                    refmodel.ShowPop = Visibility.Collapsed;
                }
            }
        }
    }


    /// <summary>
    /// A single entry in the asset list. ItemVis and ShowPop together decide whether it appears
    /// inline or through ShowPop, and ChangeLayout sets them opposite to each other for the entries
    /// it moves.
    /// </summary>
    public class AssetItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public int ID { get; set; }
        public int Sort { get; set; }

        /// <summary>
        /// Entries start with ShowPop off, so ChangeLayout treats a new entry as inline, or as not
        /// shown at all if ItemVis is Collapsed.
        /// </summary>
        private Visibility _showPop = Visibility.Collapsed;
        public Visibility ShowPop
        {
            get { return _showPop; }
            set
            {
                _showPop = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ShowPop"));
            }
        }

        private string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
            }
        }


        /// <summary>
        /// This setter raises no PropertyChanged, so a new margin assigned after binding is not
        /// picked up by the view.
        /// </summary>
        private Thickness _margin = new Thickness(8, 0, 0, 6);
        public Thickness Margin
        {
            get { return _margin; }
            set
            {
                _margin = value;
            }
        }

        /// <summary>
        /// "--" is displayed until a real Number is assigned.
        /// </summary>
        private string _number = "--";
        public string Number
        {
            get { return _number; }
            set
            {
                _number = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Number"));
            }
        }

        private Brush _numberForeground;

        public Brush NumberForeground
        {
            get { return _numberForeground; }
            set
            {
                _numberForeground = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NumberForeground"));
            }
        }

        public string NumberForegroundKey { get; set; }

        /// <summary>
        /// Left unset, this holds the enum's zero value, Visible, so a new entry counts as inline
        /// until changed.
        /// </summary>
        private Visibility _itemVis;

        public Visibility ItemVis
        {
            get { return _itemVis; }
            set
            {
                _itemVis = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemVis"));
            }
        }

        public bool IsSpecial { get; set; }

        /// <summary>
        /// 170 applies until ChangeLayout overwrites it with the computed per-column width.
        /// </summary>
        private double _dockPanelWidth = 170;
        public double DockPanelWidth
        {
            get { return _dockPanelWidth; }
            set
            {
                _dockPanelWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DockPanelWidth"));
            }
        }


    }



}
