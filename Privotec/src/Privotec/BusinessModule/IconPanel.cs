/*
 * Builds one fixed-width icon row: the icon, then a read-only name box whose text is what the
 * filter matches against.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.BusinessModule;

public class IconPanel : StackPanel
{
	private const int ITEM_WIDTH = 300;
	
	private TextBox _iconDetail;

	public IconPanel()
	{
		Orientation = Orientation.Horizontal;
		Width = ITEM_WIDTH;
	}

	public void AddIcon(UIElement icon)
	{
		Children.Add(icon);
	}

	public void AddText(string iconName)
	{
		_iconDetail = new TextBox
		{
			Text = iconName.ToString(),
			Margin = new Thickness(0, 4, 0, 4),
			VerticalAlignment = VerticalAlignment.Center,
			IsReadOnly = true,
			TextAlignment = TextAlignment.Left,
			Background = Brushes.Transparent
		};

		Children.Add(_iconDetail);
	}

	public bool IsFiltered(string name)
	{
		// Case-sensitive substring match, and null or empty text shows every entry. This needs
		// AddText to have run first, because _iconDetail is set only there. Returns true when the
		// entry ends up hidden.
		if (string.IsNullOrEmpty(name) || _iconDetail.Text.Contains(name))
		{
			Visibility = Visibility.Visible;
		}
		else
		{
			Visibility = Visibility.Collapsed;
		}

		return Visibility != Visibility.Visible;
	}
}
