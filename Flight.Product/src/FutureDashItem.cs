using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Privotec.UI;

namespace Flight.Product
{
    /// <summary>
    /// One cell of the futures dashboard (FutureDashWidget): a quote field's name and its value
    /// text, bound by the widget's cell template. The placeholder cell (a bad field) shows
    /// "更多" and opens the list of the cells that do not fit.
    /// </summary>
    public class FutureDashItem : INotifyPropertyChanged
    {
        private readonly bool _isStatic;
        private int _columnWidth;
        private string _number;
        private string _numberForeground = BrushKeys.C2;
        private double _numberFontSize = 13;
        private Visibility _itemVis = Visibility.Visible;
        private double _dockPanelWidth;

        /// <param name="field">The quote field the cell shows.</param>
        /// <param name="isStatic">A value that does not move in the session (the price limits) or the placeholder.</param>
        /// <param name="needRequest">Whether the widget requests and subscribes the field's value.</param>
        public FutureDashItem(Privotec.Core.Field field, bool isStatic, bool needRequest = true)
        {
            Field = field;
            _isStatic = isStatic;
            NeedRequest = needRequest;
            Text = field.IsBad ? string.Empty : field.Name;
            _number = field.IsBad ? "更多" : "--";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Privotec.Core.Field Field { get; }

        public bool NeedRequest { get; }

        public string Text { get; }

        public Visibility TextVis => Field.IsBad ? Visibility.Collapsed : Visibility.Visible;

        public string Number
        {
            get => _number;
            set => Set(ref _number, value);
        }

        /// <summary>The brush key of the value text.</summary>
        public string NumberForeground
        {
            get => _numberForeground;
            set => Set(ref _numberForeground, value);
        }

        public double NumberFontSize
        {
            get => _numberFontSize;
            set => Set(ref _numberFontSize, value);
        }

        public Visibility ItemVis
        {
            get => _itemVis;
            set => Set(ref _itemVis, value);
        }

        public double DockPanelWidth
        {
            get => _dockPanelWidth;
            private set => Set(ref _dockPanelWidth, value);
        }

        /// <summary>
        /// Sizes the cell to one column of the dashboard's grid, or two when its name and value do
        /// not fit in one.
        /// </summary>
        public void SetDockPanelWidth(int columnWidth)
        {
            _columnWidth = columnWidth;
            DockPanelWidth = IsTwoColumn() ? columnWidth * 2 : columnWidth;
        }

        /// <summary>
        /// Whether the name and the value, at the value's font size and the cell's padding (3 on
        /// each side of both texts), are wider than one column.
        /// </summary>
        public bool IsTwoColumn()
        {
            if (Field.IsBad || _columnWidth <= 0)
            {
                return false;
            }
            return ((Text?.Length ?? 0) + (Number?.Length ?? 0)) * NumberFontSize + 12 > _columnWidth;
        }

        /// <summary>A cell of the same field and state, for the list of the cells that do not fit.</summary>
        public FutureDashItem Copy()
        {
            var copy = new FutureDashItem(Field, _isStatic, NeedRequest)
            {
                Number = Number,
                NumberForeground = NumberForeground,
                NumberFontSize = NumberFontSize,
                ItemVis = ItemVis,
            };
            copy.SetDockPanelWidth(_columnWidth);
            return copy;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
