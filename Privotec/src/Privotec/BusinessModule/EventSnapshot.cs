/*
 * Holds a bindable snapshot record whose four properties each store the value and then raise
 * PropertyChanged with their own name, so a bound view refreshes on every assignment, including
 * one that sets the same value again. DelegateDic groups DelegateInfo entries in two dictionary
 * levels, and DelegateCount is assigned separately rather than computed from it.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Privotec.BusinessModule
{
    public class EventSnapshot : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;


        private bool _isSelect;
        private string _name = string.Empty;
        private string _time = string.Empty;
        private int _delegateCount = 0;

        /// <summary>
        /// 第一层：eventRealName
        /// 第二层：注册回调的类地址
        /// </summary>
        public Dictionary<string, Dictionary<string, List<DelegateInfo>>> DelegateDic = new Dictionary<string, Dictionary<string, List<DelegateInfo>>>();

        public bool IsSelect
        {
            get => _isSelect;
            set
            {
                _isSelect = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelect"));
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }
        public string Time
        {
            get => _time;
            set
            {
                _time = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Time"));
            }
        }
        public int DelegateCount
        {
            get => _delegateCount;
            set
            {
                _delegateCount = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DelegateCount"));
            }
        }
    }

    /// <summary>
    /// Entries of this type fill the inner lists of DelegateDic; DeclyHash starts as null while
    /// MethodName starts as an empty string.
    /// </summary>
    public class DelegateInfo
    {
        public string DeclyHash { get; set; }

        public string MethodName { get; set; } = string.Empty;
    }
}
