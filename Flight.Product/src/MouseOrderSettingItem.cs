/*
 * Represents one entry in the mouse-order settings list as a bindable object. Each property setter
 * stores its value and raises PropertyChanged with that property's name so bound controls refresh.
 * The length of Text decides whether the entry uses a two-column layout, which widens the button
 * and doubles the dock panel width given to SetDockPanelWidth.
 */
using System.ComponentModel;
using System.Windows;

namespace Flight.Product;

/// <summary>
/// 鼠标下单设置子项
/// </summary>
class MouseOrderSettingItem : INotifyPropertyChanged
{
    /// <summary>
    /// id
    /// </summary>
    public int Id { get; set; }

    private string _text;
    /// <summary>
    /// 名称
    /// </summary>
    public string Text
    {
        get => _text;
        set
        {
            _text = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
        }
    }

    private Visibility _itemVis;
    public Visibility ItemVis 
    {
        get => _itemVis;
        set 
        {
            _itemVis = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ItemVis)));
        }
    }

    private double _wapPanelWidth = 85;
    public double WapPanelWidth
    {
        get => _wapPanelWidth;
        set
        {
            _wapPanelWidth = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WapPanelWidth)));
        }
    }

    private double _dockPanelWidth;
    public double DockPanelWidth
    {
        get => _dockPanelWidth;
        set
        {
            _dockPanelWidth = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DockPanelWidth)));
        }
    }

    private double _buttonWidth = 70;
    public double ButtonWidth
    {
        get => _buttonWidth;
        set
        {
            _buttonWidth = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ButtonWidth)));
        }
    }

    public MouseOrderSettingItem(int id, string name, Visibility visibility=Visibility.Visible)
    {
        Id = id;
        Text = name;
        // Must come after Text is set, because IsTwoColumn reads Text.
        if (IsTwoColumn())
        {
            WapPanelWidth = 85;
            // Writes the field directly, so no PropertyChanged is raised for ButtonWidth here.
            _buttonWidth = 78;
        }
        ItemVis = visibility;
    }

    public void SetDockPanelWidth(int width)
    {
        if (IsTwoColumn())
        {
            // For example, a width of 100 with a four-character Text gives 200.
            DockPanelWidth = width * 2;
        }
        else
        {
            DockPanelWidth = width;
        }
    }

    public bool IsTwoColumn()
    {
        // A four-character name counts as two-column; a three-character name does not.
        return Text.Length>3;
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
