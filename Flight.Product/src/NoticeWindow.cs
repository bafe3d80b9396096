/*
 * Shows a broker account's notices one at a time, with previous and next buttons and an "n/total"
 * page label. The constructor creates the controls, then InitView lays them out, and then InitData
 * loads the notice texts for the account's counter and chooses which notice to show first.
 * _noticeList, _count and _curentIndex are shared by every method. Each change of index calls
 * SetBtnEnable and then FillControl, which shows the notice either as HTML in a WebBrowser (for
 * HTS counters) or as wrapped text in a TextBlock. The two viewers share one grid cell, and only
 * one of them is visible at a time.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.Interface;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Jalsavan.Sdk;

namespace Flight.Product
{
    public class NoticeWindow : TradeWindow
    {
        /// <summary>
        /// Taken from the entry executable's file and turned into the small image at the left of
        /// the title bar.
        /// </summary>
        private System.Drawing.Icon AppIcon { get; }
        private BrokerAccount _brokerAccount;
        private ScrollViewer scroll;
        private ScrollViewer scroll2;
        private Grid mainGrid;
        private Label lblTitle;
        private FlightSystemButton closeButton;

        private TextBlock lblNotice;
        private WebBrowser webBrowser;
        private Button btnLast;
        private Button btnNext;
        private Label lblPage;

        /// <summary>
        /// Holds only the notice contents, in the order the matching broker lists them.
        /// </summary>
        private List<string> _noticeList;
        /// <summary>
        /// After InitData, _count equals _noticeList.Count. _curentIndex is the zero-based index of
        /// the notice on screen and stays 0 when no broker matches.
        /// </summary>
        private int _count = 0;
        private int _curentIndex = 0;

        public NoticeWindow(Window ownerWindow, NoticeInfo noticeInfo, BrokerAccount brokerAccount)
            : base(isMain: false)
        {
            // scroll holds the plain-text view and scroll2 holds the browser view. Both hide their
            // vertical scroll bar.
            this.scroll = new ScrollViewer { VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalScrollBarVisibility = ScrollBarVisibility.Hidden };
            this.scroll2 = new ScrollViewer { VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalScrollBarVisibility = ScrollBarVisibility.Hidden };
            this.mainGrid = new Grid();
            AppIcon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            lblTitle = new Label()
            {
                FontWeight = FontWeights.ExtraBold,
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            closeButton = new FlightSystemButton()
            {
                ButtonType = FlightSystemButtonType.Close,
            };

            this.lblNotice = new TextBlock()
            {
                Width = 490,
                Padding = new Thickness(10, 0, 10, 0),
                VerticalAlignment = VerticalAlignment.Stretch
            };

            this.webBrowser = new WebBrowser()
            {
                Name = "webBrowser"
            };

            btnLast = new Button()
            {
                Content = "上一条",
                Margin = new Thickness(4, 0, 0, 2),
                Height = 24,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center
            };
            btnNext = new Button()
            {
                Content = "下一条",
                Margin = new Thickness(4, 0, 0, 2),
                Height = 24,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center
            };
            lblPage = new Label()
            {
                Margin = new Thickness(2),
                Height = 24,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center
            };

            this._noticeList = new List<string>();

            this._brokerAccount = brokerAccount;

            this.HideCaptionBar();

            //设置窗口属性
            this.SetShowInTaskbar(false);
            // CenterOwner positions the window relative to this Owner, so the owner must be set
            // first.
            this.Owner = ownerWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Width = 500;
            this.Height = 410;
            this.Content = mainGrid;
            this.EnableDragging();

            // InitView must run before InitData, because InitData writes into the label, buttons
            // and viewers that InitView places.
            this.InitView();

            this.InitData(noticeInfo);
        }

        private void InitView()
        {
            // The rows are a 30-pixel title, a content area that takes the rest, and a 30-pixel
            // button bar. The five equal columns let the previous button, next button and page
            // label each take one fifth of the bar.
            this.mainGrid.AddRows(new GridLength(30), new GridLength(1, GridUnitType.Star), new GridLength(30));
            this.mainGrid.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));
            mainGrid.SetBackgroundKey(BrushKeys.F1);

            DockPanel dockPanel = new DockPanel { LastChildFill = false, HorizontalAlignment = HorizontalAlignment.Stretch };

            var image = new Image
            {
                Height = 24,
                Width = 24,
                Margin = new Thickness(4, 3, 8, 3),
                Source = CreateIconImageSource(),
            };
            dockPanel.AddChildFLight(image, Dock.Left);

            lblTitle.Content = "通知";
            dockPanel.AddChildFLight(lblTitle, Dock.Left);

            closeButton.Click += CloseButton_Click;
            dockPanel.AddChildFLight(closeButton, Dock.Right);
            dockPanel.SetBackgroundKey(BrushKeys.F3); 
            mainGrid.AddChildFLight(dockPanel, 0, 0, 5, 1);


            lblNotice.SetForegroundKey(BrushKeys.DataUnchanged);
            lblNotice.TextWrapping = TextWrapping.Wrap;

            scroll.Content = lblNotice;
            scroll2.Content = webBrowser;

            mainGrid.AddChildFLight(scroll, 0, 1, 5, 1);
            // Both viewers occupy row 1 across all five columns. FillControl makes one visible and
            // collapses the other, so they never overlap on screen.
            mainGrid.AddChildFLight(scroll2, 0, 1, 5, 1);

            btnLast.Click += BtnLast_Click;
            btnNext.Click += BtnNext_Click;

            mainGrid.AddChildFLight(btnLast, 0, 2, 1, 1);
            mainGrid.AddChildFLight(btnNext, 1, 2, 1, 1);

            mainGrid.AddChildFLight(lblPage, 2, 2, 1, 1);
        }

        private void InitData(NoticeInfo noticeInfo)
        {
            // Notices are matched by comparing each broker's BrokerName with the counter's
            // CounterName. With no match the list stays empty and the window shows "--/--".
            var counter = CompanyCollection.GetCounter(_brokerAccount);

            // 找到对应的通知列表
            var broker = noticeInfo.BrokerNoticeList.Find(item => item.BrokerName.Equals(counter.CounterName));
            if (broker is not null)
            {
                foreach (var item in broker.NoticeList)
                {
                    this._noticeList.Add(item.Content);
                }
                _count = this._noticeList.Count;
                // Notice dates are compared as yyyyMMdd strings against today's date. If none
                // matches, FindIndex gives -1 and the last notice is shown. For example, with 3
                // notices and none from today, the index becomes 2, the page reads "3/3", Next is
                // disabled and the previous button is enabled.
                _curentIndex = broker.NoticeList.FindIndex(x => x.NoticeDate.Equals(DateTime.Now.ToString("yyyyMMdd")));
                if (_curentIndex < 0)
                {
                    // When the broker is found but has no notices, the index becomes -1 and _count
                    // is 0. Both buttons then end up disabled, and FillControl is skipped.
                    _curentIndex = _count - 1;
                }
            }

            SetBtnEnable();

            if (_count > 0)
            {
                FillControl();
            }
            else
            {
                lblNotice.Text = "";
                lblPage.Content = "--/--";
            }
        }

        private void SetBtnEnable()
        {
            // Previous is enabled only when the index is above the first notice, and next only
            // when it is below the last. For a single notice both are disabled.
            btnLast.IsEnabled = _curentIndex > 0;
            btnNext.IsEnabled = _curentIndex < _count - 1;
        }

        private void FillControl()
        {
            // Guards the indexer below when the list is empty.
            if (_noticeList.Count == 0)
                return;

            var notice = _noticeList[_curentIndex];

            if (_brokerAccount.GetCounterType() == CounterType.HTS)
            {
                scroll.Visibility = Visibility.Collapsed;
                scroll2.Visibility = Visibility.Visible;

                StringBuilder content = new StringBuilder();
                for (int i = 0; i < notice.Length; i++)
                {
                    var item = notice[i];
                    // Every character above 127 is written as a numeric character reference, so
                    // the string given to NavigateToString is pure ASCII. For example, 'é' (code
                    // 233) becomes "&#233;". Each UTF-16 unit is handled on its own.
                    if (Convert.ToInt32(item) > 127)
                        content.Append("&#" + Convert.ToInt32(item).ToString() + ";");
                    else
                        content.Append(item);
                }

                webBrowser.NavigateToString(content.ToString());
            }
            else
            {
                scroll.Visibility = Visibility.Visible;
                scroll2.Visibility = Visibility.Collapsed;

                lblNotice.Text = notice;
                // Scrolls the text view to its bottom each time a notice is shown.
                scroll.ScrollToEnd();
            }

            // Shows a one-based page number, for example index 0 of 4 notices gives "1/4".
            lblPage.Content = (_curentIndex + 1).ToString() + "/" + _count.ToString();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnLast_Click(object sender, RoutedEventArgs e)
        {
            // At the first notice the index stays put, and the click only refreshes the buttons
            // and redraws the same notice.
            if (_curentIndex > 0)
            {
                _curentIndex -= 1;
            }
            SetBtnEnable();
            FillControl();
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            if (_curentIndex < _count - 1)
            {
                // At the last notice the index stays put, so the index can never go past _count -
                // 1.
                _curentIndex += 1;
            }
            SetBtnEnable();
            FillControl();
        }
    }
}
