/*
 * Shows the grid strategy settings as a borderless, draggable 381 by 200 window centred on its
 * owner, with a custom header holding a title and a close button above a GridStrategySettingPage.
 */
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product.CustomControls.Strategy;

public class GridStrategySettingWindow : TradeWindow
{
	public FlightSystemButton closeButton = new() { ButtonType = FlightSystemButtonType.Close };

	public GridStrategySettingWindow() : base(false)
	{
		HideCaptionBar();
		Height = 200;
		Width = 381;
		WindowStartupLocation = WindowStartupLocation.CenterOwner;
		EnableDragging();

		var stackPanel = new StackPanel();
		stackPanel.SetBackgroundKey(BrushKeys.F1);
		// A resource reference rather than a fixed brush, so the text colour follows the resource
		// if it is replaced at run time.
		stackPanel.SetResourceReference(ForegroundProperty, BrushKeys.C2);
		// Set on the window so the header label and the settings page inherit this size.
		FontSize = 13;

		// LastChildFill is off so the close button, added last, stays at its docked right edge
		// instead of stretching over the remaining width.
		var dockPanel1 = new DockPanel
		{
			Height = 30,
			LastChildFill = false
		};
		dockPanel1.SetBackgroundKey(BrushKeys.F3);

		var label = new Label
		{
			Content = "网格策略设置",
			FontWeight = FontWeights.ExtraBold,
			VerticalAlignment = VerticalAlignment.Center,
			Margin = new Thickness(5, 0, 0, 0)
		};
		dockPanel1.AddChild(label, Dock.Left);
		dockPanel1.AddChild(closeButton, Dock.Right);
		closeButton.Click += CloseButton_Click;
		stackPanel.Children.Add(dockPanel1);
		stackPanel.Children.Add(new GridStrategySettingPage());
		Content = stackPanel;
	}

	private void CloseButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}
}
