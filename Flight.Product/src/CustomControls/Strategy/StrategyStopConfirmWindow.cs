/*
 * Hosts StrategyStopConfirmPage in a borderless, draggable 360 by 150 window owned by the
 * application's main window, with its title taken from the strategy type's description. The page's
 * Close event becomes the window's DialogResult before the window closes, so a caller that opens
 * it as a dialog learns which button was pressed.
 */
using Flight.Base;
using Privotec.CompositeControl;
using Privotec.UI.Controls;
using Privotec.UI;
using Privotec.Util;
using System.Windows;
using System.Windows.Controls;

namespace Flight.Product.CustomControls.Strategy;

public class StrategyStopConfirmWindow : TradeWindow
{
	private StrategyStopConfirmPage page;

	public StrategyStopConfirmWindow(StrategyType strategyType) : base(false)
	{
		HideCaptionBar();
		Height = 150;
		Width = 360;
		WindowStartupLocation = WindowStartupLocation.CenterOwner;
		EnableDragging();
        // CenterOwner above needs an owner, and the main window is supplied here.
        Owner = Application.Current.MainWindow;

        var stackPanel = new StackPanel();
		stackPanel.SetBackgroundKey(BrushKeys.F1);
		stackPanel.SetResourceReference(ForegroundProperty, BrushKeys.C1);
		Title = strategyType.GetDescription() + "提示";

		var dockHeader = new DockPanel
		{
			Height = 30,
			LastChildFill = false
		};
		dockHeader.SetBackgroundKey(BrushKeys.F3);

		var label = new Label
		{
			Content = strategyType.GetDescription() + "结束提示",
			FontWeight = FontWeights.ExtraBold,
			VerticalAlignment = VerticalAlignment.Center,
			Margin = new Thickness(5, 0, 0, 0)
        };
		dockHeader.AddChild(label, Dock.Left);
		stackPanel.Children.Add(dockHeader);

		page = new StrategyStopConfirmPage();
		page.Close += Page_Close;
		stackPanel.Children.Add(page);
		Content = stackPanel;
	}

	/// <summary>
	/// Empty defaults pass through to the page, which then keeps its own button captions.
	/// </summary>
	public void SetContent(string message, string okBtnContent = "", string cancelBtnContent = "")
	{
		page.SetContent(message, okBtnContent, cancelBtnContent);
	}
	private void Page_Close(bool result)
	{
		DialogResult = result;
		Close();
	}
}
