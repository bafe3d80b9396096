/*
 * Bindable period entry with a name, a numeric id and a selection flag. Each setter passes its
 * value and backing field to the base class's OnPropertyChanged helper. PeriodID is an int here,
 * while the reply models carry period as a string.
 */
using Privotec.DrawLineTool.Util;
using Newtonsoft.Json;

namespace Privotec.DrawLineTool.Model.DrawLineShareModel
{
    public class PeriodInfoModel : NotifyPropertyChanged
    {
        private string _periodName = string.Empty;
        private int _periodID;
        private bool _isSelected;

        public string PeriodName
        {
            get { return _periodName; }
            set
            {
                OnPropertyChanged(value, ref _periodName, nameof(PeriodName));
            }
        }

        public int PeriodID
        {
            get { return _periodID; }
            set
            {
                OnPropertyChanged(value, ref _periodID, nameof(PeriodID));
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                OnPropertyChanged(value, ref _isSelected, nameof(IsSelected));
            }
        }
    }
}
