/*
 * Defines the RegisterBlackoutDates attached property, which lets a binding supply blackout dates
 * to a DatePicker. When the value changes on a DatePicker, the picker's own BlackoutDates is
 * cleared and refilled from the new collection. Any range that contains the picker's current
 * SelectedDate is skipped, because a DatePicker refuses a blackout range covering its selected
 * date. Other element types just store the value with no side effect, and any exception is logged
 * instead of being thrown.
 */
using Privotec.DrawLineTool.Util;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 附加属性
    /// </summary>
    public class AttachedProperties : DependencyObject
    {
        /// <summary>
        /// 可供选择的日期集合
        /// </summary>
        public static readonly DependencyProperty RegisterBlackoutDatesProperty = DependencyProperty.RegisterAttached("RegisterBlackoutDates", typeof(CalendarBlackoutDatesCollection),
                typeof(AttachedProperties), new PropertyMetadata(null, OnRegisterCommandBindingChanged));
        /// <summary>
        /// 附加属性存储器
        /// </summary>
        /// <param name="element">附加控件</param>
        /// <param name="value">存储值</param>
        public static void SetRegisterBlackoutDates(UIElement element, CalendarBlackoutDatesCollection value)
        {
            // A null element is ignored silently.
            if (element != null)
            {
                element.SetValue(RegisterBlackoutDatesProperty, value);
            }
        }
        /// <summary>
        /// 附加属性读取器
        /// </summary>
        /// <param name="element">附加控件</param>
        /// <returns>存储值</returns>
        public static CalendarBlackoutDatesCollection GetRegisterBlackoutDates(UIElement element)
        {
            if (element == null)
            {
                // A null element reads as null rather than throwing.
                return null;
            }
            return (CalendarBlackoutDatesCollection)element.GetValue(RegisterBlackoutDatesProperty);
        }
        /// <summary>
        /// 附加属性改变响应
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private static void OnRegisterCommandBindingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (sender is DatePicker datePicker)
                {
                    // A null or non-collection new value fails this test, so the picker's existing
                    // blackout dates stay as they were.
                    if (e.NewValue is CalendarBlackoutDatesCollection blackoutDates)
                    {
                        // Clearing first stops ranges from an earlier value from piling up.
                        datePicker.BlackoutDates.Clear();
                        foreach (CalendarDateRange item in blackoutDates)
                        {
                            if (datePicker.SelectedDate.HasValue)
                            {
                                // Both ends are inclusive, so a selected date equal to a range's
                                // Start or End also causes that range to be skipped and left
                                // selectable.
                                if (DateTime.Compare(datePicker.SelectedDate.Value, item.Start) >= 0 && DateTime.Compare(datePicker.SelectedDate.Value, item.End) <= 0)
                                {
                                    continue;
                                }
                            }
                            // Guards against adding the same range item twice when the source
                            // repeats it.
                            if (!datePicker.BlackoutDates.Contains(item))
                            {
                                datePicker.BlackoutDates.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // The picker may hold only some of the ranges if an exception interrupts the loop.
                LogHelper.Quote.LogError("不可选日期附加出错，错误：" + e1.ToString());
            }
        }
    }
}
