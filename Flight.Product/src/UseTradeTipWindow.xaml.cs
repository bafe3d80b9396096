/*
 * Shows a notice near the bottom-right of the main window's working area, saying that a kind of
 * order keeps running in the cloud after the app closes. CheckIsShowTip and ShowTipWindow create a
 * window only when the account's first-use flag for that type is true and no window of that type
 * is already registered. On Loaded, each window claims a slot in a static table, which fixes its
 * stacked position, and then counts down on DateTimeService ticks. When the count hits zero, the
 * window fades and slides down, then closes and frees its slot.
 */
using Flight.Base;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.UI.StandardWindows;
using Privotec.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Flight.Product
{
    /// <summary>
    /// UseTradeTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UseTradeTipWindow : MessageTipWindow
    {
        private string _tradeType;

        /// <summary>
        /// Shared by all instances: slot number to trade type. The slot decides the vertical
        /// stacking position, and the values block a second window of the same type.
        /// </summary>
        private static Dictionary<int, string> _dicWindowPosi = new Dictionary<int, string>();

        private double _windowLeftEdge; //窗体左边缘距离屏幕左边缘距离
        private double _windowTopEdge; //窗体上边缘距离屏幕顶部距离
        /// <summary>
        /// Vertical gap between stacked windows; window k is shifted up by (k-1) of these gaps.
        /// </summary>
        private double _windowMargin;
        /// <summary>
        /// Duration in milliseconds shared by the fade and the downward slide.
        /// </summary>
        private double _disappearTimeSpan; //消失耗时

        private void FirstUseTradeWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            // Resubscribing resumes the countdown from the value reset on mouse enter.
            DateTimeService.DataTimeChange += DataTimeChange;
        }


        private void FirstUseTradeWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering pauses the countdown and restarts it at 5 ticks, so the window stays while
            // the pointer is over it.
            DateTimeService.DataTimeChange -= DataTimeChange;
            base.DurationTime = 5;
        }

        private void DataTimeChange(DateTime dateTime)
        {
            // Each tick lowers DurationTime by one. Only the tick that finds it already at zero
            // starts the fade, so a value of 5 closes on the sixth tick after the pointer leaves.
            if (base.DurationTime != 0)
            {
                base.DurationTime--;
                return;
            }
            // Unsubscribing first stops later ticks from starting the fade a second time.
            DateTimeService.DataTimeChange -= DataTimeChange;
            //note 不同线程禁止访问
            Dispatcher.Invoke(() =>
            {
                MoveDownAnimation(null,null);
                
            });
            
        }


            private void FirstUseTradeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            AddToDic();
            Left = _windowLeftEdge;
            Top = _windowTopEdge;
            DateTimeService.DataTimeChange += DataTimeChange;
        }

        protected override void IconClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Routed through ClosedTipWindow so the timer subscription and the position slot are
            // released as well.
            ClosedTipWindow();
        }

        private void btnNoTip_Click(object sender, RoutedEventArgs e)
        {
            // Only the account with Id "0" is consulted. If none exists, no flag changes, but the
            // window still closes.
            var account = AppService.ConfigAccessor.Get<TradePersonConfig>()
                .Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if (account!=null)
            {
                if(_tradeType == "FirstUseStopOrderTrade")
                {
                    account.FirstUseStopOrderTrade = false;
                }
                else if (_tradeType == "FirstUseConditionTrade")
                {
                    account.FirstUseConditionTrade = false;
                }
                else
                {
                    // Any type other than the two named ones clears the drawline flag, matching
                    // the fallback in CheckIsShowTip.
                    account.FirstUseTradeDrawline = false;
                }
             }
            
            ClosedTipWindow();
        }

        /// <summary>
        /// 消息向下淡出
        /// </summary>
        private void MoveDownAnimation(object obj, EventArgs e)
        {
            try
            {
                //移动过程中防止出现窗口重影获取焦点，先去掉相关事件
                MouseLeave -= FirstUseTradeWindow_MouseLeave;
                MouseEnter -= FirstUseTradeWindow_MouseEnter;

                var doubleAnimation = new DoubleAnimation
                {
                    From = 1,
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(_disappearTimeSpan),
                };
                // Both animations run in one storyboard with the same duration, so the window
                // reaches zero opacity just as it finishes moving 50 pixels down.
                StoryMove.Children.Add(doubleAnimation);
                Storyboard.SetTarget(doubleAnimation, this);
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(OpacityProperty));

                var movedowndoubleAnimation = new DoubleAnimation
                {
                    To = Top + 50,
                    Duration = TimeSpan.FromMilliseconds(_disappearTimeSpan),
                };
                StoryMove.Children.Add(movedowndoubleAnimation);
                Storyboard.SetTarget(movedowndoubleAnimation, this);
                Storyboard.SetTargetProperty(movedowndoubleAnimation, new PropertyPath(TopProperty));
                // The close happens only after the storyboard completes, so the fade is visible.
                StoryMove.Completed += StoryDown_Completed;

                StoryMove.Begin();
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "FirstUseTradeWindow.MoveDownAnimation", $"{ex.ToString()}");
            }
        }

        private void StoryDown_Completed(object sender, EventArgs e)
        {
            ClosedTipWindow();
        }

        private void InitWindow()
        {
            switch (_tradeType)
            {
                case "FirstUseConditionTrade":
                    Title = "条件单在云端运行";
                    ContentPart1 = "关闭软件后，条件单仍然生效。";
                    break;
                case "FirstUseTradeDrawline":
                    Title = "画线下单在云端运行";
                    ContentPart1 = "画线下单属于条件单，";
                    ContentPart2 = "不是挂单委托";
                    RunPart2.SetForegroundKey(BrushKeys.Red6);
                    ContentPart3 = "。关闭软件后，画线下单仍然生效。";
                    break;
                case "FirstUseStopOrderTrade":
                    Title = "止盈止损单在云端运行";
                    ContentPart1 = "关闭软件后，止盈止损单仍然生效。";
                    break;
                // An unknown type leaves the text untouched and skips assigning the main window as
                // Owner.
                default:
                    return;
            }

            Owner = Application.Current.MainWindow;
        }

        private void ClosedTipWindow()
        {
            Close();
            DateTimeService.DataTimeChange -= DataTimeChange;
            // If the type is not in the table, FirstOrDefault yields a default pair with key 0.
            // Removing key 0 then does nothing, because slots start at 1.
            var key = _dicWindowPosi.Where(x=>x.Value.Equals(_tradeType)).FirstOrDefault().Key;
            _dicWindowPosi.Remove(key);
        }

        /// <summary>
        /// 判断是否需要显示首次使用交易的提示框,需要显示时返回提示框,否则返回null
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static UseTradeTipWindow CheckIsShowTip(string  type)
        {
            bool? useTradeTip = true;
            var account = AppService.ConfigAccessor.Get<TradePersonConfig>()
               .Accounts.Where(r => r.Id == "0").FirstOrDefault();
            if(type == "FirstUseStopOrderTrade")
            {
                // If the account is missing, the flag reads as null and no window is created.
                useTradeTip = account?.FirstUseStopOrderTrade;
            }
            else if(type== "FirstUseConditionTrade")
            {
                useTradeTip = account?.FirstUseConditionTrade;
            }
            else
            {
                useTradeTip = account?.FirstUseTradeDrawline;
            }
            //防止同一时间内添加多个提示框导致的重叠问题，因此进行判断
            var isAlreadyAdd = _dicWindowPosi.Values.Contains(type);
            //检查是否不需要再显示提示框
            if ((useTradeTip.HasValue && useTradeTip.Value) && !isAlreadyAdd )
            {
                return new UseTradeTipWindow(type);
            }

            return null;
        }
        /// <summary>
        /// 显示画线相关使用提示信息
        /// </summary>
        /// <param name="type"></param>
        public static void ShowTipWindow(string type)
        {
            var  tipWindow = CheckIsShowTip(type);
            tipWindow?.Show();
        }

        /// <summary>
        /// 获取主窗体显示坐标
        /// </summary>
        private void AddToDic()
        {
            // Takes the lowest unused slot starting at 1. For example, with slots 1 and 3 taken,
            // the window gets slot 2 and fills the gap.
            var index = 1;
            if(_dicWindowPosi.Count == 0)
            {
                _dicWindowPosi.Add(1, _tradeType);
            }
            else
            {
                while (_dicWindowPosi.ContainsKey(index))
                {
                    index++;
                }
                _dicWindowPosi.Add(index, _tradeType);
            }
           


            System.Drawing.Rectangle rect = ScreenHelper.GetDpiAdaptiveWorkingAreaFromWindow(Application.Current.MainWindow);
            //上、下、左、右信息提示框左边距 右对齐
            _windowLeftEdge = rect.X + rect.Width - this.Width - 40;
            //note 上、下、左、右信息提示框上边距 右下对齐
            _windowTopEdge = rect.Y + rect.Height - index * Height - 40 - (index-1) * _windowMargin;

        }
    }
}
