/*
 * A WPF base panel for trading widgets that keeps the trading view in step with login, trade-lock
 * and account-analysis state by layering masks over it. It also links the chosen account, group
 * and product class with the DiyWidgetContainer that hosts it. The constructor builds the masks
 * and subscribes to the trade-caller, trade-lock and analysis services, and Dispose removes those
 * subscriptions. On Loaded, on visibility changes and when the selector changes, the account
 * selection is pushed to or pulled from the container and shared through LinkageManager. GetConfig
 * and SetConfig save the selection as "kind*json&&&other", and subclasses fill in the "other"
 * part.
 */
using Flight.API;
using Flight.Base;
using Flight.BusinessModule;
using Flight.Product.MultiTrade;
using Flight.Quote;
using Flight.Sdk;
using Jalsavan.Sdk;
using Privotec.BusinessModule;
using Privotec.CompositeControl;
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.Rpc;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using static Privotec.UI.Theme;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product.CustomControls
{
    /// <summary>
    /// Subclasses must assign _accountControl before CreateSelectControl, UpdateUnSupportCover or
    /// Loaded make use of it, and must pass their main grid through SetLockAndUnloginMantle so the
    /// masks appear.
    /// </summary>
    public abstract class TradeCustomControl : Border, IDisposable, INewThemeColorChangedInterface,
        IDiyConfig, IProductClassLinkage, IProductClassSettable, IMultiAccountLinkage, ITradeAccountSettable
    {
        /// <summary>
        /// Mask shown while no trade caller is logged in; its Tag later holds the element it blurs.
        /// </summary>
        private Border borderUnLogined = new Border();
        /// <summary>
        /// Mask shown while the trade-lock service reports a lock; its Tag later holds the element
        /// it blurs.
        /// </summary>
        private Border borderTradeLock = new Border();
        private Border _borderUnSupport = new Border();
        /// <summary>
        /// Account read from saved config, or kept while logged out; it is re-selected after login
        /// and written back by GetConfig while the unlogin mask is visible.
        /// </summary>
        private BrokerAccount _lastSelectAccount;
        /// <summary>
        /// Group counterpart of _lastSelectAccount. When both are set, the group takes priority on
        /// re-selection, but the account takes priority when saving.
        /// </summary>
        private TradeGroup _lastSelectGroup;
        /// <summary>
        /// Set on the first Loaded so that later Loaded events skip re-wiring, and so that
        /// visibility syncing only starts once the control has loaded.
        /// </summary>
        private bool _isLoaded = false;
        private TextBlock _tbUnSupport;
        protected MultiAccountsControl _accountControl;
        protected TableGroupControl _groupControl;
        protected ComboBox _productComb;
        private Border borderAccountAnalyze;
        private ProductClassLinkageParam _productLinkageParam;
        private AccountLinkageParam _accountLinkageParam;
        /// <summary>
        /// Stays true only while SetProductClass assigns the combo value, so code reacting to that
        /// change can tell it came from code.
        /// </summary>
        protected bool IsProgrammaticallySettingProductClass { get; set; }

        /// <summary>
        /// 更新交易面板的登录状态
        /// </summary>
        /// <param name="traderLogined"></param>
        public abstract void RefreshUI(bool traderLogined);

        /// <summary>
        /// 功能的其他控件配置
        /// </summary>
        /// <returns></returns>
        public abstract string GetOtherConfig();

        /// <summary>
        /// Receives the text after the first "&amp;&amp;&amp;" separator from SetConfig, or the
        /// whole config when no separator exists.
        /// </summary>
        public abstract void SetOtherConfig(string config);
        /// <summary>
        /// Stays true except while SetProductClass assigns the combo value.
        /// </summary>
        protected bool IsProductClassLink { get; set; } = true;
        /// <summary>
        /// Checked by AccountControl_SelectorChanged; SetTradeAccount clears it while it applies a
        /// selection, so that selection is not broadcast.
        /// </summary>
        protected bool IsMultiAccountLink { get; set; } = true;
        /// <summary>
        /// Builds all four masks before any service event can touch them. It registers this widget
        /// with LinkageManager and subscribes to the trader, lock and analysis events, and Dispose
        /// undoes each of these.
        /// </summary>
        protected TradeCustomControl()
        {
            // Shares the application resources so that brush and font keys used by the masks
            // resolve inside this control.
            Resources = Application.Current.Resources;
            InitUnLoginedPanel();
            InitUnSupportPanel();
            InitTradeLockPanel();
            InitAccountAnalyzePanel();
            Loaded += OnCustomLoaded;

            IsVisibleChanged += TradeCustomControl_IsVisibleChanged;
            LinkageManager.GetInstance().AddAccountLinkWidget(this);
            ITradeCallerManagerService service = AppService.GetService<ITradeCallerManagerService>();
            service.TraderChanged += Trader_TraderChanged;

            var removeMultiManager = AppService.GetService<ITradeLockManagerService>();
            removeMultiManager.LockTrade += LockTrade;
            removeMultiManager.UnlockTrade += UnLockTrade;

            AccountAnalyzeManager.Instance.IsProcessingChanged += OnProcessingChanged;
        }

        /// <summary>
        /// 创建账户/组合选择的控件
        /// </summary>
        public void CreateSelectControl()
        {
            // Dereferences _accountControl, so it must already exist; the group control starts
            // from its currently selected group.
            _groupControl = new TableGroupControl()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 12, 0)
            };
            _groupControl.InitAccount(_accountControl.SelectedGroup, MultiDataGroupType.Detail);
            // Binding to the dictionary pairs shows the enum description (Key) and makes
            // SelectedValue the ProductClass itself (Value), which SetProductClass and the
            // visibility handler rely on.
            _productComb = new ComboBox
            {
                DisplayMemberPath = "Key",
                SelectedValuePath = "Value",
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 55
            };
            Dictionary<string, ProductClass> productClassTypeDicts = new Dictionary<string, ProductClass>()
            {
                [ProductClass.TianXuan.GetEnumDescription()] = ProductClass.TianXuan,
                [ProductClass.Futures.GetEnumDescription()] = ProductClass.Futures
            };
            _productComb.ItemsSource = productClassTypeDicts;
            // Index 0 selects the first listed entry, TianXuan, and the container is set to match.
            _productComb.SelectedIndex = 0;
            if (GetParentContainer() != null)
            {
                GetParentContainer().ProductClassType = ProductClass.TianXuan;
            }
        }

        /// <summary>
        /// The first Loaded decides which side wins: a selection already stored on the container is
        /// applied to this control; otherwise this control's selection is written to the container.
        /// The container's product class is then set to TianXuan either way.
        /// </summary>
        private void OnCustomLoaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded again when the element is re-added to the tree, which would
            // attach SelectorChanged twice.
            if (_isLoaded)
            {
                return;
            }
            _isLoaded = true;

            if (_accountControl != null)
            {
                _accountControl.SelectorChanged += AccountControl_SelectorChanged;

                DiyWidgetContainer container = GetParentContainer();

                if (container != null)
                {
                    if (container.SelectedTradeAccount != null || !string.IsNullOrEmpty(container.SelectedTradeGroup))
                    {
                        SetTradeAccount(container.SelectedTradeAccount, container.SelectedTradeGroup);
                    }
                    else
                    {
                        container.SetTradeAccount(_accountControl?.SelectedAccount, _accountControl?.SelectedGroup?.GroupID);
                    }
                    // Only reached when _accountControl exists and the container is found.
                    container.SetProductClass(ProductClass.TianXuan);
                }
            }
        }

        /// <summary>
        /// Each time the control becomes visible after loading, it re-reads the container's
        /// account, group and product class and applies any that differ, so panels on hidden tabs
        /// catch up with changes made elsewhere.
        /// </summary>
        private void TradeCustomControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (GetParentContainer() != null && _isLoaded && (bool)e.NewValue)
            {
                ProductClass productClass = GetParentContainer().ProductClassType;
                BrokerAccount brokerAccount = GetParentContainer().SelectedTradeAccount;
                string groupID = GetParentContainer().SelectedTradeGroup;
                // Only the account reference is compared, so a change of group alone with the same
                // account is not re-applied here.
                if (_accountControl != null && brokerAccount != _accountControl.SelectedAccount)
                {
                    SetTradeAccount(brokerAccount, groupID);
                }

                // SelectedValue is the ProductClass from the combo binding, so its ToString parses
                // back to the same enum value before being compared.
                if (_productComb != null && Enum.TryParse(_productComb.SelectedValue.ToString(), out ProductClass oComboProducClass))
                {
                    if (oComboProducClass != productClass)
                    {
                        SetProductClass(productClass);
                    }
                }
            }
        }

        /// <summary>
        /// Expects the layout Parent → TabControl → DiyWidgetContainer, exactly two levels up. It
        /// returns null before the control is placed in that tree, which is why callers fetch it
        /// each time rather than caching it.
        /// </summary>
        protected DiyWidgetContainer GetParentContainer()
        {
            if (Parent is FrameworkElement parentControl && parentControl.Parent is TabControl tabControl &&
                tabControl.Parent is DiyWidgetContainer dc)
            {
                return dc;
            }

            return null;
        }

        /// <summary>
        /// Raised by the account selector. It broadcasts the new group ID (empty when no group) and
        /// account through LinkageManager unless IsMultiAccountLink is off, and always records them
        /// on the container.
        /// </summary>
        private void AccountControl_SelectorChanged(MultiAccountsControl accountControl)
        {
            if (IsMultiAccountLink)
            {
                AccountLinkageParam.TradeGroupID = accountControl.SelectedGroup == null ? string.Empty : accountControl.SelectedGroup.GroupID;
                AccountLinkageParam.BrokerAccount = accountControl.SelectedAccount;
                LinkageManager.GetInstance().NotifyAccountLinkage(AccountLinkageParam);
            }
            DiyWidgetContainer container = GetParentContainer();
            if (container != null)
            {
                container.SelectedTradeGroup = accountControl.SelectedGroup == null ? string.Empty : accountControl.SelectedGroup.GroupID;
                container.SelectedTradeAccount = accountControl.SelectedAccount;
            }
        }

        /// <summary>
        /// 设置交易面板控件的遮罩
        /// </summary>
        /// <param name="gridMain"></param>
        /// <param name="gridUnLogined"></param>
        public void SetLockGridEffect(UIElement gridMain, UIElement gridUnLogined)
        {
            // Applies the starting blur from the masks' current visibility; the listeners added
            // below keep it in step afterwards.
            if (borderUnLogined.Visibility == Visibility.Visible)
            {
                gridMain.Effect = new System.Windows.Media.Effects.BlurEffect { Radius = 10 };
            }
            if (borderTradeLock.Visibility == Visibility.Visible)
            {
                gridUnLogined.Effect = new System.Windows.Media.Effects.BlurEffect { Radius = 10 };
            }
            // The Tag tells the shared handler which element to blur: the lock mask blurs the
            // whole layered grid, and the unlogin mask blurs only the main grid.
            borderTradeLock.Tag = gridUnLogined;
            DependencyPropertyDescriptor dependencyProperty = DependencyPropertyDescriptor.FromProperty(
                UIElement.VisibilityProperty,
                typeof(TradeCustomControl));
            dependencyProperty.AddValueChanged(borderTradeLock, OnBorderTradeLockVisibilityChanged);
            borderUnLogined.Tag = gridMain;
            DependencyPropertyDescriptor dependencyProperty1 = DependencyPropertyDescriptor.FromProperty(
                UIElement.VisibilityProperty,
                typeof(TradeCustomControl));
            dependencyProperty1.AddValueChanged(borderUnLogined, OnBorderUnLoginedVisibilityChanged);
        }

        /// <summary>
        /// Clears the blur on the element stored in the lock mask's Tag when the mask collapses,
        /// and applies a radius-10 blur otherwise; it does nothing if no element was stored.
        /// </summary>
        private void OnBorderTradeLockVisibilityChanged(object sender, EventArgs e)
        {
            Border borderTradeLock = sender as Border;
            UIElement uiEl = borderTradeLock.Tag as UIElement;
            if (uiEl is null)
                return;
            if (borderTradeLock.Visibility == Visibility.Collapsed)
            {
                uiEl.Effect = null;
            }
            else
            {
                uiEl.Effect = new System.Windows.Media.Effects.BlurEffect { Radius = 10 };
            }
        }

        /// <summary>
        /// Same logic as the lock handler, applied to the unlogin mask and its tagged element.
        /// </summary>
        private void OnBorderUnLoginedVisibilityChanged(object sender, EventArgs e)
        {
            Border borderTradeLock = sender as Border;
            UIElement uiEl = borderTradeLock.Tag as UIElement;
            if (uiEl is null)
                return;
            if (borderTradeLock.Visibility == Visibility.Collapsed)
            {
                uiEl.Effect = null;
            }
            else
            {
                uiEl.Effect = new System.Windows.Media.Effects.BlurEffect { Radius = 10 };
            }
        }

        /// <summary>
        /// For product type Juhai the mask holds an empty panel. Otherwise it holds a login button,
        /// which only opens the login window for HeYing, plus a multi-account unlock button that is
        /// added only if accounts existed when the control was built. The mask starts collapsed
        /// when a trade caller is already logged in.
        /// </summary>
        private void InitUnLoginedPanel()
        {
            StackPanel sp = new StackPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            if (ApiController.Instance.ProductType != ProductType.Juhai)
            {

                OkButton loginBtn = new OkButton
                {
                    IsDefault = false,
                    Height = 32,
                    Width = 108,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0, -20, 0, 20),
                    Content = "登录交易账号",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                loginBtn.Click += (object sender, RoutedEventArgs e) =>
                {
                    if (ApiController.Instance.ProductType == ProductType.HeYing)
                    {
                        AppService.GetService<ITradeEntryService>().ShowFuturewMainWindow(StartType.InitUserinfo);
                    }
                };
                sp.Children.Add(loginBtn);
                if (AppService.GetService<ITradeAccountService>().GetAccounts("", null, true).Count > 0)
                {
                    Button btnMultiLogin = new Button
                    {
                        IsDefault = false,
                        Height = 32,
                        Width = 108,
                        Padding = new Thickness(0),
                        Content = "解锁多账户交易",
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    sp.Children.Add(btnMultiLogin);
                    btnMultiLogin.Click += BtnMultiLogin_Click;
                }
            }
            CreateMatte(borderUnLogined, sp, "", BrushKeys.F1);
            borderUnLogined.Child = sp;
            if (AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0)
            {
                borderUnLogined.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs inside VerificationGuest's callback. With no multi-account data it offers a dialog
        /// whose OK opens the account window. Otherwise, when FirstLoginVerification returns true,
        /// it shows MultiLoggingInWindow with the broker accounts of all listed accounts.
        /// </summary>
        private void BtnMultiLogin_Click(object sender, RoutedEventArgs e)
        {
            VerificationHelper.VerificationGuest(() =>
            {
                if (AppService.GetService<ITradeAccountService>().GetAccounts("", null, true).Count == 0)
                {
                    DialogWindowViewModel dialogWindowViewModel =
                            new DialogWindowViewModel
                            {
                                ContentText = "当前账户不存在多账号数据",
                                LeftButtonText = "添加账户"
                            };
                    DialogWindow dialog = new DialogWindow(DialogWindowType.OkCancel, dialogWindowViewModel);
                    dialog.Owner = Application.Current.MainWindow;
                    dialog.ShowDialog();
                    if (dialog.DialogResult == StandardDialogResult.OK)
                    {
                        AppService.GetService<ITradeEntryService>().ShowMultiAccoutWindow();
                    }
                }
                else if (TradeLockHelper.FirstLoginVerification())
                {
                    List<BrokerAccount> brokerAccounts = AppService.GetService<ITradeAccountService>().GetAccounts("", null, true).Select(o => o.BrokerAccount).ToList();
                    // The account list is read again here, so an empty result still stops before
                    // the window opens.
                    if (brokerAccounts == null || brokerAccounts.Count == 0)
                    {
                        return;
                    }
                    var window = new MultiLoggingInWindow(brokerAccounts);
                    window.ShowDialog();
                }
            }); 
        }

        /// <summary>
        /// The lock mask's starting visibility comes from the lock service's IsLock; later changes
        /// arrive through LockTrade and UnLockTrade.
        /// </summary>
        private void InitTradeLockPanel()
        {
            OkButton unlockBtn = new OkButton
            {
                IsDefault = false,
                Height = 32,
                Width = 108,
                Padding = new Thickness(0),
                Content = "解锁交易账户",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            CreateMatte(borderTradeLock, unlockBtn, "", BrushKeys.F1);

            unlockBtn.Click += Button_Click;
            borderTradeLock.Child = unlockBtn;
            if (AppService.GetService<ITradeLockManagerService>().IsLock)
            {
                borderTradeLock.Visibility = Visibility.Visible;
            }
            else
            {
                borderTradeLock.Visibility = Visibility.Collapsed;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            TradeLockHelper.OpenLockWindow();
        }

        protected UIElement GetTradeLockPanel()
        {
            return borderTradeLock;
        }
        protected UIElement GetUnLoginedPanel()
        {
            return borderUnLogined;
        }
        protected UIElement GetUnSupportTradePanel()
        {
            return _borderUnSupport;
        }
        protected void InitAccountAnalyzePanel()
        {
            borderAccountAnalyze = CustomHelper.GetAccountAnalyzeLayout();
        }

        /// <summary>
        /// Builds the layers from bottom to top. The inner grid holds the main grid, the analysis
        /// mask and the unlogin mask; the outer grid holds that inner grid with the lock mask above
        /// it. Locking therefore blurs and covers everything, including the login prompt.
        /// </summary>
        protected Grid SetLockAndUnloginMantle(Grid mainGrid)
        {
            Grid rootGrid = new Grid();
            rootGrid.SetBackgroundKey(BrushKeys.F1);

            //从上往下顺序  主界面，分析数据蒙版，解锁/登录蒙版
            Grid tempGrid = new Grid();
            var unloginLayout = GetUnLoginedPanel();
            tempGrid.Children.Add(mainGrid);
            tempGrid.Children.Add(borderAccountAnalyze);
            tempGrid.Children.Add(unloginLayout);

            rootGrid.Children.Add(tempGrid);
            rootGrid.Children.Add(GetTradeLockPanel());
            SetLockGridEffect(mainGrid, tempGrid);
            return rootGrid;
        }

        /// <summary>
        /// 创建模糊遮罩
        /// </summary>
        /// <param name="border"></param>
        /// <param name="button"></param>
        /// <param name="content"></param>
        /// <param name="brushKey"></param>
        protected void CreateMatte(Border border, UIElement button = null, string content = "", string brushKey = "")
        {
            if (border == null)
            {
                border = new Border();
            }

            var brush = string.IsNullOrEmpty(brushKey)
                 ? SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Blue6, 0.15)
                 : SolidColorBrushes.MakeOpacityBrushKey(brushKey, 0.15);
            border.SetBackgroundKey(brush);
            if (button == null)
            {
                OkButton btn = new OkButton(false);
                btn.Height = 32;
                btn.Content = content;
                btn.HorizontalAlignment = HorizontalAlignment.Center;
                btn.VerticalAlignment = VerticalAlignment.Center;
                btn.IsEnabled = false;
                button = btn;
            }
            border.Child = button;
        }
        /// <summary>
        /// Created collapsed at 0.7 opacity over L1; UpdateUnSupportCover and
        /// UpdateUnSupportVisibility decide when it shows.
        /// </summary>
        private void InitUnSupportPanel()
        {
            _borderUnSupport.Background = SolidColorBrushes.MakeOpacityBrush(BrushKeys.L1, 0.7);
            _borderUnSupport.Visibility = Visibility.Collapsed;
            _tbUnSupport = new TextBlock()
            {
                Text = "当前合约不支持下单",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            _tbUnSupport.SetResourceReference(TextBlock.FontSizeProperty, FontKeys.Bigger);
            _tbUnSupport.SetForegroundKey(BrushKeys.C2);
            _borderUnSupport.Child = _tbUnSupport;
        }

        /// <summary>
        /// Returns an empty Code_F in three cases: the security is null, ordering is forbidden, or
        /// the converted code is bad. In the last two cases it shows the unsupported mask, but only
        /// while a trade caller is logged in. The mask is collapsed first, so a security that is
        /// allowed clears an earlier cover.
        /// </summary>
        public async Task<Code_F> UpdateUnSupportCover(Security security)
        {
            if (security == null)
            {
                return new Code_F("");
            }
            _borderUnSupport.Visibility = Visibility.Collapsed;

            Security? s;
            bool forbidTrade = security.IsForbidFutOrder(out s);
            // The arbitrage check applies only when the selected account has a FutOrder trade
            // caller; a forbidden result from IsForbidFutOrder is kept either way because of the
            // |=.
            if (this._accountControl.SelectedAccount != null && AppService.GetService<ITradeCallerManagerService>().ExistTradeCallers(this._accountControl.SelectedAccount, UseTraderMember.FutOrder))
            {
                //判断账号是否支持套利下单
                forbidTrade |= s.Market.IsArbitrageMarket() && !TradeHelper.SupportArbitrage([this._accountControl.SelectedAccount.GetCounterType()]);
            }
            if (forbidTrade)
            {
                _borderUnSupport.Visibility = AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0 ? Visibility.Visible : Visibility.Collapsed;
                return new Code_F("");
            }
            // Only reached when trading is not forbidden; the converted order code is then
            // validated through Code_F.IsBad.
            var futOrderCode = await FutureHelper.GetFutOrderCode(s!);


            var c = new Code_F(futOrderCode);
            //盘后时段，没有交易权限品种，是在市价郑单框输入信息报错
            if (c.IsBad)
            {
                _borderUnSupport.Visibility = AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0 ? Visibility.Visible : Visibility.Collapsed;
                return new Code_F("");
            }
            return c;
        }

        public void UpdateUnSupportCoverText(string text)
        {
            if (_tbUnSupport != null)
            {
                _tbUnSupport.Text = text;
            }
        }

        public void UpdateUnSupportVisibility(Visibility visibility)
        {
            if (_borderUnSupport != null)
            {
                _borderUnSupport.Visibility = visibility;
            }
        }

        /// <summary>
        /// Decides logged-in from the total caller count, not from the account in the event. For
        /// example, removing one of two callers leaves a count of 1, so the mask stays hidden.
        /// </summary>
        private void Trader_TraderChanged(BrokerAccount account, bool isAdd)
        {
            //可能会在业务逻辑后台线程触发该事件，触发后展示登录状态控件并加载账户实体
            bool hasLogin = AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0;
            Visibility visibility = hasLogin ? Visibility.Collapsed : Visibility.Visible;

            // This handler can run on a background thread, so the mask is read and changed on the
            // UI dispatcher. The count check above is read on the calling thread.
            Dispatcher.InvokeAsync(() =>
            {
                // If the mask already has the target visibility, nothing changes and the last
                // selection is not re-applied.
                if (visibility == borderUnLogined.Visibility)
                {
                    // An unchanged mask state skips SetLastSelectControl, so RefreshUI runs only
                    // on a real switch between logged in and logged out.
                    return;
                }
                // On logout the mask is shown, and SetLastSelectControl returns without doing
                // anything.
                borderUnLogined.Visibility = visibility;

                //登录成功，加载账户实体信息
                SetLastSelectControl(hasLogin);
            });
        }

        //登录多交易面板，设置多控件（特色控件单独重写）最后选择的账户或组合
        private void SetLastSelectControl(bool hasLogin)
        {
            // Runs only after login: RefreshUI is called, then the remembered group or account is
            // re-selected on the dispatcher. The group wins when both are remembered.
            if (!hasLogin)
            {
                return;
            }
            Dispatcher.InvokeAsync(() =>
            {
                RefreshUI(hasLogin);//刷新登录状态

                //只有交易面板默认账户配置中 默认账户下拉的值为 上次自动登录账户中的账户，那么等账户加载完成即可自动登录，设置账户组合显示内容
                if (_accountControl != null)
                {
                    if (_lastSelectGroup != null)
                    {
                        _accountControl.SetSelectGroupOrAccount(_lastSelectGroup, null);
                    }
                    else if (_lastSelectAccount != null)
                    {
                        _accountControl.SetSelectGroupOrAccount(null, _lastSelectAccount);
                    }
                }
            });
        }

        /// <summary>
        /// Lock and unlock can arrive from any thread, so the mask visibility is changed on the
        /// dispatcher; the visibility listeners then update the blur.
        /// </summary>
        private void LockTrade()
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (borderTradeLock.Visibility == Visibility.Collapsed)
                {
                    borderTradeLock.Visibility = Visibility.Visible;
                }
            });
        }
        private void UnLockTrade()
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (borderTradeLock.Visibility == Visibility.Visible)
                {
                    borderTradeLock.Visibility = Visibility.Collapsed;
                }
            });
        }
        //根据检查Security对象是否禁止下单，再根据市场转换为可下单的FutOrderCode
        protected async Task<Code_F> GetCode(Security security)
        {
            if (SecurityHelper.IsForbidFutOrder(security, out Security? s))
            {
                return Code_F.BadValue;
            }

            var futOrderCode = await FutureHelper.GetFutOrderCode(s!);

            return new Code_F(futOrderCode);
        }
        //将成功下单的的Code_F应用到外部Container中，通过外部逻辑广播联动至外部所有订阅
        public void UpdateParentSecurity(Code_F code)
        {
            // Bad codes are ignored, and the container's security is changed only when
            // QuerySupport can map the code to a market and product code and a container exists.
            if (code.IsBad)
                return;//非法Code_F

            DiyWidgetContainer container = GetParentContainer();
            if (QuerySupport.GetJALSAVANMarketCode(code, out string marketCode, out string productCode) && container != null)
            {
                var security = new Security(marketCode, productCode);

                //成功，赋值并广播
                container.SelectedSecurity = security;
                ChartLinkageRangeParam? clpara = container.ChartLinkagePara;
                // The broadcast carries the container's chart linkage range, which may be null.
                LinkageManager.GetInstance().NotifySecurityLinkage(clpara, security);
            }
        }

        #region INewThemeColorChangedInterface接⼝实现，响应皮肤切换

        /// <summary>
        /// After a theme switch the lock and unlogin masks use L1 at 0.7 opacity, the same
        /// background as the unsupported mask, instead of the F1 at 0.15 set when they were
        /// created.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            borderTradeLock.SetBackgroundKey(
                SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.L1, 0.7));
            borderUnLogined.SetBackgroundKey(
                SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.L1, 0.7));
            _borderUnSupport.Background = SolidColorBrushes.MakeOpacityBrush(BrushKeys.L1, 0.7);
        }

        #endregion
        /// <summary>
        /// Output is the account part, then "&amp;&amp;&amp;", then GetOtherConfig. For example, a
        /// selected account gives "TradeAccount*{json}&amp;&amp;&amp;other". The account part is
        /// empty when there is no selector or no multi-account data, or when nothing is selected or
        /// remembered.
        /// </summary>
        public string GetConfig()
        {
            //登录账户/组合配置格式
            string strAccountOrGroup = "";
            if (_accountControl != null)
            {
                if (AppService.GetService<ITradeAccountService>().GetAccounts("", null, true).Count > 0)
                {
                    // While logged out the selector may be empty, so the remembered account or
                    // group is saved in its place so that it survives a restart.
                    if (borderUnLogined.Visibility == Visibility.Visible)
                    {
                        //未登录时，使用内存保存的账户/组合选项
                        if (_lastSelectAccount != null)
                        {
                            strAccountOrGroup += "TradeAccount*" + JsonHelper.SerializeObjectByModel(_lastSelectAccount);
                        }
                        else if (_lastSelectGroup != null)
                        {
                            strAccountOrGroup += "TradeGroup*" + JsonHelper.SerializeObjectByModel(_lastSelectGroup);
                        }
                    }
                    else if (_accountControl.SelectedAccount != null)
                    {
                        // A deep copy is serialized with its Password cleared, so the live
                        // selected account keeps its password and the saved text does not contain
                        // it.
                        BrokerAccount acc = FlightHelpers.DeepCopy(_accountControl.SelectedAccount);
                        acc.Password = string.Empty;

                        strAccountOrGroup += "TradeAccount*" + JsonHelper.SerializeObjectByModel(acc);
                    }
                    else if (_accountControl.SelectedGroup != null)
                    {
                        strAccountOrGroup += "TradeGroup*" + JsonHelper.SerializeObjectByModel(_accountControl.SelectedGroup);
                    }
                }
            }

            //功能的其他控件设置
            string strOtherSets = GetOtherConfig();

            return strAccountOrGroup + "&&&" + strOtherSets;
        }

        /// <summary>
        /// account&&&other
        /// 账户组合信息存在多控件共享情况，不能使用父类提供的虚方法
        /// 产品类型恢复在IProductClassSettable接口调用
        /// </summary>
        /// <param name="config"></param>
        public void SetConfig(string config)
        {
            // A config with no "&&&" goes entirely to SetOtherConfig. Otherwise the first part is
            // read as "kind*json" to restore the remembered account or group, and only the second
            // part goes to SetOtherConfig, so text after a second "&&&" is dropped.
            if (string.IsNullOrWhiteSpace(config))
            {
                return;
            }

            var configItems = config.Split(new string[] { "&&&" }, StringSplitOptions.None);

            if (configItems.Count() == 0)
            {
                return;
            }

            if (configItems.Count() == 1)
            {
                SetOtherConfig(configItems[0]);
                return;
            }

            try
            {
                //账户/组合配置
                string[] items = configItems[0].Split(new string[] { "&&|" }, StringSplitOptions.None);
                // The account part must contain '*'; the text before it picks the type and the
                // text after it is the JSON. An unknown key leaves both remembered values
                // unchanged.
                if (!string.IsNullOrEmpty(items[0]) && items[0].Contains("*"))
                {
                    string sKey = items[0].Split('*')[0];
                    string sValue = items[0].Split('*')[1];

                    if (!string.IsNullOrEmpty(sValue))
                    {
                        if (sKey.Equals("TradeAccount"))
                        {
                            _lastSelectAccount = JsonHelper.DeserializeObjectByString<BrokerAccount>(sValue);
                        }
                        else if (sKey.Equals("TradeGroup"))
                        {
                            _lastSelectGroup = JsonHelper.DeserializeObjectByString<TradeGroup>(sValue);
                        }
                    }
                    bool hasLogin = AppService.GetService<ITradeCallerManagerService>().GetTradeCallersCount() > 0;
                    // If a trader is already logged in, the restored selection is applied at once;
                    // otherwise it waits for Trader_TraderChanged.
                    SetLastSelectControl(hasLogin);
                }
            }
            catch (Exception ex)
            {
                // A parse or deserialization failure is only logged, and the other-config part is
                // still applied below.
                LogHelper.Trade.LogError(ex.ToString());
            }

            //其他控件配置
            SetOtherConfig(configItems[1]);
        }

        /// <summary>
        /// The analysis mask shows only while processing runs in the foreground; background
        /// analysis keeps it collapsed.
        /// </summary>
        private void OnProcessingChanged(bool obj, bool isBackgroundAnalyze)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                borderAccountAnalyze.Visibility = obj && !isBackgroundAnalyze ? Visibility.Visible : Visibility.Collapsed;
            });
        }

        /// <summary>
        /// Created once, but its page, container and group fields are refreshed from the container
        /// on every read, because the container can only be found after the control is rendered
        /// inside it. Until then those fields keep their old or default values.
        /// </summary>
        public ProductClassLinkageParam ProductLinkageParam
        {
            get
            {
                if (_productLinkageParam == null)
                {
                    _productLinkageParam = new ProductClassLinkageParam();
                }

                //同步参数时，因为需要控件添加到DiyWidgetContainer的Content里，所以需要等渲染完成才可以取到
                DiyWidgetContainer container = GetParentContainer();
                if (container != null)
                {
                    _productLinkageParam.DiyPageHashCode = container.DiyPageHashCode;
                    _productLinkageParam.DiyContainerHashCode = container.GetHashCode();
                    _productLinkageParam.DiyGroupName = container.Group;
                }

                return _productLinkageParam;
            }
        }

        /// <summary>
        /// 业务逻辑提供层提供设置UI显示标的类型接口，只在DiyWidgetContainer 的最外层父控件调用
        /// </summary>
        /// <param name="productClass"></param>
        public virtual void SetProductClass(ProductClass productClass)
        {
            // Does nothing before CreateSelectControl has built the combo. A combo already showing
            // ProductClass.All keeps that value, and the finally block still restores both flags.
            if (_productComb == null)
            {
                return;
            }
            IsProductClassLink = false;
            try
            {
                IsProgrammaticallySettingProductClass = true;
                if (_productComb.SelectedValue is ProductClass selectedProductClass &&
                    selectedProductClass == ProductClass.All)
                {
                    return;
                }

                _productComb.SelectedValue = productClass;
            }
            finally
            {
                IsProgrammaticallySettingProductClass = false;
                IsProductClassLink = true;
            }
        }

        /// <summary>
        /// Uses the main broker account's positions and returns the symbol of the first position of
        /// the given class. It returns null when there is no main account, no matching position, or
        /// the symbol is blank.
        /// </summary>
        protected Code_F? GetFirstPositionCode(ProductClass productClass)
        {
            BrokerAccount selectedAccount = AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount();
            if (selectedAccount != null)
            {
                List<PositionInfo> positions = AppService.GetService<ITradeDataCenterService>().GetPositionInfos(selectedAccount);
                PositionInfo position = TradeViewContext.Current.GetFirstPositionOfType(productClass, positions);
                if (position != null && !string.IsNullOrWhiteSpace(position.Symbol))
                {
                    return new Code_F(position.Symbol);
                }
            }
            return null;
        }

        /// <summary>
        /// 将关联到的标的类型，设置到外部DiyWidgetContainer
        /// </summary>
        /// <param name="productClass"></param>
        public void SetContainerProductClass(ProductClass productClass)
        {
            DiyWidgetContainer container = GetParentContainer();
            if (container != null)
            {
                container.ProductClassType = productClass;
            }
        }

        #region 账户多选控件关联
        /// <summary>
        /// 账户联动参数
        /// </summary>
        public AccountLinkageParam AccountLinkageParam
        {
            // Same lazy creation and container refresh as ProductLinkageParam, for the account
            // linkage that AccountControl_SelectorChanged broadcasts.
            get
            {
                if (_accountLinkageParam == null)
                {
                    _accountLinkageParam = new AccountLinkageParam();
                }
                //同步参数时，因为需要控件添加到DiyWidgetContainer的Content里，所以需要等渲染完成才可以取到
                DiyWidgetContainer container = GetParentContainer();
                if (container != null)
                {
                    _accountLinkageParam.DiyPageHashCode = container.DiyPageHashCode;
                    _accountLinkageParam.DiyContainerHashCode = container.GetHashCode();
                    _accountLinkageParam.DiyGroupName = container.Group;
                }
                return _accountLinkageParam;
            }
        }
        /// <summary>
        /// 业务逻辑提供层提供设置交易账户信息
        /// </summary>
        /// <param name="account"></param>
        /// <param name="tradeGroupID"></param>
        public void SetTradeAccount(BrokerAccount account, string tradeGroupID)
        {
            // The group is looked up by ID in the group service; an unknown or empty ID gives a
            // null group, so only the account is passed on. Broadcasting is switched off around
            // the selection so the applied value is not sent back out through linkage.
            TradeGroup group = AppService.GetService<ITradeGroupService>().GetGroups()?.Find(x => x.GroupID == tradeGroupID);
            IsMultiAccountLink = false;
            _accountControl?.SetSelectGroupOrAccount(group, account);
            IsMultiAccountLink = true;
        }

        /// <summary>
        /// 将账户组合设置到折叠组合Container中
        /// </summary>
        /// <param name="account"></param>
        /// <param name="tradeGroupID"></param>
        public void SetContainerAccount(BrokerAccount account, string tradeGroupID)
        {
            DiyWidgetContainer container = GetParentContainer();
            if (container != null)
            {
                container.SelectedTradeAccount = account;
                container.SelectedTradeGroup = tradeGroupID;
            }
        }

        #endregion

        /// <summary>
        /// Also stops the finalizer, since Dispose(bool) has already removed every external
        /// subscription.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes every subscription made in the constructor and SetLockGridEffect, because the
        /// services and LinkageManager would otherwise keep this control alive. Loaded and
        /// IsVisibleChanged are left attached, since those belong to the control itself.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            _accountControl?.Dispose();
            //释放自己对象
            LinkageManager.GetInstance().RemoveAccountLinkWidget(this);

            ITradeCallerManagerService service = AppService.GetService<ITradeCallerManagerService>();
            service.TraderChanged -= Trader_TraderChanged;

            ITradeLockManagerService lockService = AppService.GetService<ITradeLockManagerService>();
            lockService.LockTrade -= LockTrade;
            lockService.UnlockTrade -= UnLockTrade;

            //释放附加的属性，防止内存泄漏
            DependencyPropertyDescriptor dependencyProperty = DependencyPropertyDescriptor.FromProperty(
               UIElement.VisibilityProperty,
               typeof(TradeCustomControl));
            dependencyProperty.RemoveValueChanged(borderTradeLock, OnBorderTradeLockVisibilityChanged);
            DependencyPropertyDescriptor dependencyProperty1 = DependencyPropertyDescriptor.FromProperty(
                UIElement.VisibilityProperty,
                typeof(TradeCustomControl));
            dependencyProperty1.RemoveValueChanged(borderUnLogined, OnBorderUnLoginedVisibilityChanged);

            AccountAnalyzeManager.Instance.IsProcessingChanged -= OnProcessingChanged;
        }
    }
}
