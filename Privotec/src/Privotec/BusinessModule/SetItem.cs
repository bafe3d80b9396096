/*
 * Builds one notification group's row in a settings list: a label with the group's name plus
 * checkboxes for subscription and popup reminders, read from and saved to NotificationSetManger
 * under the keys Subscrip and popuWindow. Some group types are always subscribed, and the popup
 * box is disabled while subscription is off. Each saved change also calls the handler passed to
 * the constructor. For FuturePush the row keeps its popup box in step with other views through the
 * static NotificationManager.NotifyUI event.
 */
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privotec.BusinessModule
{
    public class SetItem : UserControl
    {
        #region 声明字段
        /// <summary>
        /// Caller's callback, invoked after each saved checkbox change with this row as the sender.
        /// </summary>
        private RoutedEventHandler CheckEventHandler;

        private int _GropuType = -1;
        /// <summary>
        /// 消息类型
        /// </summary>
        public int GropuType
        {
            get
            {
                return _GropuType;
            }
            set
            {
                _GropuType = value;
            }
        }

        private bool _IsSubscrip = true;
        /// <summary>
        /// 消息订阅
        /// </summary>
        public bool IsSubscrip
        {
            get
            {
                return _IsSubscrip;
            }
            set
            {
                _IsSubscrip = value;
            }
        }

        private bool _IsPopuWindow = true;
        /// <summary>
        /// 弹窗提醒
        /// </summary>
        public bool IsPopuWindow
        {
            get
            {
                return _IsPopuWindow;
            }
            set
            {
                _IsPopuWindow = value;
            }
        }

        #endregion

        #region 构造函数
        public SetItem(int type,RoutedEventHandler handler)
        {
            GropuType = type;
            CheckEventHandler = handler;
            DockPanel doc = new DockPanel()
            {
                LastChildFill = false
            };
            Label lab = new Label()
            {
                Content = NotificationTypeManager.Instance.GetKeyName(type)
            };
            CheckBox PopuWindowCheck = new CheckBox() { Margin = new Thickness(0, 0, 30, 0) };
            CheckBox SubscripCheck = new CheckBox() { Margin = new Thickness(0, 0, 45, 0) };

            // The initial states are set before the handlers below are attached, so loading them
            // writes nothing back to the settings.
            SubscripCheck.IsChecked = NotificationSetManger.Current.GetValue(type, "Subscrip");
            PopuWindowCheck.IsChecked = NotificationSetManger.Current.GetValue(type, "popuWindow");
            // These five types cannot be unsubscribed: the box is forced on and disabled whatever
            // the stored Subscrip value is.
            if (type.Equals((int)NotificationType.FuturePush) || type.Equals((int)NotificationType.Political) 
                || type.Equals((int)NotificationType.SystemNews) || type.Equals((int)NotificationType.BettingActivity)
                || type.Equals((int)NotificationType.PrivotecDonationAlert))
            {
                SubscripCheck.IsChecked = true;
                SubscripCheck.IsEnabled = false;
            }


            if (!SubscripCheck.IsChecked.Value)
            {
                PopuWindowCheck.IsEnabled = false;
            }

            doc.AddChild(lab);
            doc.AddChild(PopuWindowCheck, Dock.Right);
            doc.AddChild(SubscripCheck, Dock.Right);


            SubscripCheck.Checked += async (object sender, RoutedEventArgs e) =>
            {
                NotificationSetManger.Current.SetValue(type, "Subscrip", SubscripCheck.IsChecked.Value);
                PopuWindowCheck.IsEnabled = true;
                CheckEventHandler?.Invoke(this, e);
            };
            SubscripCheck.Unchecked += async (object sender, RoutedEventArgs e) =>
            {
                // Clearing the popup box raises its Unchecked handler, which saves popuWindow as
                // false while the row is visible. Turning subscription off therefore saves both
                // Subscrip and popuWindow as false.
                PopuWindowCheck.IsChecked = false;
                PopuWindowCheck.IsEnabled = false;
                NotificationSetManger.Current.SetValue(type, "Subscrip", SubscripCheck.IsChecked.Value);
                CheckEventHandler?.Invoke(this, e);
            };
            PopuWindowCheck.Checked += async (object sender, RoutedEventArgs e) =>

            {
                // The IsVisible guard means changes made while the row is hidden are not saved,
                // including a sync from NotifyUI.
                if (this.IsVisible)
                {
                    NotificationSetManger.Current.SetValue(type, "popuWindow", PopuWindowCheck.IsChecked.Value);
                    CheckEventHandler?.Invoke(this, e);
                }
            };
            PopuWindowCheck.Unchecked += async (object sender, RoutedEventArgs e) =>
            {
                if (this.IsVisible)
                {
                    NotificationSetManger.Current.SetValue(type, "popuWindow", PopuWindowCheck.IsChecked.Value);
                    // FuturePush announces the change as FuturePushToNotify. This row's own
                    // listener receives it too, but finds the box already unchecked and changes
                    // nothing.
                    if (type.Equals((int)NotificationType.FuturePush))
                    {
                        NotificationManager.NotifyUI?.Invoke(this, new NotifyUiArgs() { UiPath = "FuturePushToNotify", IsChecked = false });
                    }
                    CheckEventHandler?.Invoke(this, e);
                }
            };

            //潮汐榜和未来推消息通知-消息管理窗口和拨号面板-消息通知状态联动
            if (type.Equals((int)NotificationType.FuturePush))
            {
                // Removed when the popup box unloads, so the static event stops calling this row
                // after it leaves the tree.
                NotificationManager.NotifyUI += FlightPriceToNotify;
                PopuWindowCheck.Unloaded += (s1, e1) =>
                {
                    NotificationManager.NotifyUI -= FlightPriceToNotify;
                };
            }

            Padding = new Thickness(0, 0, 0, 5);
            this.SetBackgroundKey(BrushKeys.Transparent);
            Content = doc;

            // Applies the state from JiepanToNotify or FuturePushToNotify to the popup box and
            // ignores other paths. An equal state is left untouched, so Checked or Unchecked are
            // not raised again.
            void FlightPriceToNotify(object sender, NotifyUiArgs e)
            {
                if (e.UiPath != "JiepanToNotify" && e.UiPath != "FuturePushToNotify")
                {
                    return;
                }
                if (PopuWindowCheck.IsChecked.Value != e.IsChecked)
                {
                    PopuWindowCheck.IsChecked = e.IsChecked;
                }
            }
            // Reloads the saved popup setting each time the row becomes visible, picking up values
            // saved elsewhere, such as by the notification popup's own checkbox.
            this.IsVisibleChanged += async (sender, e) =>
            {
                if (this.IsVisible)
                {
                    PopuWindowCheck.IsChecked = NotificationSetManger.Current.GetValue(type, "popuWindow");
                }
            };
        }

        /// <summary>
        /// Styles a label as a link, with the C4 foreground and a hand cursor while hovered. On
        /// leave it restores the cursor the label had when this method was called.
        /// </summary>
        public static void InitControl(Label Obj)
        {
            Obj.SetForegroundKey(BrushKeys.C4);
            var OldCursor = Obj.Cursor;
            Obj.MouseEnter += async (object sender, MouseEventArgs e) =>
            {
                Obj.Cursor = Cursors.Hand;
            };
            Obj.MouseLeave += async (object sender, MouseEventArgs e) =>
            {
                Obj.Cursor = OldCursor;
            };
        }
        #endregion
    }
}
