/*
 * Row data for a follow-price tick offset option, with a name, detail text and an integer offset
 * that raise change notifications when set, plus a plain Code key.
 */
using Flight.Base;
using Flight.BusinessModule;
using Jalsavan.Sdk;

namespace Flight.Product
{
    internal class CondFollowTickOffsetVM : NotifyPropertyChanged
    {
        private string _name;

        public string Name
        {
            get => _name;
            set => base.OnPropertyChanged(value, ref _name);
        }

        private string _detail;

        public string Detail
        {
            get => _detail;
            set => base.OnPropertyChanged(value, ref _detail);
        }

        /// <summary>
        /// Code is a plain auto-property, so changing it raises no notification and bound views
        /// will not refresh.
        /// </summary>
        public string Code
        {
            get; set;
        }

        private int _tickOffset;

        public int TickOffset
        {
            get => _tickOffset; set => base.OnPropertyChanged(value, ref _tickOffset);
        }
    }
}
