/*
 * Builds a fixed-width notification panel with a title row, an empty-state tip, a two-tab
 * container (message list and settings) and a footer with a settings icon and a feedback link. The
 * constructor assembles the layout and subscribes to three static NotificationManager events.
 * Clicks and tab changes toggle which header and footer parts are visible. Incoming notifications
 * move the matching group to the top of the message list. Dispose detaches the static handlers;
 * until it runs, those events keep a reference to this control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Privotec.CompositeControl.WebIntegration;
using Privotec.Sdk;
using Privotec.Sdk.ModuleModel;
using Privotec.UI;
using Privotec.UI.Controls;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// 通知中心
    /// </summary>
    public class NotificationCenterControl : Border,PageIndex,IDisposable
    {
        #region fields


        /// <summary>
        /// dock布局
        /// </summary>
        private DockPanel MainDock;

        /// <summary>
        /// 切换到消息和设置的切换菜单
        /// </summary>
        private WidgetContainer MiddleContainer;

        /// <summary>
        /// Its text is swapped between the message and settings titles on each tab change, and it
        /// anchors the popup that SaveTip shows.
        /// </summary>
        private Label TitleLab = new Label { Content = "" };

        /// <summary>
        /// Empty-state hint. Its visibility is recomputed from
        /// NotificationManager.Current.HasMessage() in several places and is also forced by the
        /// clear and incoming-notification handlers.
        /// </summary>
        private Label TipLab = new Label { Visibility = Visibility.Collapsed, Margin = new Thickness(15, 0, 0, 0) };

        /// <summary>
        /// Holds one NotificationGroup per row. It is filled once in the constructor; after that,
        /// NotifyIncome only reorders its existing children.
        /// </summary>
        private Grid PageInfosGrid = new Grid();

        private Label SetLab = new Label { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

        private TextBlock LinkBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(0, 4, 15, 0) };

        /// <summary>
        /// 风险提示入口
        /// </summary>
        private DockPanel bottomdoc;

        #endregion

        #region properties

        /// <summary>
        /// Index 0 is the message tab and index 1 is the settings tab, following the order in which
        /// the constructor adds them. Setting it raises the container's SelectionChanged handler
        /// below.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return MiddleContainer.SelectedIndex;
            }
            set
            {
                MiddleContainer.SelectedIndex = value;
            }
        }
        #endregion

        #region constructor

        public NotificationCenterControl()
        {
            //Dock主Dock
            MainDock = new DockPanel { };

            MiddleContainer = new WidgetContainer(false) { HeaderDefualtVisibility = Visibility.Visible };

            // MainDock is still empty here. Children added to it later in the constructor still
            // appear, because the wrapper holds this same MainDock instance.
            this.Child = this.CreateDefaultLayout();

            UiTextExtension.SetUIText(TipLab, "NotificationCenterWidget.NoMessage");
            UiTextExtension.SetUIText(LinkBlock, "NotificationCenterWidget.Link");

            var tipdock = new DockPanel { Margin = new Thickness(15, 0, 0, 20), LastChildFill = false };
            var backLabel = new Label { VerticalContentAlignment = VerticalAlignment.Center, Width = 30 };
            backLabel.Content = new PrivotecIcon("GeometryGroup.NotificationCenterWithNormal");

            Label ClearAllLab = new Label { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 30, 0) };
            UiTextExtension.SetUIText(ClearAllLab, "NotificationCenterWidget.Clear");
            SetItem.InitControl(ClearAllLab);

            var backlab = new Label { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 30, 0) ,Visibility=Visibility.Collapsed};
            backlab.SetResourceReference(Label.ForegroundProperty, BrushKeys.Acknowledge7ActionText);
            UiTextExtension.SetUIText(backlab, "Common.Return");
            SetItem.InitControl(backlab);

            DockPanelExtension.AddChild(tipdock, backLabel, Dock.Left);
            DockPanelExtension.AddChild(tipdock, TitleLab, Dock.Left);
            DockPanelExtension.AddChild(tipdock, backlab, Dock.Right);

            //设置主区域
            //Grid的滚动区域
            var scrollviewer = new ScrollViewer()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
            };

            MiddleContainer.InnerTab.Background = Brushes.Transparent;

            // Builds the group rows from the manager's list as it is at construction time.
            MakeInfosPageContent(PageInfosGrid);
            scrollviewer.Content = PageInfosGrid;
            // The first tab added becomes index 0 (messages). The one added next becomes index 1
            // (settings).
            MiddleContainer.AddWidgetTextHeader(scrollviewer, "NotificationCenterWidget.Message", "消息", System.Windows.Visibility.Visible);

            MiddleContainer.AddWidgetTextHeader(MakeSetPageContent(), "Common.Setting", "设置", Visibility.Visible);



            bottomdoc = new DockPanel { LastChildFill = false, Margin = new Thickness(15, 20, 0, 0) };
            LinkBlock.TextDecorations = TextDecorations.Underline;


            SetLab.Content = new PrivotecIcon("GeometryGroup.SysSetting.Settings");

            DockPanelExtension.AddChild(bottomdoc, SetLab, Dock.Left);
            DockPanelExtension.AddChild(bottomdoc, LinkBlock, Dock.Right);

            // The bottom footer is added before MiddleContainer. With the default LastChildFill,
            // the last child (MiddleContainer) fills whatever space is left between the top rows
            // and the footer.
            DockPanelExtension.AddChild(MainDock, tipdock, Dock.Top);
            DockPanelExtension.AddChild(MainDock, TipLab, Dock.Top);
            DockPanelExtension.AddChild(MainDock, bottomdoc, Dock.Bottom);
            DockPanelExtension.AddChild(MainDock, MiddleContainer, Dock.Top);

            // These are static events, so this instance stays subscribed until Dispose removes the
            // same handlers.
            NotificationManager.NotifyUpdateVisable += OnNotifyUpdateVisible;
            NotificationManager.ClearData += OnClearData;

            SetLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                MiddleContainer.SelectedIndex = 1;
            };
            backlab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                MiddleContainer.SelectedIndex = 0;
            };


            // Index 0 shows the message chrome: the clear label, settings icon, link and message
            // title, with the tip following HasMessage(). Any other index hides those and shows
            // the return label with the settings title.
            this.MiddleContainer.SelectionChanged += (sender, e) =>
            {
                if (MiddleContainer.SelectedIndex == 0)
                {
                    if (NotificationManager.Current.HasMessage())
                    {
                        TipLab.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        TipLab.Visibility = Visibility.Visible;
                    }
                    ClearAllLab.Visibility = Visibility.Visible;
                    backlab.Visibility =Visibility.Collapsed;
                    SetLab.Visibility = Visibility.Visible;
                    LinkBlock.Visibility = Visibility.Visible;
                    UiTextExtension.SetUIText(TitleLab, "NotificationCenterWidget.Title");
                }
                else
                {
                    SetLab.Visibility = Visibility.Collapsed;
                    LinkBlock.Visibility = Visibility.Collapsed;
                    TipLab.Visibility = Visibility.Collapsed;
                    ClearAllLab.Visibility = Visibility.Collapsed;
                    backlab.Visibility = Visibility.Visible;
                    UiTextExtension.SetUIText(TitleLab, "NotificationCenterWidget.TitleSetting");
                }
            };

            this.LinkBlock.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                CefWindowHelper.ShowCommonFeedbackWindow(this.GetOwnerWindow());
            };

            // Each time the control becomes visible it is reset to the message tab, so it always
            // reopens on messages rather than on settings.
            this.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    MiddleContainer.SelectedIndex = 0;
                }
            };
            this.TitleLab.SetForegroundKey(BrushKeys.DataUnchanged);
            NotificationManager.NotifyIncomeFirst += NotifyIncome;

            this.Background = Brushes.Transparent;
            scrollviewer.SetBackgroundKey(BrushKeys.Transparent);
            this.BorderThickness = new Thickness(1);
            this.SetBorderBrushKey(BrushKeys.L2);
            this.Width = 380;
            this.Padding = new Thickness(0, 10, 0, 10);
            this.Focusable = true;
            this.MiddleContainer.Loaded += MiddleContainer_Loaded;
        }

        /// <summary>
        /// A true flag hides the empty-state tip and returns early. A false flag shows it.
        /// </summary>
        private void OnClearData(object sender, bool IsClearAll)
        {
            if (IsClearAll)
            {
                this.TipLab.Visibility = Visibility.Collapsed;

                return;
            }
            this.TipLab.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only the "bottomdoc" path is handled, toggling the footer row. Any other UiPath is
        /// ignored.
        /// </summary>
        private void OnNotifyUpdateVisible(object sender, NotifyUiVisableArgs e)
        {
            var vis = e.Visable ? Visibility.Visible : Visibility.Collapsed;
            if (e.UiPath == "bottomdoc")
            {
                bottomdoc.Visibility = vis;
            }
        }

        /// <summary>
        /// Runs on every Loaded of the container, which can happen more than once if it is re-added
        /// to the visual tree.
        /// </summary>
        private void MiddleContainer_Loaded(object sender, RoutedEventArgs e)
        {
            this.MiddleContainer.HideHeader(false);
        }

        /// <summary>
        /// First adds one Auto-height row per list entry. Then it places each group on consecutive
        /// rows 0, 1, 2… in list order, so entry n sits in row n.
        /// </summary>
        private void MakeInfosPageContent(Grid grid)
        {
            grid.Children.Clear();
            for (int i = 0; i < NotificationManager.Current.ListDataList.Count; i++)
            {
                RowDefinition row = new RowDefinition { Height = GridLength.Auto };
                grid.RowDefinitions.Add(row);
            }

            var rowIndex = 0;
            foreach (var item in NotificationManager.Current.ListDataList)
            {
                NotificationGroup group = new NotificationGroup(item.GropuType);

                group.DataList = item.DataList;
                Grid.SetRow(group, rowIndex);
                grid.Children.Add(group);
                rowIndex++;
            }
            // Sets the initial tip state from the manager instead of waiting for the first tab
            // change.
            if (NotificationManager.Current.HasMessage())
            {
                TipLab.Visibility = Visibility.Collapsed;
            }
            else
            {
                TipLab.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Builds the settings tab. A header row holds two labels docked right; populable is added
        /// first, so it sits rightmost. Below it are a 1-pixel divider and five SetItem rows, each
        /// reporting saves through SaveTip.
        /// </summary>
        private object MakeSetPageContent()
        {
            DockPanel dockPanel = new DockPanel();

            Label label = new Label { Margin = new Thickness(0, 0, 15, 0) };
            UiTextExtension.SetUIText(label, "NotificationCenterWidget.Subscrip");

            Label populable = new Label { Margin = new Thickness(0, 0, 10, 0) };
            UiTextExtension.SetUIText(populable, "NotificationCenterWidget.Popu");

            DockPanel setPanel = new DockPanel { LastChildFill = false, Margin = new Thickness(0, 5, 0, 5) };
            // Dock.Right children stack inward from the right edge in the order they are added.
            DockPanelExtension.AddChild(setPanel, populable, Dock.Right);
            DockPanelExtension.AddChild(setPanel, label, Dock.Right);

            Rectangle rect = new Rectangle { Height = 1, Margin = new Thickness(0, 0, 0, 5) };
            rect.SetResourceReference(Shape.FillProperty, BrushKeys.F1);
            rect.SetResourceReference(Shape.StrokeProperty, BrushKeys.F1);

            DockPanelExtension.AddChild(dockPanel, setPanel, Dock.Top);
            DockPanelExtension.AddChild(dockPanel, rect, Dock.Top);

            DockPanel dockPanel2 = new DockPanel { };
            DockPanelExtension.AddChild(dockPanel2, new SetItem(8, SaveTip), Dock.Top);
            DockPanelExtension.AddChild(dockPanel2, new SetItem(9, SaveTip), Dock.Top);
            DockPanelExtension.AddChild(dockPanel2, new SetItem(11, SaveTip), Dock.Top);
            DockPanelExtension.AddChild(dockPanel2, new SetItem(13, SaveTip), Dock.Top);
            DockPanelExtension.AddChild(dockPanel2, new SetItem(14, SaveTip), Dock.Top);

            DockPanel panel = new DockPanel { Margin = new Thickness(15, 0, 0, 0) };
            DockPanelExtension.AddChild(panel, dockPanel, Dock.Top);
            DockPanelExtension.AddChild(panel, dockPanel2, Dock.Top);
            // As the last child it takes the remaining fill space, so the SetItem rows stay at
            // their natural height.
            DockPanelExtension.AddChild(panel, new Label(), Dock.Top);

            return panel;
        }

        /// <summary>
        /// Moves the group whose GropuType matches the incoming data to row 0 and keeps the others
        /// in their current order. For example, children of types 1, 2, 3 with incoming type 2
        /// become 2, 1, 3 with rows 0, 1, 2. If no type matches, the order is unchanged and no new
        /// group is created.
        /// </summary>
        private void NotifyIncome(object obj, NotifyIncomeArgs e)
        {
            // An incoming notification means there is at least one message, so the empty tip is
            // hidden without calling HasMessage().
            TipLab.Visibility = Visibility.Collapsed;
            
            List<NotificationGroup> list = new List<NotificationGroup>();

            NotificationGroup group = null;

            foreach (var c in PageInfosGrid.Children)
            {
                NotificationGroup ch = c as NotificationGroup;
                int tag = e.data.GropuType;
                if (tag.Equals(ch.GropuType))
                {
                    group = ch;
                    continue;
                }
                list.Add(ch);
            }

            if (group != null)
            {
                list.Insert(0, group);
            }
            int rowIndex = 0;
            foreach (var item in list)
            {
                // Row indices are assigned before re-adding, so each child's Grid.Row already
                // matches its new position.
                Grid.SetRow(item, rowIndex);
                rowIndex++;
            }

            // Clearing detaches every group from the grid. They are then re-added in the new
            // order, so child order and row order agree.
            PageInfosGrid.Children.Clear();


            foreach (var item in list)
            {
                PageInfosGrid.Children.Add(item);
            }
        }
        #endregion

        private void SaveTip(object sender, RoutedEventArgs e)
        {
            // Shows a short "setting saved" popup to the right of the title label after any
            // SetItem save.
            TippBox.Show("Common.SettingSuccess", "", TitleLab, PlacementMode.Right, 1);
        }

        #region public methods

        /// <summary>
        /// Wraps MainDock in a UserControl with the default font settings. The constructor uses it
        /// as this Border's child.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl c = new UserControl();
            c.Content = MainDock;
            c.SetDefaultFontConfig();
            return c;
        }


        /// <summary>
        /// Removes exactly the three static handlers added in the constructor.
        /// </summary>
        public void Dispose()
        {
            NotificationManager.NotifyUpdateVisable -= OnNotifyUpdateVisible;
            NotificationManager.ClearData -= OnClearData;
            NotificationManager.NotifyIncomeFirst -= NotifyIncome;
        }
        #endregion
    }
}
