/*
 * Builds a WPF diagnostic page that, on demand, records which methods are registered on delegate
 * fields across a fixed set of loaded assemblies and a few known subscription stores, then lists,
 * deletes, inspects and compares those records. A capture walks each listed assembly's types by
 * reflection, looks for an instance when a type has non-public instance constructors, and reads
 * its delegate fields into a two-level map keyed by type name and field name, with one
 * DelegateInfo per invocation-list entry. Empty entries are pruned, and the remaining total
 * becomes the snapshot's count. Two checked snapshots can be diffed by method name and target
 * hash, with net counts and per-registration rows shown in a new window.
 */
using Flight.Base;
using Flight.Quote;
using Privotec.Api.Quotes;
using Privotec.Core;
using Privotec.Core.Protocols;
using Privotec.CompositeControl;
using Privotec.CompositeControl.Grid;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Label = System.Windows.Controls.Label;
using TextBlock = System.Windows.Controls.TextBlock;
using Image = System.Windows.Controls.Image;
using ProgressBar = System.Windows.Controls.ProgressBar;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// Hosts the toolbar, column titles, snapshot list and note; it raises PropertyChanged only for
    /// the two row-size properties, which the row template binds to with this page as its source.
    /// </summary>
    public class EventMessageToolPage : DockPanel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing list of captured snapshots; the ItemsControl built in InitView uses this
        /// instance as its ItemsSource, and the capture, delete and compare handlers all read or
        /// change it.
        /// </summary>
        private ObservableCollection<EventSnapshot> _itemsCollection = new ObservableCollection<EventSnapshot>();
        /// <summary>
        /// 快照集合
        /// </summary>
        public ObservableCollection<EventSnapshot> ItemsCollection { get => _itemsCollection; set
            {
                _itemsCollection = value;
            } }

        /// <summary>
        /// Row height in pixels for each snapshot line; the template binds to it, so a value set
        /// here reaches every row through PropertyChanged.
        /// </summary>
        private double _dockPanelHeight = 26;
        /// <summary>
        /// 快照dockpanel的高度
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

        /// <summary>
        /// Row width; it starts at 500 and is replaced on each resize, and every row's bound width
        /// follows it.
        /// </summary>
        private double _dockPanelWidth = 500;
        /// <summary>
        /// 快照dockpanel的宽度
        /// </summary>
        public double DockPanelWidth
        {
            get { return _dockPanelWidth; }
            set
            {
                _dockPanelWidth = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DockPanelWidth)));
            }
        }

        /// <summary>
        /// Simple names of the assemblies a capture scans; a loaded assembly is examined only if
        /// its GetName().Name matches one of these exactly, and the same list is printed in the
        /// note below the snapshot list.
        /// </summary>
        private List<string> _dllList = new List<string>()
        {
            "Privotec.Api.Quotes", "Privotec.BusinessModule", "Privotec.CompositeControl", "Privotec.Core",
            "Privotec.Core.DataModule", "Privotec.DataVisualization", "Privotec.DataVisualization.Component",
            "Privotec.Interface", "Privotec.Sdk", "Privotec.UI", "Privotec.Util", "Privotec.Widgets", "Flight.API",
            "Flight.Base", "Flight.BusinessModule", "Flight.Product", "Flight.Quote", "Flight.Sdk.Business", "Flight.Sdk",
            "Flight.TradeCenter", "Product.Base", "Product.FuturePro", "Jalsavan.Sdk",
        };

        public EventMessageToolPage()
        {
            // Builds the whole visual tree and wires the handlers; nothing is captured until the
            // first button is clicked.
            InitView();
        }

        /// <summary>
        /// Assembles the page from top to bottom: a toolbar of four buttons, a row of column
        /// titles, the templated snapshot list and a note, then attaches the click and resize
        /// handlers.
        /// </summary>
        private void InitView()
        {
            #region 头部工具

            // LastChildFill is off so the last button keeps its own width instead of stretching
            // across the remaining toolbar space.
            DockPanel dockPanel = new DockPanel { LastChildFill = false };
            dockPanel.Height = 40;
            Button btnCreate = new Button { Content = "抓取快照" };
            btnCreate.Height = 30;

            Button btnCompare = new Button { Content = "对比快照" };
            btnCompare.Height = 30;

            Button btnDelete = new Button { Content = "删除选中" };
            btnDelete.Height = 30;

            Button btnClear = new Button { Content = "删除所有" };
            btnClear.Height = 30;

            // All four buttons dock left, so they line up in the order they are added below.
            DockPanel.SetDock(btnCreate, Dock.Left);
            DockPanel.SetDock(btnCompare, Dock.Left);
            DockPanel.SetDock(btnDelete, Dock.Left);
            DockPanel.SetDock(btnClear, Dock.Left);

            dockPanel.Children.Add(btnCreate);
            dockPanel.Children.Add(btnCompare);
            dockPanel.Children.Add(btnDelete);
            dockPanel.Children.Add(btnClear);
            #endregion

            #region 描述

            //描述
            DockPanel headline = new DockPanel { LastChildFill = false };
            headline.Height = 30;
            // The column titles are placed only by their left margins; they are not bound to the
            // fixed widths used in the row template.
            TextBlock txtSelect = new TextBlock
            {
                Text = "选择",
                Margin = new Thickness(10, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            TextBlock txtName = new TextBlock
            {
                Text = "名称",
                Margin = new Thickness(60, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            TextBlock txtTime = new TextBlock
            {
                Text = "时间",
                Margin = new Thickness(110, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            TextBlock txtCount = new TextBlock
            {
                Text = "事件注册数量",
                Margin = new Thickness(110, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            TextBlock txtDetail = new TextBlock
            {
                Text = "操作",
                Margin = new Thickness(90, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            DockPanel.SetDock(txtSelect, Dock.Left);
            DockPanel.SetDock(txtName, Dock.Left);
            DockPanel.SetDock(txtTime, Dock.Left);
            DockPanel.SetDock(txtCount, Dock.Left);
            DockPanel.SetDock(txtDetail, Dock.Left);

            headline.Children.Add(txtSelect);
            headline.Children.Add(txtName);
            headline.Children.Add(txtTime);
            headline.Children.Add(txtCount);
            headline.Children.Add(txtDetail);

            headline.SetBackgroundKey(BrushKeys.T1);
            #endregion

            #region 快照容器
            // The list is built from the current ItemsCollection instance, so later Add, Remove
            // and Clear calls on that instance show up through ObservableCollection change
            // notifications.
            var itemsControl = CreateSnapshotControl(ItemsCollection);
            #endregion

            #region 备注

            // The note joins every assembly name with the Chinese enumeration comma, so its text
            // grows with _dllList.
            TextBlock signTxt = new TextBlock()
            {
                Margin = new Thickness(20, 0, 0, 0),
                Height = 40,
                VerticalAlignment = VerticalAlignment.Center,
                Text = "备注：1、委托的搜索范围包括单例中的委托、普通类中的静态委托、图表设置委托字典中的委托、行情订阅的推送任务委托、交易端的行情订阅委托。\r\n2、上面单例和普通类的范围在" + string.Join("、", _dllList) + "中。",
            };

            #endregion

            #region 绑定事件

            // Two children dock top and stack as toolbar then column titles; of the two bottom
            // children the note is docked first, so it sits at the bottom edge with the snapshot
            // list above it.
            this.AddChild(dockPanel, Dock.Top);
            this.AddChild(headline, Dock.Top);
            this.AddChild(signTxt, Dock.Bottom);
            this.AddChild(itemsControl, Dock.Bottom);
            btnCreate.Click += BtnCreat_Click;
            btnCompare.Click += BtnCompare_Click;
            btnDelete.Click += BtnDelete_Click;
            btnClear.Click += BtnDeleteAll_Click;
            // SizeChanged keeps DockPanelWidth tracking the page width; until the first resize,
            // rows use the initial width of 500.
            this.SizeChanged += EventMessageToolPage_SizeChanged;
            #endregion

        }

        /// <summary>
        /// Removes every checked snapshot; with nothing checked the list is unchanged.
        /// </summary>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Matches are gathered first and removed in a second loop, because removing from an
            // ObservableCollection while a foreach is enumerating it throws
            // InvalidOperationException.
            List<EventSnapshot> needDeleteItems = new List<EventSnapshot>();

            foreach (EventSnapshot item in ItemsCollection)
            {
                if (item.IsSelect)
                {
                    needDeleteItems.Add(item);
                }
            }

            foreach (var item in needDeleteItems)
            {
                ItemsCollection.Remove(item);
            }
        }

        /// <summary>
        /// Clears every snapshot regardless of check state; _id is not reset, so the next shown
        /// capture continues the numbering.
        /// </summary>
        private void BtnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            ItemsCollection.Clear();
        }

        private void EventMessageToolPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: a page 810 wide gives rows 800 wide; each set raises PropertyChanged, so
            // every row's bound width updates at once.
            DockPanelWidth = this.ActualWidth - 10;
        }

        /// <summary>
        /// Builds the list with a code-built DataTemplate in which a WrapPanel holds one DockPanel
        /// per snapshot, containing a check box, name, time, delegate count and a details button,
        /// all docked left. Width and height bind to this page, while the other bindings resolve
        /// against each row's EventSnapshot data context.
        /// </summary>
        private ItemsControl CreateSnapshotControl(ObservableCollection<EventSnapshot> itemsCollection)
        {
            ItemsControl itemsControl = new ItemsControl();
            itemsControl.ItemsSource = itemsCollection;
            // The WrapPanel lays rows side by side while they fit; because row width follows the
            // page width, rows usually stack one per line.
            ItemsPanelTemplate tmpTemplate = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            itemsControl.ItemsPanel = tmpTemplate;
            DataTemplate dataTemplate = new DataTemplate();
            FrameworkElementFactory dockFactory = new FrameworkElementFactory(typeof(DockPanel));
            // Source is set to this page because a template's default binding source is the item,
            // and EventSnapshot is not where these sizes live.
            dockFactory.SetBinding(DockPanel.WidthProperty, new System.Windows.Data.Binding(nameof(DockPanelWidth)) { Source = this });
            dockFactory.SetBinding(DockPanel.HeightProperty, new System.Windows.Data.Binding(nameof(DockPanelHeight)) { Source = this });
            // LastChildFill is off so the details button keeps its set width instead of taking the
            // remaining row space.
            dockFactory.SetValue(DockPanel.LastChildFillProperty, false);

            FrameworkElementFactory checkBoxFactory = new FrameworkElementFactory(typeof(CheckBox));
            checkBoxFactory.SetValue(DockPanel.DockProperty, Dock.Left);
            checkBoxFactory.SetValue(CheckBox.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            checkBoxFactory.SetValue(CheckBox.VerticalAlignmentProperty, VerticalAlignment.Center);
            checkBoxFactory.SetValue(CheckBox.MarginProperty, new Thickness(10, 0, 0, 0));
            checkBoxFactory.SetValue(CheckBox.WidthProperty, 20.0);
            // IsChecked binds two-way by default, so ticking a box writes IsSelect on the
            // snapshot, which the delete and compare handlers then read.
            checkBoxFactory.SetValue(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IsSelect"));

            FrameworkElementFactory nameLabel = new FrameworkElementFactory(typeof(TextBlock));
            nameLabel.SetValue(DockPanel.DockProperty, Dock.Left);
            nameLabel.SetValue(Label.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            nameLabel.SetValue(Label.VerticalAlignmentProperty, VerticalAlignment.Center);
            nameLabel.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            nameLabel.SetValue(TextBlock.PaddingProperty, new Thickness(3));
            // Name, time and count each take a fixed 150-pixel column so the values line up across
            // rows.
            nameLabel.SetValue(Label.WidthProperty, 150.0);
            nameLabel.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(EventSnapshot.Name)));
            nameLabel.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataFieldValue);
            nameLabel.SetResourceReference(TextBlock.FontSizeProperty, "FontSize.Normal");

            FrameworkElementFactory timeLabel = new FrameworkElementFactory(typeof(TextBlock));
            timeLabel.SetValue(DockPanel.DockProperty, Dock.Left);
            timeLabel.SetValue(Label.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            timeLabel.SetValue(Label.VerticalAlignmentProperty, VerticalAlignment.Center);
            timeLabel.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            timeLabel.SetValue(TextBlock.PaddingProperty, new Thickness(3));
            timeLabel.SetValue(Label.WidthProperty, 150.0);
            timeLabel.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(EventSnapshot.Time)));
            timeLabel.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataFieldValue);
            timeLabel.SetResourceReference(TextBlock.FontSizeProperty, "FontSize.Normal");

            FrameworkElementFactory delegateCount = new FrameworkElementFactory(typeof(TextBlock));
            delegateCount.SetValue(DockPanel.DockProperty, Dock.Left);
            delegateCount.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            delegateCount.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            delegateCount.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            delegateCount.SetValue(TextBlock.PaddingProperty, new Thickness(3));
            delegateCount.SetValue(TextBlock.WidthProperty, 150.0);
            delegateCount.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(EventSnapshot.DelegateCount)));
            delegateCount.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataFieldValue);
            delegateCount.SetResourceReference(TextBlock.FontSizeProperty, "FontSize.Normal");

            FrameworkElementFactory detailBtn = new FrameworkElementFactory(typeof(Button));
            detailBtn.SetValue(DockPanel.DockProperty, Dock.Left);
            detailBtn.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            detailBtn.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            detailBtn.SetValue(Control.PaddingProperty, new Thickness(3));
            detailBtn.SetValue(TextBlock.WidthProperty, 150.0);
            // TextBlock.WidthProperty and Button.WidthProperty are both
            // FrameworkElement.WidthProperty, so this second value replaces the 150 set above and
            // the button ends up 130 wide.
            detailBtn.SetValue(Button.WidthProperty, 130.0);
            detailBtn.SetValue(Button.HeightProperty, 24.0);
            detailBtn.SetValue(Button.ContentProperty, "查看详情");
            detailBtn.SetResourceReference(Control.ForegroundProperty, BrushKeys.DataFieldValue);
            detailBtn.SetResourceReference(Control.FontSizeProperty, "FontSize.Normal");
            // The handler is attached to every generated button; each button's DataContext is its
            // row's EventSnapshot, which btnDetail_Click reads to find what to show.
            detailBtn.AddHandler(Button.ClickEvent, new RoutedEventHandler(btnDetail_Click));

            dockFactory.AppendChild(checkBoxFactory);
            dockFactory.AppendChild(nameLabel);
            dockFactory.AppendChild(timeLabel);
            dockFactory.AppendChild(delegateCount);
            dockFactory.AppendChild(detailBtn);
            dataTemplate.VisualTree = dockFactory;
            itemsControl.ItemTemplate = dataTemplate;
            itemsControl.SetBackgroundKey(BrushKeys.F1);
            return itemsControl;
        }

        private void BtnCreat_Click(object sender, RoutedEventArgs e)
        {
            // The first call runs the whole scan, including its reflective method and getter
            // calls, and discards the result without consuming an id; only the second call is
            // numbered and added to the list.
            CreateShot(false);
            CreateShot(true);
        }

        /// <summary>
        /// Captures one snapshot in three phases: scan the listed assemblies, add fixed groups for
        /// chart-setting subscriptions, QuoteManager fields and session push jobs, then count
        /// entries and prune empty ones. With isShowShot false the snapshot is named without a
        /// number and is not added.
        /// </summary>
        private void CreateShot(bool isShowShot=true)
        {
            List<string> loadedAss = new List<string>();
            // Outer key is a type's full name or a fixed group label; inner key is a field name or
            // a derived label; each value holds one DelegateInfo per registered method.
            Dictionary<string, Dictionary<string, List<DelegateInfo>>> delegateDic = new Dictionary<string, Dictionary<string, List<DelegateInfo>>>();

            // Only assemblies already loaded into the current AppDomain are visible here, so a
            // listed assembly that is not loaded contributes nothing.
            foreach (Assembly item in AppDomain.CurrentDomain.GetAssemblies())
            {
                var name = item.GetName().Name;
                if (!string.IsNullOrEmpty(name))
                {
                    if (_dllList.Contains(name))
                    {
                        // The try covers one whole assembly: an exception from GetTypes skips it
                        // entirely, while one raised later, for example by an invoked method,
                        // stops that assembly's remaining types but keeps entries already added;
                        // either way an error line is logged and the next assembly is tried.
                        try
                        {
                            Type[] types = item.GetTypes();
                            foreach (Type t in types)
                            {
                                // Enums are skipped, as are types whose FullName is null, such as
                                // generic type parameters.
                                if (!t.IsEnum && t.FullName != null)
                                {
                                    // A type is skipped only when its name contains both '<' and
                                    // '>'; a name containing just one of them passes.
                                    if (!t.Name.Contains(">") || !t.Name.Contains("<"))
                                    {
                                        // Generic types are skipped, since their fields cannot be
                                        // read without concrete type arguments.
                                        if (t.IsGenericType == false)
                                        {
                                            if (!delegateDic.ContainsKey(item.FullName))
                                            {
                                                // An empty inner map is stored under the type's full
                                                // name before scanning, because GetClassEvent
                                                // indexes this key directly and would throw
                                                // KeyNotFoundException without it.
                                                delegateDic[t.FullName.ToString()] = new Dictionary<string, List<DelegateInfo>>();
                                            }
                                            //因为大部分dll里的类都是单例，所有这里需要进行反射获取单例对象，如果不是单例，则直接获取他的静态事件。
                                            object instance = null;
                                            // Any non-public instance constructor marks the type
                                            // as a singleton candidate. Static classes have no
                                            // instance constructors and classes with only public
                                            // ones fail the test, so both go straight to
                                            // GetClassEvent with no instance.
                                            ConstructorInfo[] constructors = t.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
                                            bool isSingle = constructors != null && constructors.Count() > 0;
                                            if (isSingle)
                                            {
                                                bool getInstance = false;
                                                // First pass: public static parameterless methods
                                                // returning exactly this type, excluding property
                                                // accessors, are invoked in turn, and the first
                                                // non-null result is used.
                                                foreach (MethodInfo publicStMethod in t.GetMethods(BindingFlags.Static | BindingFlags.Public))
                                                {
                                                    if (publicStMethod.IsPublic && publicStMethod.IsStatic && t == publicStMethod.ReturnType)
                                                    {
                                                        ParameterInfo[] publicStMethodParameterInfos = publicStMethod.GetParameters();
                                                        if (publicStMethodParameterInfos == null || publicStMethodParameterInfos.Count() <= 0)
                                                        {
                                                            if (!publicStMethod.Name.StartsWith("get_")
                                                                && !publicStMethod.Name.StartsWith("set_"))
                                                            {
                                                                // The target argument is ignored for static methods;
                                                                // the method really runs, so whatever it does
                                                                // happens during a capture.
                                                                instance = publicStMethod.Invoke(t, null);
                                                                if (instance != null)
                                                                {
                                                                    getInstance = true;
                                                                    break;
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                                if (!getInstance)
                                                {
                                                    // Second pass: only public static fields of exactly
                                                    // this type that are not readonly qualify; the
                                                    // Instance flag brings in instance fields, but the
                                                    // IsStatic test drops them.
                                                    foreach (FieldInfo publicStFieldInfo in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance))
                                                    {
                                                        if (publicStFieldInfo.IsPublic && publicStFieldInfo.IsStatic && t == publicStFieldInfo.FieldType && !publicStFieldInfo.IsInitOnly)
                                                        {
                                                            instance = publicStFieldInfo.GetValue(t);
                                                            if (instance != null)
                                                            {
                                                                getInstance = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                if (!getInstance)
                                                {
                                                    // Third pass: public static properties of this type
                                                    // are read through their getters; the loop does not
                                                    // stop at the first match, so a later matching
                                                    // getter is also invoked.
                                                    foreach (PropertyInfo publicStFieldInfo in t.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance))
                                                    {
                                                        if (publicStFieldInfo.PropertyType == t)
                                                        {
                                                            var getMethod = publicStFieldInfo.GetGetMethod();
                                                            if (getMethod != null)
                                                            {
                                                                if (getMethod.IsPublic && getMethod.IsStatic)
                                                                {
                                                                    // The target argument is ignored because the getter
                                                                    // is static.
                                                                    instance = getMethod.Invoke(publicStFieldInfo, null);
                                                                }
                                                                if (instance != null)
                                                                {
                                                                    getInstance = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                if (!getInstance)
                                                {
                                                    // A singleton candidate for which none of the three
                                                    // passes found an instance is skipped entirely,
                                                    // static fields included, leaving its empty inner
                                                    // map to be pruned later.
                                                    continue;
                                                }
                                            }
                                            // For candidates, instance holds the object found; for
                                            // other types instance is null and isSingle is false,
                                            // so only static non-readonly fields are read.
                                            GetClassEvent(t, isSingle, instance, delegateDic);
                                        }
                                    }
                                }
                            }
                            // One success line is logged per assembly after all of its types are
                            // processed.
                            LogHelper.Quote.LogInfo("dll反射成功：" + name);
                        }
                        catch (Exception)
                        {
                            LogHelper.Quote.LogError("dll反射异常：" + name);
                        }
                    }
                }
            }


            //图表设置订阅
            {
                // Reads the static field dicChartConfigEvent by name from ChartConfigManager; if
                // the field is missing or not static, the group stays empty and is pruned in the
                // counting phase.
                Type type = typeof(ChartConfigManager);
                delegateDic["图表设置订阅"] = new Dictionary<string, List<DelegateInfo>>();
                FieldInfo field = type.GetField("dicChartConfigEvent", BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null && field.IsStatic)
                {
                    Dictionary<ChartConfigEunm, List<Action<ChartShowConfig>>> chartConfigEvents = field.GetValue(type) as Dictionary<ChartConfigEunm, List<Action<ChartShowConfig>>>;
                    foreach (var item in chartConfigEvents)
                    {
                        // Each enum key becomes one inner entry whose name is the field name, a
                        // dot and the enum value's ToString text.
                        string pt = $"dicChartConfigEvent.{item.Key.ToString()}";
                        delegateDic["图表设置订阅"][pt] = new List<DelegateInfo>();
                        foreach (Action<ChartShowConfig> ation in item.Value)
                        {
                            // Each action in the list may itself be multicast, so its invocation
                            // list is flattened, and all registrations for one enum value land in
                            // the same list.
                            Delegate[] delegates = ation.GetInvocationList();
                            if (delegates != null)
                            {
                                foreach (Delegate delegateItem in delegates)
                                {
                                    string methodName = delegateItem.Method.DeclaringType == null ? delegateItem.Method.Name : $"{delegateItem.Method.DeclaringType.FullName}.{delegateItem.Method.Name}";
                                    delegateDic["图表设置订阅"][pt].Add(new DelegateInfo()
                                    {
                                        DeclyHash = delegateItem.Target==null?"": delegateItem.Target.GetHashCode().ToString(),
                                        MethodName = methodName,
                                    });
                                }
                            }
                        }
                    }
                }
            }

            //反射行情数据订阅
            {
                // QuoteManager is read with its Instance and isSingle true, so both its static and
                // instance fields are examined; its map is recreated here, replacing any map the
                // assembly scan stored under the same full name.
                Type type = typeof(QuoteManager);
                delegateDic[type.FullName.ToString()] = new Dictionary<string, List<DelegateInfo>>();
                GetClassEvent(type, true, QuoteManager.Instance, delegateDic);
            }

            //行情模块推送订阅
            {
                #region 反射推送中的委托
                IEnumerable<IDataSession> sessions = DataCenter.Current.CurrentAllSessions;
                delegateDic["行情端行情订阅"] = new Dictionary<string, List<DelegateInfo>>();
                // Pushed delegates from the push jobs of every session are merged into this single
                // list, so the snapshot cannot tell which session a registration came from.
                delegateDic["行情端行情订阅"]["Pushed"] = new List<DelegateInfo>();
                foreach (IDataSession item in sessions)
                {
                    List<DataPushJob> pushjobs = item.GetAllPushjobs();
                    if (pushjobs != null)
                    {
                        foreach (DataPushJob pushjob in pushjobs)
                        {
                            // The Pushed field is looked up on each job's runtime type, with any
                            // visibility; jobs whose type has no such field are skipped.
                            FieldInfo pushFieldInfo = pushjob.GetType().GetField("Pushed", BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                            if (pushFieldInfo != null)
                            {
                                // The field's value is the delegate itself, or null;
                                // GetFieldDelegate returns an empty list for null.
                                object instance = pushFieldInfo.GetValue(pushjob);
                                List<DelegateInfo> delegateDinfos = GetFieldDelegate(pushFieldInfo, instance);
                                delegateDic["行情端行情订阅"]["Pushed"].AddRange(delegateDinfos);
                            }
                        }
                    }
                }
                #endregion
            }

            #region 计算委托个数
            // Example: {"T": {"a": [], "b": [x, y]}, "U": {"c": []}} counts 2, drops "a", then
            // drops "U" because it is left with no entries.
            int allEventCount = 0;
            List<string> firstEmptyKey = new List<string>();
            foreach (var dicItem in delegateDic)
            {
                List<string> snedEmptyKey = new List<string>();
                foreach (var subDic in dicItem.Value)
                {
                    if (subDic.Value.Count == 0)
                    {
                        snedEmptyKey.Add(subDic.Key);
                    }
                    else
                    {
                        // Empty lists add nothing to the count, so only fields with at least one
                        // registration contribute.
                        allEventCount += subDic.Value.Count;
                    }
                }
                foreach (var item in snedEmptyKey)
                {
                    dicItem.Value.Remove(item);
                }
                if (dicItem.Value.Count == 0)
                {
                    firstEmptyKey.Add(dicItem.Key);
                }
            }

            // Outer keys are removed after the loop, because removing from a Dictionary while
            // enumerating it throws InvalidOperationException.
            foreach (var item in firstEmptyKey)
            {
                delegateDic.Remove(item);
            }
            #endregion

            //快照
            EventSnapshot eventSnapshot = new EventSnapshot();
            // New snapshots start unchecked, so they do not join an existing delete or compare
            // selection.
            eventSnapshot.IsSelect = false;
            string linastr = "";
            if (isShowShot)
            {
                // An id is consumed only for shown snapshots, so the visible names run SnapShot1,
                // SnapShot2 and so on.
                linastr = GetId().ToString();
            }
            eventSnapshot.Name = "SnapShot" + linastr;
            // This format orders lexicographically in the same order as chronologically, which the
            // compare handler relies on when it picks the newer snapshot with String.Compare.
            eventSnapshot.Time = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
            eventSnapshot.DelegateDic = delegateDic;
            eventSnapshot.DelegateCount = allEventCount;

            if (isShowShot)
            {
                // Only shown snapshots enter the list; the hidden pass's result is dropped once
                // this method returns.
                ItemsCollection.Add(eventSnapshot);
            }
        }

        /// <summary>
        /// Diffs exactly two checked snapshots, treating the one with the later Time string as the
        /// newer, and opens a window with two tabs: one row per field with added, removed and net
        /// counts, and one row per added or removed registration.
        /// </summary>
        private void BtnCompare_Click(object sender, RoutedEventArgs e)
        {
            //两个选中的
            var temSelect = ItemsCollection.Where(x => x.IsSelect);
            //只能选择两个，多了不行
            if (temSelect == null || temSelect.Count() != 2)
            {
                // Any count other than two, including zero, shows a warning and stops without
                // opening a window.
                MessageTipWindowShow.GlobalTipShow("需要选两条才能进行对比！", "GeometryGroup.Warning");
                return;
            }
            var selectList = temSelect.ToList();
            // Example: times 20240101 09:00:00 and 20240101 10:00:00 make the 10:00 snapshot
            // second and the 09:00 one first; with equal times, Compare returns 0, so
            // selectList[0] becomes second and selectList[1] first.
            EventSnapshot secondSelect = String.Compare(selectList[1].Time, selectList[0].Time) > 0 ? selectList[1] : selectList[0];
            EventSnapshot firstSelect = String.Compare(selectList[1].Time, selectList[0].Time) > 0 ? selectList[0] : selectList[1];

            // increase holds registrations present in the newer snapshot beyond the older one;
            // reduce swaps the arguments, so it holds those in the older snapshot that the newer
            // one lacks.
            var increase = GetIncreaseInfo(firstSelect.DelegateDic, secondSelect.DelegateDic);
            var reduce = GetIncreaseInfo(secondSelect.DelegateDic, firstSelect.DelegateDic);
            #region 对比数据
            EventInfoGridControl eventInfoGridControl = new EventInfoGridControl();
            EventInfoGridControl eventDetailInfoGridControl = new EventInfoGridControl();
            DataTable topData = new DataTable();
            topData.Columns.Add($"类型名称");
            topData.Columns.Add($"委托名称");
            topData.Columns.Add($"注册新增量");
            topData.Columns.Add($"注册减少量");
            topData.Columns.Add($"增量");

            DataTable bottomData = new DataTable();
            bottomData.Columns.Add($"类型名称");
            bottomData.Columns.Add($"委托名称");
            bottomData.Columns.Add($"注册方法");
            bottomData.Columns.Add($"声明实例");
            bottomData.Columns.Add($"数量变化");

            foreach (var increaseItem in increase)
            {
                foreach (var secItem in increaseItem.Value)
                {
                    var topRow = topData.NewRow();
                    // Example: 3 added and 1 removed for the same type and field gives added 3,
                    // removed 1 and net 2; with no reduce entry for that pair, removed is 0.
                    var reduceCount = reduce.ContainsKey(increaseItem.Key) && reduce[increaseItem.Key].ContainsKey(secItem.Key) ? reduce[increaseItem.Key][secItem.Key].Count : 0;
                    int netIncrease = secItem.Value.Count - reduceCount;
                    topRow[$"类型名称"] = increaseItem.Key;
                    topRow[$"委托名称"] = secItem.Key;
                    topRow[$"注册新增量"] = secItem.Value.Count;
                    topRow[$"注册减少量"] = reduceCount;
                    topRow[$"增量"] = netIncrease;

                    topData.Rows.Add(topRow);

                    foreach (var methodItem in secItem.Value)
                    {
                        var bottomRow = bottomData.NewRow();

                        bottomRow[$"类型名称"] = increaseItem.Key;
                        bottomRow[$"委托名称"] = secItem.Key;
                        bottomRow[$"注册方法"] = methodItem.MethodName;
                        bottomRow[$"声明实例"] = methodItem.DeclyHash;
                        // Each added registration gets its own row marked +1, so a method
                        // registered twice more shows two rows.
                        bottomRow[$"数量变化"] = 1;

                        bottomData.Rows.Add(bottomRow);
                    }
                    // Removals for a pair that also has additions are listed here, right after
                    // that pair's additions, with -1 per row.
                    if (reduce.ContainsKey(increaseItem.Key) && reduce[increaseItem.Key].ContainsKey(secItem.Key))
                    {
                        foreach (var methodItem in reduce[increaseItem.Key][secItem.Key])
                        {
                            var bottomRow = bottomData.NewRow();
                            bottomRow[$"类型名称"] = increaseItem.Key;
                            bottomRow[$"委托名称"] = secItem.Key;
                            bottomRow[$"注册方法"] = methodItem.MethodName;
                            bottomRow[$"声明实例"] = methodItem.DeclyHash;
                            bottomRow[$"数量变化"] = -1;

                            bottomData.Rows.Add(bottomRow);
                        }
                    }

                }
            }

            // Second loop: covers pairs that only lost registrations, which the first loop never
            // reached.
            foreach (var reduceItem in reduce)
            {
                foreach (var secItem in reduceItem.Value)
                {
                    // Pairs also present in increase were already written out by the first loop,
                    // so they are skipped to avoid duplicate rows.
                    if (!increase.ContainsKey(reduceItem.Key) || !increase[reduceItem.Key].ContainsKey(secItem.Key))
                    {
                        var topRow = topData.NewRow();
                        topRow[$"类型名称"] = reduceItem.Key;
                        topRow[$"委托名称"] = secItem.Key;
                        topRow[$"注册新增量"] = 0;
                        topRow[$"注册减少量"] = secItem.Value.Count;
                        // With nothing added, the net change is simply minus the removed count.
                        topRow[$"增量"] = 0 - secItem.Value.Count;

                        topData.Rows.Add(topRow);

                        foreach (var methodItem in secItem.Value)
                        {
                            var bottomRow = bottomData.NewRow();

                            bottomRow[$"类型名称"] = reduceItem.Key;
                            bottomRow[$"委托名称"] = secItem.Key;
                            bottomRow[$"注册方法"] = methodItem.MethodName;
                            bottomRow[$"声明实例"] = methodItem.DeclyHash;
                            bottomRow[$"数量变化"] = -1;

                            bottomData.Rows.Add(bottomRow);
                        }
                    }
                }
            }

            eventInfoGridControl.InitDataGrid(topData);
            eventDetailInfoGridControl.InitDataGrid(bottomData);
            #endregion


            //界面部分
            PrivotecWindow privotecWindow = new PrivotecWindow(false, false);
            // The title names the older snapshot first, joined to the newer one with a tilde.
            privotecWindow.SetTitleContent(new TextBlock() { Text = $"{firstSelect.Name}~{secondSelect.Name}对比结果", VerticalAlignment = VerticalAlignment.Center });
            TabControl tab = new TabControl();
            var numTag = new TabItem()
            {
                Header = "数量变化",
                Content = eventInfoGridControl,
            };
            var detailTag = new TabItem()
            {
                Header = "详细变化",
                Content = eventDetailInfoGridControl,
            };

            tab.Items.Add(numTag);
            tab.Items.Add(detailTag);
            privotecWindow.Content = tab;
            privotecWindow.Show();
        }

        /// <summary>
        /// Returns the registrations in secondDic beyond those in firstDic, counted per MethodName
        /// and DeclyHash pair. Example: second [A@1, A@1, B@2] against first [A@1] gives [A@1,
        /// B@2], and swapping the arguments gives an empty map. Groups or fields missing from
        /// firstDic are copied whole, and empty results are pruned.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<DelegateInfo>>> GetIncreaseInfo(Dictionary<string, Dictionary<string, List<DelegateInfo>>> firstDic, Dictionary<string, Dictionary<string, List<DelegateInfo>>> secondDic)
        {
            Dictionary<string, Dictionary<string, List<DelegateInfo>>> increase = new Dictionary<string, Dictionary<string, List<DelegateInfo>>>();
            foreach (var item in secondDic)
            {
                if (!increase.ContainsKey(item.Key))
                {
                    increase[item.Key] = new Dictionary<string, List<DelegateInfo>>();
                }
                if (firstDic.ContainsKey(item.Key))
                {
                    foreach (var subItem in item.Value)
                    {
                        if (!increase[item.Key].ContainsKey(subItem.Key))
                        {
                            increase[item.Key][subItem.Key] = new List<DelegateInfo>();
                        }
                        if (firstDic[item.Key].ContainsKey(subItem.Key))
                        {
                            // Tracks pairs already handled so a pair appearing several times is
                            // compared once, not once per occurrence, which would add its excess
                            // repeatedly.
                            List<string> puneed = new List<string>();
                            foreach (DelegateInfo delegateInfo in subItem.Value)
                            {
                                if (!puneed.Contains(delegateInfo.MethodName + "-" + delegateInfo.DeclyHash))
                                {
                                    puneed.Add(delegateInfo.MethodName + "-" + delegateInfo.DeclyHash);
                                    var firLi = subItem.Value.FindAll(x => x.MethodName == delegateInfo.MethodName && x.DeclyHash == delegateInfo.DeclyHash);
                                    var secLi = firstDic[item.Key][subItem.Key].FindAll(x => x.MethodName == delegateInfo.MethodName && x.DeclyHash == delegateInfo.DeclyHash);
                                    // Only a positive surplus is added; equal or smaller counts in
                                    // secondDic contribute nothing to this direction.
                                    int count = firLi.Count - secLi.Count;
                                    if (count > 0)
                                    {
                                        for (int i = 0; i < count; i++)
                                        {
                                            increase[item.Key][subItem.Key].Add(delegateInfo);
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            // The field is absent from firstDic, so every registration in it
                            // counts as new.
                            increase[item.Key][subItem.Key].AddRange(subItem.Value);
                        }
                    }
                }
                else
                {
                    // The whole group is absent from firstDic, so all of its fields and
                    // registrations count as new.
                    foreach (var subItem in item.Value)
                    {
                        if (!increase[item.Key].ContainsKey(subItem.Key))
                        {
                            increase[item.Key][subItem.Key] = new List<DelegateInfo>();
                        }
                        increase[item.Key][subItem.Key].AddRange(subItem.Value);
                    }
                }
            }

            // Pruning leaves only non-empty entries, so the compare loops emit rows only for pairs
            // that actually changed.
            ClearEmptyItem(increase);
            return increase;
        }

        /// <summary>
        /// Removes every inner list that is empty, then every outer group left with no entries;
        /// keys are collected first because a Dictionary cannot be changed while it is being
        /// enumerated.
        /// </summary>
        private void ClearEmptyItem(Dictionary<string, Dictionary<string, List<DelegateInfo>>> delegateDic)
        {
            List<string> firKey = new List<string>();
            foreach (var firstItem in delegateDic)
            {
                List<string> secKey = new List<string>();
                foreach (var secItem in firstItem.Value)
                {
                    if (secItem.Value.Count == 0)
                    {
                        secKey.Add(secItem.Key);
                    }
                }
                foreach (var item in secKey)
                {
                    firstItem.Value.Remove(item);

                }
                if (firstItem.Value.Count == 0)
                {
                    firKey.Add(firstItem.Key);
                }
            }

            foreach (var item in firKey)
            {
                delegateDic.Remove(item);
            }
        }

        /// <summary>
        /// Reads every field of the type, at any visibility, and stores one entry per non-null
        /// value under the type's full name; callers must create that outer key first.
        /// </summary>
        private void GetClassEvent(Type type, bool isSingle, object instance, Dictionary<string, Dictionary<string, List<DelegateInfo>>> delegateDic)
        {
           
            foreach (FieldInfo fieldInfo in type.GetFields(
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | BindingFlags.NonPublic))
            {
                object filedInstance = null;
                if (isSingle)
                {
                    // For static fields the target argument is ignored, so passing the Type has no
                    // effect; instance fields are read from the singleton instance.
                    filedInstance = fieldInfo.IsStatic ? fieldInfo.GetValue(type) : fieldInfo.GetValue(instance);
                }
                else
                {
                    // Without an instance only static fields can be read, and readonly ones are
                    // also skipped.
                    if (!fieldInfo.IsStatic||fieldInfo.IsInitOnly)
                    {
                        continue;
                    }
                    filedInstance = fieldInfo.GetValue(type);
                }

                // Null values are skipped; a non-null field that is not a delegate still gets an
                // entry with an empty list, which the pruning later removes.
                if (filedInstance != null)
                {
                    var list = GetFieldDelegate(fieldInfo, filedInstance);
                    string itemName = fieldInfo.Name;
                    // If a name is already a key, the current entry count is appended; with three
                    // entries already present, a repeated "Changed" becomes "Changed3".
                    if (delegateDic[type.FullName.ToString()].ContainsKey(itemName))
                    {
                        itemName += delegateDic[type.FullName.ToString()].Count.ToString();
                    }
                    delegateDic[type.FullName.ToString()][itemName] = list;
                }
            }
        }

        /// <summary>
        /// Turns a delegate-valued field into one DelegateInfo per invocation-list entry, returning
        /// an empty list when the value is null or the field's declared type has no
        /// GetInvocationList method.
        /// </summary>
        private List<DelegateInfo> GetFieldDelegate(FieldInfo fieldInfo, object instance)
        {
            List<DelegateInfo> delegateMethods = new List<DelegateInfo>();
            if (instance == null)
            {
                return delegateMethods;
            }

            // The lookup uses the declared field type: every delegate type inherits a public
            // GetInvocationList from Delegate, while a field declared as object that holds a
            // delegate finds none and yields an empty list.
            MethodInfo methodInfo = fieldInfo.FieldType.GetMethod(nameof(Delegate.GetInvocationList));
            if (methodInfo == null)
            {
                return delegateMethods;
            }

            var invocationList = methodInfo.Invoke(instance, null);
            if (invocationList == null)
            {
                return delegateMethods;
            }

            // Each entry becomes one record, so a method added twice appears twice and the compare
            // counts both.
            foreach (Delegate m in (Delegate[])invocationList)
            {
                string methodName = "";
                if (m.Method != null)
                {
                    // The method name is prefixed with the declaring type's full name when there
                    // is one, which keeps same-named handlers in different classes apart.
                    methodName = m.Method.DeclaringType == null ? m.Method.Name : $"{m.Method.DeclaringType.FullName}.{m.Method.Name}";
                }

                DelegateInfo delegateInfo = new DelegateInfo();
                // An empty hash marks a static method; a non-empty one identifies the target by
                // its GetHashCode, which the compare matches together with the method name.
                delegateInfo.DeclyHash = m.Target == null ? "" : m.Target.GetHashCode().ToString();
                delegateInfo.MethodName = methodName;
                delegateMethods.Add(delegateInfo);
            }

            return delegateMethods;
        }

        /// <summary>
        /// Counter behind the numbered snapshot names; it starts at 0 and is never reset.
        /// </summary>
        private int _id;
        private int GetId()
        {
            // The prefix increment makes the first shown snapshot SnapShot1.
            return ++_id;
        }

        /// <summary>
        /// Opens a window listing every registration in the clicked row's snapshot, one table row
        /// per DelegateInfo; if the DataContext is not an EventSnapshot, nothing happens.
        /// </summary>
        private void btnDetail_Click(object sender, RoutedEventArgs e)
        {
            EventSnapshot eventSnapshot = (sender as Button).DataContext as EventSnapshot;
            if (eventSnapshot != null)
            {
                PrivotecWindow privotecWindow = new PrivotecWindow(false, false);
                privotecWindow.SetTitleContent(new TextBlock() { Text = eventSnapshot.Name, VerticalAlignment = VerticalAlignment.Center });
                EventInfoGridControl eventInfoGridControl = new EventInfoGridControl();
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add($"类型名称");
                dataTable.Columns.Add($"委托名称");
                dataTable.Columns.Add($"注册方法");
                dataTable.Columns.Add($"方法声明实例");
                foreach (var typeItem in eventSnapshot.DelegateDic)
                {
                    foreach (var delegateItem in typeItem.Value)
                    {
                        foreach (DelegateInfo methodItem in delegateItem.Value)
                        {
                            var dataRow = dataTable.NewRow();
                            dataRow[$"类型名称"] = typeItem.Key;
                            dataRow[$"委托名称"] = delegateItem.Key;
                            dataRow[$"注册方法"] = methodItem.MethodName;
                            dataRow[$"方法声明实例"] = methodItem.DeclyHash;
                            dataTable.Rows.Add(dataRow);
                        }
                    }
                }
                eventInfoGridControl.InitDataGrid(dataTable);
                privotecWindow.Content = eventInfoGridControl;

                privotecWindow.Show();
            }
        }


    }
}
