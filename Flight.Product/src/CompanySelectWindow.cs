/*
 * Builds a borderless WPF dialog where the user picks a company and then one of its trading
 * counters, with both lists filtered by the window's CompanyType (Future, Stock or StockOption).
 * The constructor reads the company list from Flight.Base.CompanyCollection and precomputes pinyin
 * keys. In a custom edition it trims that list to the configured company plus the simulation
 * entries. It then builds the layout and fills it with company buttons grouped by category. Typing
 * in the search box rebuilds the buttons. Selecting a company moves one shared counter panel under
 * that company's row and refills it. Enter, a double-click on a counter, or the confirm button
 * raises Confirm with the selected company and counter, then closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Privotec.Sdk;
using Privotec.UI.Controls;

namespace Flight.Product
{
    /// <summary>
    /// Callers construct it and can call Show(companyID, counterID) to preselect a company and
    /// counter. Despite its name, that overload only moves the selection and displays nothing
    /// itself. The result comes through the Confirm event and DialogResult.
    /// </summary>
    public class CompanySelectWindow : Privotec.CompositeControl.TradeWindow
    {
        #region 字段
        private Grid gridMain;
        private StackPanel stackCompany;
        private WrapPanel warpCounter;
        private DockPanel dockPaneltTitle;
        private Label lblSelect;
        private Privotec.UI.Controls.PrivotecIcon iconClose;
        private Border borSearch;
        private Border borderSearch = new Border()
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Height = 400
        };
        private TextBlock tbSearchMessage;
        private ScrollViewer scrollCompany;
        /// <summary>
        /// Company buttons split into rows of at most five, in display order and running across all
        /// category groups. UpOrDown uses it to find the row and column of the current button.
        /// </summary>
        private List<List<Privotec.UI.Controls.CompanyButton>> listCompanyButtons = new List<List<Privotec.UI.Controls.CompanyButton>>();
        private Privotec.UI.Controls.PrivotecIcon iconSerach;
        /// <summary>
        /// The inner TxtMain drives the search: its TextChanged rebuilds the company list and its
        /// key handler shares the window's navigation. MaxLength caps a query at 180 characters.
        /// </summary>
        private Privotec.CompositeControl.Trade.WaterMarkTextBox txtSearch = new Privotec.CompositeControl.Trade.WaterMarkTextBox("Product.LoginBox.Password") { MaxLength = 180 };
        private Button btnConfirm;
        /// <summary>
        /// Every company button in display order, as one flat list. Left, Right, PageUp and
        /// PageDown move by index through it, and Show looks companies up in it.
        /// </summary>
        private CompanyBtnCollection _compBtnCollection = new CompanyBtnCollection();
        /// <summary>
        /// The counter buttons of the currently loaded company, rebuilt by each LoadCounter call.
        /// </summary>
        private CounterBtnCollection _counterBtnCollection = new CounterBtnCollection();

        /// <summary>
        /// Set only in OnCompanySelected and passed out through Confirm. It stays null until a
        /// company button raises Selected.
        /// </summary>
        private Flight.Base.ICompany _selectedCompany;
        /// <summary>
        /// Set only in OnCounterSelected and passed out through Confirm alongside _selectedCompany.
        /// </summary>
        private Flight.Base.Counter _selectedCounter;
        private bool _isSpecialCommpany = false;
        private bool _isMultiAccount = false;

        /// <summary>
        /// Chooses which counters count, both when deciding which companies to list
        /// (GetShowCompanys) and when deciding which counter buttons to build (LoadCounter).
        /// </summary>
        private CompanyType _companyType;


        /// <summary>
        /// <期货公司ID, 公司名称全拼>
        /// </summary>
        private Dictionary<string, string> dicPY = new Dictionary<string, string>();
        /// <summary>
        /// <期货公司ID, 公司名称拼音首字母>
        /// </summary>
        private Dictionary<string, string> dicFirstPY = new Dictionary<string, string>();
        #endregion

        #region 事件
        /// <summary>
        /// Raised by BtnConfirm_Click before DialogResult is set. Either argument may be null if no
        /// Selected event has fired yet.
        /// </summary>
        public event Action<Flight.Base.ICompany, Flight.Base.Counter> Confirm;

        #endregion

        public CompanySelectWindow(bool isMultiAccount = false, CompanyType companyType = CompanyType.Future) : base(false)
        {
            _companyType = companyType;
            _isMultiAccount = isMultiAccount;

            HideCaptionBar();
            EnableDragging();

            // Pinyin keys are computed before the custom-edition filter runs, so they cover the
            // full company list.
            InitCompanyPinyin();
            // This removes entries from Flight.Base.CompanyCollection.Companies, so
            // GetShowCompanys and LoadCounter later read the trimmed list.
            FilterForSpecialCommpany();

            // InitControl must run first, because InitCompany writes into stackCompany,
            // btnConfirm, tbSearchMessage and borderSearch, which InitControl creates.
            InitControl();
            InitCompany();

            // The same handler is also attached to the search text box in GetSearchControl, so
            // Enter and the arrow keys work whether the window or the search box has focus.
            PreviewKeyDownAction += HandlePreviewKeyDown;

            Loaded += CompanySelectWidget_Loaded;

            EscCloseWindowEvent += EscCloseWindow_Event;
            SetShowInTaskbar(false);
        }

        #region 初始化

        /// <summary>获取期货公司名称拼音（首次加载）
        /// </summary>
        private void InitCompanyPinyin()
        {
            // Fills dicPY and dicFirstPY once, keyed by company ID. If two companies share an ID,
            // the first one's spelling is kept and later duplicates are skipped.
            foreach (Flight.Base.ICompany item in Flight.Base.CompanyCollection.Companies)
            {
                if (!dicPY.Keys.Contains(item.CompanyID))
                {
                    dicPY.Add(item.CompanyID, Privotec.Util.PinYin.PinYinClass.GetAllSpell(item.CompanyName));
                }
                if (!dicFirstPY.Keys.Contains(item.CompanyID))
                {
                    dicFirstPY.Add(item.CompanyID, Privotec.Util.PinYin.PinYinClass.GetFirstSpell(item.CompanyName));
                }
            }
        }

        /// <summary>
        /// Builds the 200×30 search row: a search icon followed by the watermark text box, inside a
        /// border whose brush switches between C3 and L4 as the mouse enters and leaves.
        /// </summary>
        private Border GetSearchControl()
        {
            Border border = new Border()
            {
                Width = 200,
                Height = 30,
                Margin = new Thickness(24, 0, 0, 0),
                BorderThickness = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            border.MouseEnter += (sender, e) =>
            {
                (sender as Border).SetBorderBrushKey(Privotec.UI.BrushKeys.L4);
            };
            border.MouseLeave += (sender, e) =>
            {
                (sender as Border).SetBorderBrushKey(Privotec.UI.BrushKeys.C3);
            };
            border.SetBorderBrushKey(Privotec.UI.BrushKeys.C3);

            StackPanel stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal

            };

            iconSerach = new Privotec.UI.Controls.PrivotecIcon("GeometryGroup.SerachNew")
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 0, 0),
                SizePattern = Privotec.UI.Controls.IconSizePattern.small,
            };
            // Clicking the icon reruns the search with the current text. Typing already does this
            // through TxtMain_TextChanged.
            iconSerach.MouseDown += IconSerach_MouseDown;

            txtSearch.SetMarkContent("搜索期货公司");
            // Every change to the text rebuilds the whole company list, so the filter follows each
            // keystroke.
            txtSearch.TxtMain.TextChanged += TxtMain_TextChanged;
            txtSearch.TxtMain.PreviewKeyDownAction += HandlePreviewKeyDown;

            txtSearch.VerticalAlignment = VerticalAlignment.Center;
            txtSearch.VerticalContentAlignment = VerticalAlignment.Center;
            border.Child = stack;
            stack.Children.Add(iconSerach);
            stack.Children.Add(txtSearch);
            return border;
        }

        /// <summary>
        /// Fixes the window at 480×390 and lays out four rows: title bar, search box, scrolling
        /// company area and confirm button bar.
        /// </summary>
        private void InitControl()
        {
            Height = 390;
            Width = 480;
            SetBackgroundKey(Privotec.UI.BrushKeys.F5);

            gridMain = new Grid();
            Content = gridMain;
            // The first two rows are fixed at 30 and 62. The last two share what is left in a
            // 238:60 ratio. If the grid gets the full 390, the remaining 298 splits into exactly
            // 238 and 60.
            gridMain.AddRows(new GridLength(30), new GridLength(62), new GridLength(238, GridUnitType.Star), new GridLength(60, GridUnitType.Star));

            #region 内容

            this.stackCompany = new StackPanel() { Orientation = Orientation.Vertical, Name = "stackCompany" };
            // Pressing Enter inside the company area reruns the search with the current text.
            this.stackCompany.KeyDown += StackCompany_KeyDown;
            // One counter panel, 444 wide, is reused for every company. OnCompanySelected moves it
            // under the selected row, and LoadCounter refills it.
            this.warpCounter = new WrapPanel() { Orientation = Orientation.Horizontal, Width = 444, Name = "warpCounter" };
            this.lblSelect = new Label() { Content = "选择期货公司", Padding = new Thickness(12, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center };
            Title = lblSelect.Content.ToString();
            lblSelect.SetFontSizeKey(Privotec.UI.FontKeys.Normal);
            borSearch = GetSearchControl();

            Border borSearching = new Border { BorderThickness = new Thickness(0, 0, 0, 1) };
            borSearching.SetBorderBrushKey(Privotec.UI.BrushKeys.L2);

            #region 标题栏

            dockPaneltTitle = new DockPanel() { Width = 480, Height = 30 };
            dockPaneltTitle.SetBackgroundKey(Privotec.UI.BrushKeys.F3);

            // Holds the "not found" message. InitCompany places it in stackCompany in place of the
            // buttons when a search matches nothing.
            borderSearch = new Border()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            tbSearchMessage = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 100, 0, 0),
            };
            tbSearchMessage.SetForegroundKey(Privotec.UI.BrushKeys.C2);
            borderSearch.Child = tbSearchMessage;

            iconClose = new Privotec.UI.Controls.PrivotecIcon("GeometryGroup.TradeLoginClose", Privotec.UI.BrushKeys.C2, Privotec.UI.BrushKeys.C4)
            {

                Margin = new Thickness(0, 0, 10, 0),
                SizePattern = Privotec.UI.Controls.IconSizePattern.small,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            iconClose.MouseDown += IconClose_MouseDown;

            dockPaneltTitle.AddChild(lblSelect, Dock.Left);
            dockPaneltTitle.AddChild(iconClose, Dock.Right);
            borSearching.Child = dockPaneltTitle;
            #endregion

            scrollCompany = new ScrollViewer()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Margin = new Thickness(24, 0, 0, 0)
            };
            // If the "DiyScrollViewer" resource is missing, the "as Style" cast yields null and
            // the scroll viewer keeps its default look.
            scrollCompany.Style = Application.Current.Resources["DiyScrollViewer"] as Style;
            scrollCompany.SetForegroundKey(Privotec.UI.BrushKeys.Gray3);
            scrollCompany.Content = stackCompany;

            var grid = new Grid() { Margin = new Thickness(0, 0, 20, 0) };
            #region 按钮栏

            //确认
            this.btnConfirm = new Button() { Content = "确 定", Width = 64, Height = 26, HorizontalAlignment = HorizontalAlignment.Right };
            this.btnConfirm.SetValue(FrameworkElement.StyleProperty, Privotec.UI.ResourcesManager.Current.TradeResources["BtnDefault"]);
            this.btnConfirm.Click += BtnConfirm_Click;
            grid.Children.Add(this.btnConfirm);

            #endregion

            gridMain.AddChildFLight(borSearching, 0, 0);
            gridMain.AddChildFLight(borSearch, 0, 1);
            gridMain.AddChildFLight(scrollCompany, 0, 2);
            gridMain.AddChildFLight(grid, 0, 3);
            #endregion
        }

        #endregion

        #region 过滤

        /// <summary>
        /// Returns the filter applied to the list from GetShowCompanys. The "MoNiContest" company
        /// is always excluded. An empty or null query lets every other company through.
        /// </summary>
        private Predicate<Flight.Base.ICompany> GetSelectPredicate(string queryKey)
        {
            return x =>
            {
                if (x.CompanyID.Equals("MoNiContest"))
                    return false;
                if (!string.IsNullOrEmpty(queryKey))
                {
                    try
                    {
                        // The dictionary indexers throw if the ID has no pinyin entry, for example
                        // a company added after the constructor ran. The catch turns that into "no
                        // match".
                        string allPinyin = dicPY[x.CompanyID];//全拼
                        string firstPY = dicFirstPY[x.CompanyID];//拼音首字母
                        // Prefix matching ignores case, on the full spelling first and then on the
                        // initials. For example, a stored value "ABCQH" matches the query "abc",
                        // because "ABCQH" starts with "ABC".
                        if (allPinyin.ToUpper().StartsWith(queryKey.ToUpper()))
                        {
                            return true;
                        }
                        if (firstPY.ToUpper().StartsWith(queryKey.ToUpper()))
                        {
                            return true;
                        }
                        //汉字搜索
                        if (x.CompanyName.Contains(queryKey))
                        {
                            return true;
                        }
                        return false;

                    }
                    catch
                    {
                        return false;
                    }
                }
                return true;
            };
        }
        #endregion

        #region 方法
        /// <summary>
        /// Keeps a company if at least one of its counters suits the window type. A company with
        /// both stock and futures counters can therefore appear in more than one kind of window.
        /// Future (the default) accepts any counter that is neither a stock nor a stock-option
        /// counter.
        /// </summary>
        private List<Flight.Base.ICompany> GetShowCompanys()
        {
            List<Flight.Base.ICompany> companys = new List<Flight.Base.ICompany>();

            if (_companyType == CompanyType.StockOption)
            {
                Flight.Base.CompanyCollection.Companies.ForEach(o =>
                {
                    if (o.CounterList.Exists(r => Flight.Base.CompanyCollection.IsStockOptionCounter(r)))
                    {
                        companys.Add(o);
                    }
                });
            }
            else if (_companyType == CompanyType.Stock)
            {
                Flight.Base.CompanyCollection.Companies.ForEach(o =>
                {
                    if (o.CounterList.Exists(r => Flight.Base.CompanyCollection.IsStockCounter(r)))
                    {
                        companys.Add(o);
                    }
                });
            }
            else
            {
                Flight.Base.CompanyCollection.Companies.ForEach(o =>
                {
                    if (o.CounterList.Exists(r => !Flight.Base.CompanyCollection.IsStockOptionCounter(r) && !Flight.Base.CompanyCollection.IsStockCounter(r)))
                    {
                        companys.Add(o);
                    }
                });
            }
            return companys;
        }
        //加载期货公司
        private void InitCompany(string queryKey = "")
        {
            // Resets the row list, the visual tree and the flat button list together. Keyboard
            // navigation indexes into the two lists and assumes they describe the same buttons.
            this.listCompanyButtons.Clear();
            this.stackCompany.Children.Clear();
            _compBtnCollection.CompanyBtns.Clear();

            // Sorting by name before grouping matters because GroupBy keeps the source order
            // inside each group. The result is category groups ordered by key, with names sorted
            // within each group.
            var iEnumerable = GetShowCompanys()
                .FindAll(GetSelectPredicate(queryKey))
                .OrderBy(r => r.CompanyName) //排序 为了按照中文拼音排序                
                .GroupBy(r => r.Category)
                .OrderBy(r => r.Key);

            // With no match, the confirm button is disabled (which also blocks Enter) and the
            // message is shown. The flat button list stays empty, so no button is selected.
            if (iEnumerable == null || iEnumerable.Count() == 0)
            {
                SetShowStatus(false);
                tbSearchMessage.Text = "对不起,未找到该期货公司";
                this.stackCompany.Children.Add(this.borderSearch);
                return;
            }
            SetShowStatus(true);
            // Each category becomes a row: a narrow label showing the group key, then a vertical
            // stack of wrap panels, each holding up to five company buttons.
            foreach (IGrouping<string, Flight.Base.ICompany> group in iEnumerable)
            {
                StackPanel itemStackParent = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 8)
                };

                Label lblGroup = new Label
                {
                    Content = group.Key,
                    Margin = new Thickness(0, 3, 12, 0),
                    Width = 14,
                    Height = 16,
                    FontSize = 13,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };

                itemStackParent.Children.Add(lblGroup);

                StackPanel itemStack = new StackPanel { Orientation = Orientation.Vertical };

                WrapPanel itemWrap = new WrapPanel { Orientation = Orientation.Horizontal };

                int i = 0;
                var list = new List<Privotec.UI.Controls.CompanyButton>();
                foreach (var item in group)
                {
                    // Starts a new row after every fifth button. For 12 companies in a group, i
                    // reaches 5 at the 6th and at the 11th company, giving rows of 5, 5 and 2. The
                    // last row is added after the loop.
                    if (i == 5)
                    {
                        this.listCompanyButtons.Add(list);
                        list = new List<Privotec.UI.Controls.CompanyButton>();
                        itemStack.Children.Add(itemWrap);
                        itemWrap = new WrapPanel { Orientation = Orientation.Horizontal };
                        i = 0;
                    }
                    Border border = new Border()
                    {
                        Width = 84

                    };
                    // Names longer than five characters are set at size 12 instead of 13. Longer
                    // text is cut with an ellipsis, and OnCompanyMouseEnter then supplies a
                    // tooltip.
                    TextBlock text = new TextBlock { Text = item.CompanyName, FontSize = item.CompanyName.Length > 5 ? 12 : 13, TextTrimming = TextTrimming.CharacterEllipsis };
                    Privotec.UI.Controls.CompanyButton button = new Privotec.UI.Controls.CompanyButton
                    {
                        Content = text,
                        Margin = new Thickness(0, 0, 0, 8),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Tag = item,
                        Padding = new Thickness(6, 3, 6, 3),
                        Height = 25
                    };
                    button.SetForegroundKey(Privotec.UI.BrushKeys.C2);

                    //按钮加入当前行
                    list.Add(button);
                    border.Child = button;
                    // Buttons enter the flat list in display order, so a flat index step follows
                    // the same left-to-right, top-to-bottom order as the screen.
                    this._compBtnCollection.CompanyBtns.Add(button);// 将全部按钮加入CompanyBtnCollection中

                    //绑定按钮事件
                    button.Click += OnCompanyClick;
                    button.Selected += OnCompanySelected;
                    button.MouseEnter += OnCompanyMouseEnter;


                    itemWrap.Children.Add(border);

                    i++;
                }
                // Adds the final partial row. This check also keeps an empty row from being added.
                if (list.Count > 0)
                {
                    this.listCompanyButtons.Add(list);
                    itemStack.Children.Add(itemWrap);
                }

                itemStackParent.Children.Add(itemStack);
                this.stackCompany.Children.Add(itemStackParent);
            }

            //初始化用于存储选中的按钮
            if (_compBtnCollection.CompanyBtns.Count > 0)
            {
                _compBtnCollection.Current = _compBtnCollection.CompanyBtns[0];
                _compBtnCollection.CompanyBtns[0].IsSelected = true;
            }
        }

        //加载交易柜台
        private void LoadCounter(string companyID, int counterID = 0)
        {
            if (Flight.Base.CompanyCollection.Companies == null)
            {
                return;
            }
            Flight.Base.ICompany company = Flight.Base.CompanyCollection.Companies.FirstOrDefault(r => r.CompanyID == companyID);
            if (company == null || company.CounterList == null)
                return;
            int index = company.CounterList.FindIndex(x => x.CounterID == counterID);

            this._counterBtnCollection.CounterBtns.Clear();
            warpCounter.Children.Clear();

            // Stock-option windows keep only stock-option counters, stock windows keep only
            // Shanghai/Shenzhen stock counters, and all other windows drop both of those kinds.
            foreach (var item in company.CounterList)
            {
                if (_companyType == CompanyType.StockOption)
                {
                    if (item.CounterType != Flight.Base.CounterType.证券期权柜台)
                        continue;
                }
                else if (_companyType == CompanyType.Stock)
                {
                    if (item.CounterType != Flight.Base.CounterType.沪深股票柜台)
                        continue;
                }
                else
                {
                    if (item.CounterType == Flight.Base.CounterType.证券期权柜台 || item.CounterType == Flight.Base.CounterType.沪深股票柜台)
                        continue;
                }

                Privotec.UI.Controls.CornerButton button = new Privotec.UI.Controls.CornerButton
                {
                    Content = item.CounterName,
                    Height = 23,
                    Margin = new Thickness(0, 0, 16, 8),
                    MaxWidth = 180,
                    Tag = item,
                    FontSize = 12,
                    Padding = new Thickness(6, 0, 6, 0)
                };
                // In multi-account mode, a counter that has a certificate file, or any API entry
                // whose TradeIP starts with "sm", is still shown but cannot be clicked.
                if (_isMultiAccount)
                {
                    if (!string.IsNullOrWhiteSpace(item.CertFile) || (item.ApiInfos != null && item.ApiInfos.Find(x => x.TradeIP.StartsWith("sm")) != null))
                    {
                        button.IsEnabled = false;
                    }
                }
                //绑定按钮事件
                button.Click += OnCounterClick;
                button.Selected += OnCounterSelected;
                button.MouseDoubleClick += OnCounterDoubleClick;

                _counterBtnCollection.CounterBtns.Add(button);

                warpCounter.Children.Add(button);
            }
            // The default counterID of 0 usually matches no counter. FindIndex then gives -1 and
            // the first button is chosen. An index past the end also falls back to 0.
            index = _counterBtnCollection.CounterBtns.FindIndex(o => ((o.Tag as Flight.Base.Counter).CounterID == counterID));
            _counterBtnCollection.SelectedIndex = (index < 0 || index > _counterBtnCollection.CounterBtns.Count - 1) ? 0 : index;
            _counterBtnCollection.Current.IsSelected = true;
        }

        //定制版本只保留本公司及模拟公司
        private void FilterForSpecialCommpany()
        {
            // An empty OEM company ID means a standard edition, and the list is left unchanged.
            string localIniCompanyId = Privotec.Sdk.FuturePro.OemManager.Instance.GetOEMCompanyID();
            if (string.IsNullOrEmpty(localIniCompanyId))
            {
                return;
            }

            Flight.Base.ICompany localCompany = Flight.Base.CompanyCollection.Companies.Find(item => IsCompanyIDMatch(item.CompanyID, localIniCompanyId));
            // The list is trimmed only if the configured company actually exists in it. What
            // remains is that company plus the "MoNiSDK" and "MoNiContest" entries, matched
            // through IsCompanyIDMatch.
            if (localCompany != null)
            {
                Flight.Base.CompanyCollection.Companies.RemoveAll(new Predicate<Flight.Base.ICompany>(item =>
                {
                    return !IsCompanyIDMatch(item.CompanyID, localIniCompanyId)
                    && !IsCompanyIDMatch(item.CompanyID, "MoNiSDK")
                    && !IsCompanyIDMatch(item.CompanyID, "MoNiContest");
                }));

                _isSpecialCommpany = true;
                Privotec.Util.LogHelper.Trade.LogInfo("FilterForSpecialCommpany  移除不为" + localCompany.CompanyID + "的commpany");
            }
        }

        /// <summary>
        /// 判断公司ID是否匹配,如果已new结尾，说明EA用户
        /// </summary>
        /// <param name="leftId"></param>
        /// <param name="rightId"></param>
        /// <returns></returns>
        private bool IsCompanyIDMatch(string leftId, string rightId)
        {
            // IDs match when they are equal, or when one ID starts with the other and the longer
            // one ends in "New". For example, "ABCNew" matches "ABC" in either argument order.
            bool result = false;
            if (leftId == rightId)
            {
                result = true;
            }
            else if (leftId.StartsWith(rightId) && leftId.EndsWith("New"))
            {
                result = true;
            }
            else if (rightId.StartsWith(leftId) && rightId.EndsWith("New"))
            {
                result = true;
            }

            return result;
        }
        #endregion

        #region 弹窗方法
        /// <summary>
        /// companyID为公司ID，counterID为柜台ID
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="counterID"></param>
        public void Show(string companyID = "", int counterID = 0)
        {
            // Looks the company up among the buttons built by the latest InitCompany. An ID that
            // is not shown, including the default empty string, leaves the selection untouched and
            // loads no counters.
            int i = _compBtnCollection.CompanyBtns.FindIndex(x => (x.Tag as Flight.Base.ICompany).CompanyID == companyID);
            if (i == -1)
            {
                return;
            }

            _compBtnCollection.Current.IsSelected = false;

            _compBtnCollection.SelectedIndex = i < 0 ? 0 : i;
            _compBtnCollection.Current.IsSelected = true;

            //加载交易柜台
            LoadCounter(_compBtnCollection.CurrentCompany.CompanyID, counterID);
        }

        /// <summary>
        /// Rebuilds the list for the new text and then calls SetSearchFocus so the search box has
        /// focus and typing can continue.
        /// </summary>
        private void TxtMain_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox t = sender as TextBox;
            InitCompany(t.Text);
            SetSearchFocus();

        }
        #endregion

        /// <summary>
        /// Escape closes the dialog with DialogResult false, and Confirm is not raised.
        /// </summary>
        private void EscCloseWindow_Event(object sender, EventArgs e)
        {
            DialogResult = false;
        }
        #region 按钮单击
        /// <summary>
        /// Clicking the selected button does nothing. Any other click clears the current company's
        /// IsSelected and sets the clicked one's.
        /// </summary>
        private void OnCompanyClick(object sender, RoutedEventArgs args)
        {
            Privotec.UI.Controls.CompanyButton b = sender as Privotec.UI.Controls.CompanyButton;
            if (b.IsSelected)
            {
                return;
            }
            _compBtnCollection.Current.IsSelected = false;
            b.IsSelected = true;
        }

        //公司选中
        private void OnCompanySelected(object sender)
        {
            Privotec.UI.Controls.CompanyButton button = sender as Privotec.UI.Controls.CompanyButton;
            Flight.Base.ICompany c = button.Tag as Flight.Base.ICompany;
            if (c == null)
                return;
            // The clicked button sits in a Border inside a row WrapPanel, which sits in the
            // group's vertical StackPanel. These lookups find that row and that stack.
            StackPanel stack = button.GetNearestParentWithType<StackPanel>();
            WrapPanel warp = button.GetNearestParentWithType<WrapPanel>();
            StackPanel stType = warpCounter.GetNearestParentWithType<StackPanel>();
            // warpCounter is removed from its old parent first, because a WPF element can have
            // only one logical parent and inserting it into a second panel would throw.
            if (stType != null && stType.Children.Contains(warpCounter))
            {
                stType.Children.Remove(warpCounter);
            }
            // Inserting just after the row's wrap panel places the counter buttons directly
            // beneath the selected company's row.
            int index = stack.Children.IndexOf(warp);
            if (index + 1 > stack.Children.Count)
            {
                stack.Children.Insert(stack.Children.Count, warpCounter);
            }
            else
            {
                stack.Children.Insert(index + 1, warpCounter);
            }
            this._selectedCompany = c;
            _compBtnCollection.Current = button;
            // Loads counters with the default counterID, so the first matching counter becomes
            // selected.
            LoadCounter(c.CompanyID);
            // Choosing the contest company also calls CbasCenter.SendCbas with the contest and
            // company-selection labels.
            if (c.CompanyID == "MoNiContest")
            {
                Flight.Sdk.CbasCenter.SendCbas(128, Flight.Sdk.FKeyInput.Default, Flight.Sdk.FMouseInput.Default, "模拟大赛", "期货公司选择");
            }
        }


        //柜台单击
        private void OnCounterClick(object sender, RoutedEventArgs args)
        {
            // Works like OnCompanyClick: re-clicking the selected counter does nothing. Otherwise
            // selection moves from the current counter to the clicked one.
            Privotec.UI.Controls.CornerButton b = sender as Privotec.UI.Controls.CornerButton;
            if (b.IsSelected)
            {
                return;
            }
            _counterBtnCollection.Current.IsSelected = false;
            b.IsSelected = true;
        }
        //柜台选中
        private void OnCounterSelected(object sender)
        {
            Privotec.UI.Controls.CornerButton button = sender as Privotec.UI.Controls.CornerButton;
            if (button == null)
                return;

            Flight.Base.Counter c = button.Tag as Flight.Base.Counter;
            if (c == null)
                return;
            // Records both the button, for later deselection and focus, and its counter, which
            // Confirm passes out.
            _counterBtnCollection.Current = button;
            this._selectedCounter = c;
        }

        private void OnCounterDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click confirms at once. The null arguments are why BtnConfirm_Click checks
            // e before marking it handled.
            this.BtnConfirm_Click(null, null);
        }
        #endregion

        #region 键盘事件
        private void HandlePreviewKeyDown(Flight.Base.HotkeyEnum hotkeyEnum, object obj, KeyEventArgs e)
        {
            // Enter confirms only while the confirm button is enabled, that is, only when the last
            // search found at least one company.
            if (e.Key == Key.Enter && btnConfirm.IsEnabled)
            {
                this.BtnConfirm_Click(null, null);
                e.Handled = true;
            }
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.PageUp || e.Key == Key.PageDown)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        this.UpOrDown(Key.Up);
                        break;
                    case Key.Left:
                        // Left and Right step by one through the flat button list, crossing row
                        // and group boundaries. At either end the index falls outside the range
                        // and the selection stays put.
                        int previousIndex = _compBtnCollection.SelectedIndex - 1;
                        if (previousIndex >= 0 && previousIndex < _compBtnCollection.CompanyBtns.Count)
                        {
                            _compBtnCollection.Current.IsSelected = false;
                            _compBtnCollection.CompanyBtns[previousIndex].IsSelected = true;
                            _compBtnCollection.SelectedIndex = previousIndex;
                            _counterBtnCollection.Current?.Focus();

                        }
                        if (previousIndex == 0)
                            _compBtnCollection.Current?.Focus();
                        break;
                    case Key.Down:
                        this.UpOrDown(Key.Down);
                        break;
                    case Key.Right:
                        int nextIndex = _compBtnCollection.SelectedIndex + 1;
                        if (nextIndex >= 0 && nextIndex < _compBtnCollection.CompanyBtns.Count)
                        {

                            _compBtnCollection.Current.IsSelected = false;
                            _compBtnCollection.CompanyBtns[nextIndex].IsSelected = true;
                            _compBtnCollection.SelectedIndex = nextIndex;
                        }
                        _counterBtnCollection.Current?.Focus();
                        break;
                    // PageUp and PageDown jump to the first or last company shown. Both do nothing
                    // when the list is empty.
                    case Key.PageUp:
                        if (_compBtnCollection.CompanyBtns.Count == 0)
                            break;
                        int home = 0;
                        _compBtnCollection.Current.IsSelected = false;
                        _compBtnCollection.CompanyBtns[home].IsSelected = true;
                        _compBtnCollection.SelectedIndex = home;
                        break;
                    case Key.PageDown:
                        if (_compBtnCollection.CompanyBtns.Count == 0)
                            break;
                        int end = _compBtnCollection.CompanyBtns.Count - 1;
                        _compBtnCollection.Current.IsSelected = false;
                        _compBtnCollection.CompanyBtns[end].IsSelected = true;
                        _compBtnCollection.SelectedIndex = end;
                        break;

                }

                // Marking navigation keys handled keeps the scroll viewer and the text box from
                // also acting on them.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves the selection to the same column in the row above or below, using
        /// listCompanyButtons. Rows run on across category groups, so Down from a group's last row
        /// goes to the next group's first row.
        /// </summary>
        private void UpOrDown(Key key)
        {
            if (listCompanyButtons.Count == 0)
                return;

            int r = 0;
            int c = 0;

            // Scans every row to find the current button's row and column. If it is not found,
            // both stay at 0.
            for (int i = 0; i < listCompanyButtons.Count; i++)
            {
                for (int j = 0; j < listCompanyButtons[i].Count; j++)
                {
                    if (listCompanyButtons[i][j] == _compBtnCollection.Current)
                    {
                        r = i;
                        c = j;
                    }
                }
            }
            //在选择公司状态下，上下键导航期货公司
            if (key == Key.Down)
            {
                // On the last row, Down keeps the selection and only scrolls the list to the
                // bottom.
                if (r == listCompanyButtons.Count - 1)
                {
                    scrollCompany.ScrollToBottom();
                    return;
                }
                // If the target row is shorter, the selection moves to its last button. For
                // example, from column 4 with a next row of 2 buttons, 4 >= 2, so column 1 is
                // chosen.
                if (c >= listCompanyButtons[r + 1].Count)
                {
                    _compBtnCollection.Current.IsSelected = false;
                    _compBtnCollection.Current = listCompanyButtons[r + 1].Last<Privotec.UI.Controls.CompanyButton>();
                    _compBtnCollection.Current.IsSelected = true;
                }
                else
                {
                    _compBtnCollection.Current.IsSelected = false;
                    _compBtnCollection.Current = listCompanyButtons[r + 1][c];
                    _compBtnCollection.Current.IsSelected = true;
                }
            }
            if (key == Key.Up)
            {
                // On the first row, Up keeps the selection and only focuses the current company
                // button.
                if (r == 0)
                {
                    _compBtnCollection.Current?.Focus();
                    return;
                }
                if (c >= listCompanyButtons[r - 1].Count)
                {
                    _compBtnCollection.Current.IsSelected = false;
                    _compBtnCollection.Current = listCompanyButtons[r - 1].Last<Privotec.UI.Controls.CompanyButton>();
                    _compBtnCollection.Current.IsSelected = true;
                }
                else
                {
                    _compBtnCollection.Current.IsSelected = false;
                    _compBtnCollection.Current = listCompanyButtons[r - 1][c];
                    _compBtnCollection.Current.IsSelected = true;
                }
            }
            // After moving, focus goes to the current counter button, if one exists.
            _counterBtnCollection.Current?.Focus();
        }
        #endregion
        #region 顶部按钮事件
        private void IconSerach_MouseDown(object sender, MouseButtonEventArgs e)
        {
            InitCompany(txtSearch.Text);
        }

        private void StackCompany_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                InitCompany(txtSearch.Text);
            }
        }
        #endregion
        #region 按钮事件
        /// <summary>
        /// Raises Confirm with the last company and counter recorded by the Selected handlers, then
        /// closes the dialog with DialogResult true.
        /// </summary>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            Confirm?.Invoke(_selectedCompany, _selectedCounter);
            this.DialogResult = true;
            if (e != null)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// The title bar's close icon closes the dialog with DialogResult false, the same as
        /// Escape.
        /// </summary>
        private void IconClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion

        /// <summary>
        /// Puts the caret in the search box as soon as the window appears, so the user can type a
        /// query immediately.
        /// </summary>
        private void CompanySelectWidget_Loaded(object sender, RoutedEventArgs e)
        {
            SetSearchFocus();
        }

        /// <summary>
        /// 设置搜索框为焦点。
        /// </summary>
        private void SetSearchFocus()
        {
            txtSearch.SetFocus();
        }

        /// <summary>
        /// 设置确定按钮是否可用
        /// </summary>
        /// <param name="isSearchCompany"></param>
        private void SetShowStatus(bool isSearchCompany)
        {
            if (isSearchCompany)
            {
                btnConfirm.IsEnabled = true;
            }
            else
            {
                btnConfirm.IsEnabled = false;
            }
        }

        void OnCompanyMouseEnter(object sender, MouseEventArgs e)
        {
            Button btn = sender as Button;
            var txb = btn.Content as TextBlock;
            // Measuring with unbounded space gives the full, untrimmed text width. If that is
            // larger than the rendered width, the name is cut off, and the tooltip shows it in
            // full. Otherwise the tooltip is cleared.
            txb.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            if (txb.DesiredSize.Width > txb.ActualWidth)
            {
                txb.ToolTip = txb.Text;
            }
            else
            {
                txb.ToolTip = null;
            }
        }
    }
}
