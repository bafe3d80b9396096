/*
 * Holds the bindable state for one asset-position setting entry, and every property setter raises
 * PropertyChanged with its own name so bound WPF elements refresh. An entry whose text is longer
 * than five characters counts as two columns wide. Such entries get a wider wrap panel and button
 * at construction, and SetDockPanelWidth doubles their dock panel width.
 */
using System.ComponentModel;
using System.Windows;

namespace Flight.Product.CustomControls;

internal class AssetPositionSettingItem : INotifyPropertyChanged
{
    private string text;
    private Visibility itemVis;
    private double wapPanelWidth = 100;
    private double buttonWidth = 90;
    private double dockPanelWidth;

    public AssetPositionSettingItem(int id, string name,Visibility visibility = Visibility.Visible)
    {
        Id = id;
        Text = name;
        // Text must already be set because IsTwoColumn reads it. A six-character name switches the
        // widths from 100 and 90 to 205 and 185. The button width goes through the field, so it
        // raises no notification.
        if (IsTwoColumn())
        {
            WapPanelWidth = 205;
            buttonWidth = 185;
        }
        ItemVis = visibility;
    }

    public int Id { get; set; }

    public string Text
    {
        get=> text;
        set
        {
            text = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
        }
    }

    public Visibility ItemVis
    {
        get => itemVis;
        set
        {
            itemVis = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ItemVis"));
        }
    }

    public double WapPanelWidth
    {
        get => wapPanelWidth;
        set
        {
            wapPanelWidth = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WapPanelWidth"));
        }
    }

    public double DockPanelWidth
    {
        get => dockPanelWidth;
        set
        {
            dockPanelWidth = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DockPanelWidth"));
        }
    }

    public double ButtonWidth
    {
        get => buttonWidth;
        set
        {
            buttonWidth = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ButtonWidth"));
        }
    }

    /// <summary>
    /// The width passed in is a single column's width. For example, 120 with a six-character text
    /// gives DockPanelWidth 240, and 120 with a five-character text gives 120.
    /// </summary>
    public void SetDockPanelWidth(int width)
    {
        if (IsTwoColumn())
        {
            DockPanelWidth = width *2;
        }
        else
        {
            DockPanelWidth = width;
        }
    }

    public bool IsTwoColumn()
    {
        // The comparison is strict, so exactly five characters stays one column. A null Text
        // throws a NullReferenceException here.
        return Text.Length > 5;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
