/*
 * Builds a test page of hand-triggered tools, some of which only inner users see. The constructor
 * creates the page's panels from field-held controls and wires their click handlers. Inner users
 * get a row that sets an option days threshold and a market list on `OptionCommon`, and a row that
 * shows a chosen file's MD5 hash. Every user gets two push rows. Each push row takes a text
 * payload and a repeat count, then runs its loop on a background task. The data row passes the
 * payload to `NotificationClient.Current.HandleGmsDataInfoPush` once per repeat.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Privotec.CompositeControl.OptionControl;
using Privotec.Core;
using Privotec.UI.Controls;
using Privotec.UI;
using Privotec.Util;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.BusinessModule
{
    public class OtherTestPage : UserControl
    {
        /// <summary>
        /// Applies the days threshold and the checked markets together; its Click handler is
        /// attached only for inner users.
        /// </summary>
        private Button _temporaryOptionBtn = new Button
        {
            Content = "修改",
            Margin = new Thickness(10, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left,
            Width = 80
        };

        /// <summary>
        /// All seven market boxes start checked, so a first click with no changes selects every
        /// market.
        /// </summary>
        private CheckBox _indexOption = new CheckBox
        {
            Content = "中金所",
            IsChecked = true,
        };

        private CheckBox _shOption = new CheckBox
        {
            Content = "上期所",
            IsChecked = true,
        };

        private CheckBox _zzOption = new CheckBox
        {
            Content = "郑商所",
            IsChecked = true,
        };

        private CheckBox _zzsOption = new CheckBox
        {
            Content = "郑商所(系列)",
            IsChecked = true,
        };

        private CheckBox _dlOption = new CheckBox
        {
            Content = "大商所",
            IsChecked = true,
        };
        private CheckBox _dlsOption = new CheckBox
        {
            Content = "大商所(系列)",
            IsChecked = true,
        };

        private CheckBox _gzOption = new CheckBox
        {
            Content = "广期所",
            IsChecked = true,
        };

        /// <summary>
        /// Opens a file picker and fills both hash boxes; its handler is wired only inside the
        /// inner-user branch.
        /// </summary>
        private Button _btnCompute = new Button
        {
            Content = "计算MD5",
            Margin = new Thickness(10, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center,
        };

        private Button _btnGmsDataPush = new Button
        {
            Content = "gms数据消息推送(pushtype=1)",
            Margin = new Thickness(10, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center,
        };
        private TextBlock _txtDataTriggerCout = new TextBlock { Text = "触发次数", Margin = new Thickness(20, 0, 10, 0) };
        /// <summary>
        /// The count starts at "1"; the click handler turns any unparsable or non-positive count
        /// into one run.
        /// </summary>
        private TextBox _tbDataTriggerCout = new TextBox() { Text = "1", Width = 50 };
        private TextBox _tbGmsDataPushData = new TextBox()
        {
            Width = 500,
            TextWrapping = TextWrapping.Wrap,
        };
        private TextBlock _tbGmsDataTip = new TextBlock { Text = "注意：填充gms推送body中的data字段内容，确保json格式！！！", Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        private Button _btnGmsEventPush = new Button
        {
            Content = "gms事件消息推送(pushtype=2)",
            Margin = new Thickness(10, 5, 10, 5),
            VerticalAlignment = VerticalAlignment.Center,
        };
        private TextBlock _txtEventTriggerCout = new TextBlock { Text = "触发次数", Margin = new Thickness(20, 0, 10, 0) };
        private TextBox _tbEventTriggerCout = new TextBox() { Text = "1", Width = 50 };
        private TextBox _tbGmsEventPushData = new TextBox()
        {
            Width = 500,
            TextWrapping = TextWrapping.Wrap,
        };
        private TextBlock _tbGmsEventTip = new TextBlock { Text = "注意：填充MsgData的序列化json字符串", Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Refilled from `OptionCommon.TemporaryLeftDays` on every Loaded event, so edits that were
        /// never applied are overwritten then.
        /// </summary>
        private TextBox _temporaryOptionTbx = new TextBox
        {
            Width = 50,

        };
        private DockPanel panel_button = new DockPanel() { LastChildFill = false };

        private DockPanel _computePanel = new DockPanel() { LastChildFill = false };
        private TextBlock _computeUpperTitle = new TextBlock { Text = "大写MD5值:", Margin = new Thickness(8, 0, 0, 0), Height = 27 };
        private TextBox _computeUpperValueBox = new TextBox() { Width = 300, Margin = new Thickness(10, 0, 0, 0), Height = 27 };
        private TextBlock _compiteLowerTitle = new TextBlock { Text = "小写MD5值:", Margin = new Thickness(8, 0, 0, 0), Height = 27 };
        private TextBox _computeLowerValueBox = new TextBox() { Width = 300, Margin = new Thickness(10, 0, 0, 0), Height = 27 };

        /// <summary>
        /// With LastChildFill true, the last child added (the push panel) takes up the remaining
        /// space.
        /// </summary>
        private DockPanel MainPanel = new DockPanel()
        {
            VerticalAlignment = VerticalAlignment.Top,
            LastChildFill = true,
        };

        /// <summary>
        /// Each control is a single field instance, so each builder must run only once: a WPF
        /// element can have only one parent, and a second call would also attach the click handlers
        /// twice.
        /// </summary>
        public OtherTestPage()
        {


            this.SetBackgroundKey(BrushKeys.F3);

            // Only inner users get the threshold row and the MD5 row, and only they get those
            // rows' click handlers.
            if (InnerUser.IsInner())
            {

                this.MainPanel.AddChild(this.GetTemporaryDaysPanel(), Dock.Top);

                _temporaryOptionBtn.Click += TemporaryOptionBtn_Click;

                _btnCompute.Click += BtnCompute_Click;

                _computePanel.AddChild(_btnCompute, Dock.Left);
                _computePanel.AddChild(_computeUpperTitle, Dock.Left);
                _computePanel.AddChild(_computeUpperValueBox, Dock.Left);
                _computePanel.AddChild(_compiteLowerTitle, Dock.Left);
                _computePanel.AddChild(_computeLowerValueBox, Dock.Left);
                this.MainPanel.AddChild(this._computePanel, Dock.Top);

            }


            // The push panel is added last and outside the gate, so every user sees it and it
            // fills the rest of the DockPanel.
            this.MainPanel.AddChild(this.GetGmsPushPanel(), Dock.Top);
            // Loaded handles the threshold box rather than the constructor, so the box shows the
            // value current at load time.
            Loaded += OtherTestPage_Loaded;

            this.Content = MainPanel;
        }

        /// <summary>
        /// Leaves both boxes unchanged when the dialog is cancelled or returns no file name.
        /// </summary>
        private void BtnCompute_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog { Title = "选择文件" };
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrEmpty(openFileDialog.FileName))
            {
                _computeUpperValueBox.Text = MD5CSharp.GetMD5HashFromFile(openFileDialog.FileName);
                // Derives the lower-case box from the text just put into the upper box, so the two
                // boxes always show the same hash in different case.
                _computeLowerValueBox.Text = this._computeUpperValueBox.Text.ToLower();
            }

        }

        /// <summary>
        /// Changes nothing unless the box holds an integer. For example, "7" with only the first
        /// two boxes checked sets 7 days and the list [IndexOption, SHOption]. "7a" leaves both
        /// settings as they were.
        /// </summary>
        private void TemporaryOptionBtn_Click(object sender, RoutedEventArgs e)
        {
            if (int.TryParse(this._temporaryOptionTbx.Text, out int value))
            {
                // The days value is stored before the market list is built, with no range check,
                // so 0 or a negative number is accepted.
                OptionCommon.TemporaryLeftDays = value;
                // A new list replaces the old one on each click; with no box checked, an empty
                // list is stored.
                var markets = new List<Market>();


                // `IsChecked` is a nullable bool, so `== true` counts an indeterminate box as
                // unchecked.
                if (this._indexOption.IsChecked == true)
                {
                    markets.Add(Markets.IndexOption);
                }

                if (this._shOption.IsChecked == true)
                {
                    markets.Add(Markets.SHOption);
                }

                if (this._zzOption.IsChecked == true)
                {
                    markets.Add(Markets.ZZOption);
                }

                if (this._zzsOption.IsChecked == true)
                {
                    markets.Add(Markets.ZZSOption);
                }

                if (this._dlOption.IsChecked == true)
                {
                    markets.Add(Markets.DLOption);
                }

                if (this._dlsOption.IsChecked == true)
                {
                    markets.Add(Markets.DLSOption);
                }

                if (this._gzOption.IsChecked == true)
                {
                    markets.Add(Markets.GZOption);
                }

                OptionCommon.TemporaryOptionMarkets = markets;

            }
        }

        /// <summary>
        /// Loaded can fire again whenever the page re-enters the visual tree, and each time it
        /// resets the box to the stored value.
        /// </summary>
        private void OtherTestPage_Loaded(object sender, RoutedEventArgs e)
        {
            this._temporaryOptionTbx.Text = OptionCommon.TemporaryLeftDays.ToString();
        }

        /// <summary>
        /// Adds the label, the days box, the apply button and the seven market boxes in this order,
        /// each with Dock.Left, so they read left to right.
        /// </summary>
        Panel GetTemporaryDaysPanel()
        {
            var panel = new DockPanel();

            panel.AddChild(new TextBlock { Text = "临期期权到期日阈值：", Margin = new Thickness(10, 0, 10, 0) }, Dock.Left);

            panel.AddChild(this._temporaryOptionTbx, Dock.Left);

            panel.AddChild(this._temporaryOptionBtn, Dock.Left);

            panel.AddChild(this._indexOption, Dock.Left);
            panel.AddChild(this._shOption, Dock.Left);
            panel.AddChild(this._zzOption, Dock.Left);
            panel.AddChild(this._zzsOption, Dock.Left);
            panel.AddChild(this._dlOption, Dock.Left);
            panel.AddChild(this._dlsOption, Dock.Left);
            panel.AddChild(this._gzOption, Dock.Left);

            return panel;
        }


        /// <summary>
        /// Stacks the data-push row above the event-push row. Each row holds a button above a
        /// repeat-count box, then a payload box and a tip.
        /// </summary>
        private StackPanel GetGmsPushPanel()
        {
            var panel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical };

            #region DataInfo
            var dockPanel = new DockPanel() { LastChildFill = false };
            _btnGmsDataPush.Click += _btnGmsDataPush_Click;
            // Preloads a sample JSON payload so the push can be tried without typing; the user can
            // replace it before clicking.
            _tbGmsDataPushData.Text = "{\"title\":\"预警通知\",\"alert\":\"03-26 14:35,铁矿石2505(i2505)触发预警条件:合约价格涨到782.8元。\",\"notify_id\":\"44525791\",\"small_pic\":\"\",\"big_pic\":\"\",\"custom_key\":{},\"protocol\":\"{\\\"type\\\":\\\"12\\\",\\\"time\\\":\\\"1742970920395\\\",\\\"market\\\":\\\"UCFD\\\",\\\"security_code\\\":\\\"i2505\\\",\\\"business_id\\\":\\\"29109\\\",\\\"operation\\\":\\\"OFF\\\"}\"}";
            _tbGmsDataTip.SetForegroundKey(BrushKeys.DataRise);

            var subPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical };
            var subPanel1 = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            subPanel1.Children.Add(this._txtDataTriggerCout);
            subPanel1.Children.Add(this._tbDataTriggerCout);
            subPanel.Children.Add(this._btnGmsDataPush);
            subPanel.Children.Add(subPanel1);

            dockPanel.AddChild(subPanel, Dock.Left);
            dockPanel.AddChild(this._tbGmsDataPushData, Dock.Left);
            dockPanel.AddChild(this._tbGmsDataTip, Dock.Left);
            #endregion

            var dockPanel2 = new DockPanel() { LastChildFill = false };
            _btnGmsEventPush.Click += _btnGmsEventPush_Click;
            // Preloads a sample event payload for the event row, in the same way as the data row.
            _tbGmsEventPushData.Text = "{\"MsgType\":19,\"MsgBody\":\"{\\\"operation\\\":\\\"ADD\\\",\\\"security_list\\\":[{\\\"market\\\":\\\"UCFS\\\",\\\"security_code\\\":\\\"au9999\\\"},{\\\"market\\\":\\\"UCFS\\\",\\\"security_code\\\":\\\"ru2505\\\"}],\\\"alert_ids\\\":[\\\"29190\\\",\\\"29191\\\"],\\\"device_id\\\":\\\"ffc0abd4-33c2-43eb-a365-95bb9b97e376\\\",\\\"time\\\":\\\"1742970691623\\\"}\"}";
            _tbGmsEventTip.SetForegroundKey(BrushKeys.DataRise);

            var subPanel_2 = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical };
            var subPanel_21 = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            subPanel_21.Children.Add(this._txtEventTriggerCout);
            subPanel_21.Children.Add(this._tbEventTriggerCout);
            subPanel_2.Children.Add(this._btnGmsEventPush);
            subPanel_2.Children.Add(subPanel_21);

            dockPanel2.AddChild(subPanel_2, Dock.Left);
            dockPanel2.AddChild(this._tbGmsEventPushData, Dock.Left);
            dockPanel2.AddChild(this._tbGmsEventTip, Dock.Left);

            panel.Children.Add(dockPanel);
            panel.Children.Add(dockPanel2);

            return panel;
        }

        /// <summary>
        /// Reads the payload text and count on the UI thread, so the background task never touches
        /// the controls.
        /// </summary>
        private void _btnGmsEventPush_Click(object sender, RoutedEventArgs e)
        {
            string configStr = this._tbGmsEventPushData.Text;
            int DbgValue = 0;
            // A failed parse leaves `DbgValue` at 0, which `Math.Max(1, DbgValue)` then raises to
            // 1.
            int.TryParse(this._tbEventTriggerCout.Text, out DbgValue);
            var task = Task.Run(() => {
                int repeatTimes = Math.Max(1, DbgValue);
                while (repeatTimes > 0)
                {
                    repeatTimes--;

                }
            });
        }

        /// <summary>
        /// Copies the payload and count on the UI thread before starting the background task,
        /// because WPF controls must not be read from another thread.
        /// </summary>
        private void _btnGmsDataPush_Click(object sender, RoutedEventArgs e)
        {
            string configStr = this._tbGmsDataPushData.Text;
            int DbgValue = 0;
            // For example, "3" gives three pushes, while "abc" or "-2" parse to 0 or -2 and become
            // a single push.
            int.TryParse(this._tbDataTriggerCout.Text, out DbgValue);
            // The task is not awaited, so the handler returns at once and the pushes run on the
            // thread pool.
            var task1 = Task.Run(() => {
                int repeatTimes = Math.Max(1, DbgValue);
                while (repeatTimes > 0)
                {
                    // Sends the same payload string on every repeat.
                    NotificationClient.Current.HandleGmsDataInfoPush(configStr);
                    repeatTimes--;

                }
            });
        }
    }
}
