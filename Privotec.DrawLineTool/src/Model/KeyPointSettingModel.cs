/*
 * View model for the dialog that edits one key point's date, time and price. AllDateTimes must be
 * set before any editing. It is read as ascending chart times whose first and last entries bound
 * the range, and setting it also decides whether the date picker is enabled and which days are
 * blacked out. Date changes snap to the nearest existing time at or before the request, and
 * UpdateTime does the same after hour, minute or second edits. Distance is the index offset from
 * BasePointDateTime. _needRefrehDrawline is switched off during multi-step internal updates, so
 * KeyPointChanged fires once at the end instead of for each step.
 */
using Privotec.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.DrawLineTool.Model
{
    /// <summary>
    /// 修改关键点弹出框绑定model
    /// </summary>
    public class KeyPointSettingModel : INotifyPropertyChanged
    {
        /// <summary>
        /// PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 日期时间变化
        /// </summary>
        public event Action KeyPointChanged;

        /// <summary>
        /// Raised with this point's index each time PointFocused is assigned.
        /// </summary>
        public event Action<int> SelectedPointIndexChanged;

        /// <summary>
        /// 点位焦点是否处于本点
        /// </summary>
        bool _pointFocused;
        public bool PointFocused
        {
            get
            {
                return _pointFocused;
            }
            set
            {
                _pointFocused = value;

                // Fires on every assignment, whether true or false and even if unchanged.
                // PropertyChanged is not raised for PointFocused.
                if (SelectedPointIndexChanged != null)
                    SelectedPointIndexChanged(_index);
            }
        }

        /// <summary>
        /// 基准点时间
        /// </summary>
        public DateTime BasePointDateTime { get; set; }
        /// <summary>
        /// 偏移距离
        /// </summary>
        public int Distance { get; set; }
        /// <summary>
        /// bind datepicker blackoutdates
        /// </summary>
        CalendarBlackoutDatesCollection _blackoutDates;
        /// <summary>
        /// 索引号
        /// </summary>
        int _index;
        /// <summary>
        /// 时间点集合
        /// </summary>
        List<DateTime> _allDateTimes = new List<DateTime>();
        public List<DateTime> AllDateTimes
        {
            get
            {
                return _allDateTimes;
            }
            set
            {
                _allDateTimes = value;

                // An empty list throws here, so the list must hold at least one time.
                StartDateTime = _allDateTimes[0];
                EndDateTime = _allDateTimes[_allDateTimes.Count - 1];
                if (StartDateTime.Date == EndDateTime.Date)
                {
                    // When every time falls on one day, the picker is disabled and BlackoutDates
                    // keeps whatever value it had before.
                    DatePickerEnable = false;
                }
                else
                {
                    DatePickerEnable = true;
                    //计算不可选日期
                    DateTime blackoutDate = StartDateTime.AddDays(1);

                    // The collection's constructor requires an owning Calendar, so a throwaway one
                    // is supplied.
                    CalendarBlackoutDatesCollection disableDatesCollection = new CalendarBlackoutDatesCollection(new Calendar());
                    //横坐标起始时间减去起始时间之前全部置灰
                    disableDatesCollection.Add(new CalendarDateRange(new DateTime(), StartDateTime.AddDays(-1)));

                    while (blackoutDate.Date < EndDateTime.Date)
                    {
                        // Find returns default(DateTime), year 1, when no time falls on that day,
                        // so the day is blacked out. For example, with Friday as the start, Monday
                        // as the end and no weekend entries, Saturday and Sunday are each added as
                        // one-day ranges.
                        if (AllDateTimes.Find(x => x.Date == blackoutDate.Date).Year == 1)
                        {
                            CalendarDateRange dateRange = new CalendarDateRange(blackoutDate, blackoutDate);
                            disableDatesCollection.Add(dateRange);
                        }
                        blackoutDate = blackoutDate.AddDays(1);
                    }
                    //横坐标终止时间加上终止时间之后全部置灰
                    disableDatesCollection.Add(new CalendarDateRange(EndDateTime.AddDays(1), DateTime.MaxValue));
                    if (disableDatesCollection.Count > 0)
                    {
                        // Assigning through the property raises PropertyChanged, so a bound
                        // DatePicker reapplies its blackout dates.
                        BlackoutDates = disableDatesCollection;
                    }
                }
            }
        }
        /// <summary>
        /// bind datepicker blackoutdates
        /// </summary>
        public CalendarBlackoutDatesCollection BlackoutDates
        {
            get
            {
                return _blackoutDates;
            }
            set
            {
                _blackoutDates = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BlackoutDates"));
                }
            }
        }
        /// <summary>
        /// 起始时间
        /// </summary>
        public DateTime StartDateTime { get; set; }
        /// <summary>
        /// 终止时间
        /// </summary>
        public DateTime EndDateTime { get; set; }
        /// <summary>
        /// 点位名称
        /// </summary>
        public string Index
        {
            // Display label built from the index, for example 2 gives "#2".
            get { return "#" + _index; }
        }
        /// <summary>
        /// 选中的日期和时间
        /// </summary>
        public DateTime SelectedDateTime
        {
            get
            {
                // Only the date part of SelectedDate is used; the time of day always comes from
                // the separate hour, minute and second fields.
                return new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, _hour, _minute, _second);
            }
        }
        /// <summary>
        /// SelectedDate变化标志位
        /// </summary>
        public bool TimeChanged { get; set; }
        /// <summary>
        /// 选中的日期
        /// </summary>
        DateTime _selectedDate;
        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                // Set on every assignment, including internal ones. UpdateTime relies on this flag
                // and clears it after it has run.
                TimeChanged = true;
                // VerifyDateInput may also rewrite the hour, minute and second to match the
                // snapped entry.
                _selectedDate = VerifyDateInput(value);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedDate"));
                }
                // SetDistance runs before listeners are notified, so they see the updated
                // Distance.
                SetDistance();
                NotifyRefreshDrawline();
            }
        }
        /// <summary>
        /// 选中的时
        /// </summary>
        int _hour;
        public string Hour
        {
            get
            {
                // Shown as two digits, for example 7 gives "07".
                return _hour.ToString().PadLeft(2, '0');
            }
            set
            {
                TimeChanged = true;
                // Hour, minute and second setters do not notify listeners themselves; those edits
                // reach the drawing through UpdateTime.
                _hour = VerifyTimeInput(value, 0, 23);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Hour"));
                }
            }
        }
        /// <summary>
        /// 选中的分
        /// </summary>
        int _minute;
        public string Minute
        {
            get
            {
                return _minute.ToString().PadLeft(2, '0');
            }
            set
            {
                TimeChanged = true;
                _minute = VerifyTimeInput(value, 0, 59);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Minute"));
                }
            }
        }
        /// <summary>
        /// 选中的秒
        /// </summary>
        int _second;
        public string Second
        {
            get
            {
                return _second.ToString().PadLeft(2, '0');
            }
            set
            {
                TimeChanged = true;
                _second = VerifyTimeInput(value, 0, 59);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Second"));
                }
            }
        }
        /// <summary>
        /// date picker activation.
        /// </summary>
        public bool DatePickerEnable { get; set; }
        /// <summary>
        /// Height of textbox
        /// </summary>
        public double DateHeight { get; set; }
        /// <summary>
        /// time picker visibility.
        /// </summary>
        public Visibility TimePickerVisibilty { get; set; }
        /// <summary>
        /// second visibility.
        /// </summary>
        public Visibility SecondVisibility { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        string _price;
        public string Price
        {
            get
            {
                return _price;
            }
            set
            {
                // Listeners are notified only when the normalized text actually differs from the
                // current text.
                string calcValue = CalcPrice(value);
                if (_price != calcValue)
                {
                    _price = calcValue;
                    NotifyRefreshDrawline();
                }
            }
        }
        /// <summary>
        /// 最高价
        /// </summary>
        public double HighestPrice { get; set; }
        /// <summary>
        /// 最低价
        /// </summary>
        public double LowestPrice { get; set; }
        /// <summary>
        /// 标的物精度
        /// </summary>
        public string Digit { get; set; }
        /// <summary>
        /// 价格步进
        /// </summary>
        public double PriceStep { get; set; }
        /// <summary>
        /// 弹出框拉起后焦点默认置于价格输入框
        /// </summary>
        public bool InitFocus { get; set; }
        /// <summary>
        /// 价格输入框可见性
        /// </summary>
        public Visibility PriceVisibility { get; set; }
        /// <summary>
        /// 下一时间
        /// </summary>
        public RelayCommand NextTimeCommand { get; set; }
        /// <summary>
        /// 上一时间
        /// </summary>
        public RelayCommand PreviousTimeCommand { get; set; }

        bool _needRefrehDrawline = true;

        public KeyPointSettingModel(int index, DateTime initTime)
        {
            _index = index;
            _hour = initTime.Hour;
            _minute = initTime.Minute;
            _second = initTime.Second;
            _selectedDate = initTime;

            // The commands step the selection to the next or previous entry of AllDateTimes.
            NextTimeCommand = new RelayCommand(null, (o) => { SetNextTime(1); });
            PreviousTimeCommand = new RelayCommand(null, (o) => { SetNextTime(-1); });
        }

        private string CalcPrice(string value)
        {
            int digit = 0;
            int result;
            // Digit is treated as a numeric format string whose first character is dropped and the
            // rest parsed as the number of decimals, for example "F2" gives 2. If the tail does
            // not parse, the decimal count stays 0.
            if (int.TryParse(Digit.Remove(0, 1), out result))
            {
                digit = result;
            }

            bool formatStr = false;
            double price;
            if (double.TryParse(value, out price))
            {
                // Out-of-range input is clamped and marked for reformatting. For example, with
                // HighestPrice 10.5 and Digit "F2", typing "12" gives "10.50".
                if (price > HighestPrice)
                {
                    price = HighestPrice;
                    formatStr = true;
                }
                if (price < LowestPrice)
                {
                    price = LowestPrice;
                    formatStr = true;
                }

            }

            // With no decimals allowed, the typed text is kept unless it had to be clamped.
            if (digit == 0)
            {
                if (formatStr)
                {
                    //double.ToString("0")可以取值后舍入
                    return price.ToString(Digit);
                }
                else
                {
                    return value;
                }
            }

            int dotIndex = value.IndexOf('.');
            // Text without a dot, such as "7", is kept as typed unless clamped.
            if (dotIndex < 0 || dotIndex >= value.Length)
            {
                if (formatStr)
                {
                    return price.ToString(Digit);
                }
                else
                {
                    return value;
                }

            }

            // Substring includes the dot, so "7." has length 1. A trailing dot is therefore kept
            // while the user is still typing.
            int firstAfterDotLength = value.Substring(dotIndex).Length;
            if (firstAfterDotLength == 1)
            {
                if (formatStr)
                {
                    return price.ToString(Digit);
                }
                else
                {
                    return value;
                }

            }
            // Text with fewer decimals than allowed is returned as typed unless it had to be
            // clamped, so a partial entry such as "7.1" survives while the user is still typing.
            if (firstAfterDotLength - 1 < digit)
            {
                if (formatStr)
                {
                    return price.ToString(Digit);
                }
                return value;
            }

            // Too many decimals are rounded by the format, for example "7.126" with "F2" becomes
            // "7.13".
            return price.ToString(Digit);
        }

        private void SetNextTime(int next)
        {
            // FindIndex returns -1 when SelectedDateTime is not in the list.
            int curTimeIndex = AllDateTimes.FindIndex(x => x == SelectedDateTime);
            // Stepping back stops at the first entry or when the current time is not found.
            if (curTimeIndex <= 0 && next == -1)
            {
                return;
            }
            // Stepping forward stops at the last entry. A current time that is not found steps
            // forward to entry 0, because -1 + 1 = 0.
            if (curTimeIndex == AllDateTimes.Count - 1 && next == 1)
            {
                return;
            }
            if (curTimeIndex < AllDateTimes.Count)
            {
                // With the flag off, VerifyDateInput stores curTime as is and the setters do not
                // notify, so listeners hear only the single notification at the end.
                _needRefrehDrawline = false;
                DateTime curTime = AllDateTimes[curTimeIndex + next];
                SelectedDate = curTime;
                Hour = curTime.Hour.ToString();
                Minute = curTime.Minute.ToString();
                Second = curTime.Second.ToString();
                // Repeated because the SelectedDate setter computed Distance before the hour,
                // minute and second were updated.
                SetDistance();
                _needRefrehDrawline = true;
                NotifyRefreshDrawline();
            }
        }

        private void SetDistance()
        {
            // A BasePointDateTime in year 1, the default value, means no base point is set, and
            // Distance is left unchanged. For example, a base at index 5 and a selection at index
            // 8 give Distance 3.
            if (BasePointDateTime.Year != 1)
            {
                int baseIndex = AllDateTimes.FindIndex(x => x == BasePointDateTime);
                int curTimeIndex = AllDateTimes.FindIndex(x => x == SelectedDateTime);
                Distance = curTimeIndex - baseIndex;
            }
        }

        private DateTime VerifyDateInput(DateTime date)
        {
            // Skips snapping during internal updates, which have already chosen an exact entry.
            if (!_needRefrehDrawline)
            {
                return date;
            }

            // Combines the picked day with the current hour, minute and second before looking for
            // a match.
            DateTime fixDate = new DateTime(date.Year, date.Month, date.Day, _hour, _minute, _second);
            if (AllDateTimes.Contains(fixDate))
            {
                return date;
            }

            int dateIndex = 0;
            // A time after the last entry maps to the last entry, a time before the first maps to
            // index 0, and anything else maps to the entry just before the first later one. For
            // example, with [D1 15:00, D2 09:30, D2 15:00], a current time of 10:00 and D2 picked,
            // the first later entry is index 2, so the result is D2 09:30.
            if (fixDate > AllDateTimes[AllDateTimes.Count - 1])
            {
                dateIndex = AllDateTimes.Count - 1;
            }
            else
            {
                int tempIndex = AllDateTimes.FindIndex(x => x > fixDate);
                if (tempIndex > 0)
                {
                    dateIndex = tempIndex - 1;
                }
                else
                {
                    dateIndex = 0;
                }
            }

            _needRefrehDrawline = false;
            Hour = AllDateTimes[dateIndex].Hour.ToString();
            Minute = AllDateTimes[dateIndex].Minute.ToString();
            Second = AllDateTimes[dateIndex].Second.ToString();
            _needRefrehDrawline = true;

            // The full matched entry, including its time of day, becomes _selectedDate.
            return AllDateTimes[dateIndex];
        }

        private int VerifyTimeInput(string time, int min, int max)
        {
            int val;
            if (int.TryParse(time, out val))
            {
                // Numbers are clamped to the range and anything unparsable becomes 0. For a
                // minute, "75" gives 59, "-3" gives 0 and "ab" gives 0.
                if (val < min)
                {
                    val = min;
                }
                if (val > max)
                {
                    val = max;
                }

                return val;
            }
            return 0;
        }

        private void NotifyRefreshDrawline()
        {
            // While the flag is off, a change notification is dropped rather than queued.
            if (_needRefrehDrawline)
            {
                if (KeyPointChanged != null)
                {
                    KeyPointChanged();
                }
            }
        }

        /// <summary>
        /// 更新时间为整分时间
        /// </summary>
        public void UpdateTime()
        {
            //如果未编辑日期或时间则不更新
            if (!TimeChanged) { return; }
            // Uses the same snapping rule as VerifyDateInput, but applies it to the hour, minute
            // and second the user typed.
            int timeIndex = 0;
            DateTime fixDate = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, _hour, _minute, _second);
            if (AllDateTimes.Contains(fixDate))
            {
                timeIndex = AllDateTimes.FindIndex(x => x == fixDate);
            }
            else if (fixDate > AllDateTimes[AllDateTimes.Count - 1])
            {
                timeIndex = AllDateTimes.Count - 1;
            }
            else
            {
                int tempIndex = AllDateTimes.FindIndex(x => x > fixDate);
                if (tempIndex > 0)
                {
                    timeIndex = tempIndex - 1;
                }
                else
                {
                    timeIndex = 0;
                }

            }


            // With the flag off, the SelectedDate setter neither snaps nor notifies, so exactly
            // one notification is raised after SetDistance.
            _needRefrehDrawline = false;
            Hour = AllDateTimes[timeIndex].Hour.ToString();
            Minute = AllDateTimes[timeIndex].Minute.ToString();
            Second = AllDateTimes[timeIndex].Second.ToString();
            SelectedDate = AllDateTimes[timeIndex].Date;
            _needRefrehDrawline = true;
            // Must come after the setters, because each of them sets TimeChanged back to true.
            TimeChanged = false;
            SetDistance();
            NotifyRefreshDrawline();
        }
    }
}
