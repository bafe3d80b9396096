/*
 * Shows a single floating toolbar for editing the style of the chart drawings that are currently
 * selected. ShowToolBar saves any pending edits from the previous selection and picks which style
 * controls to show through a category bitmask in SetIconsVisibility. It then places the window at
 * a remembered offset inside the screen's working area and only after that stores the new
 * selection and chart function. Each style handler writes its value to every selected graphic,
 * copies it into the new-line defaults where enabled, refreshes the chart and sets the dirty flag.
 * SaveGraphicsXmlAndProperty writes those edits out when the selection changes, the toolbar hides
 * or an empty selection arrives. Close requests are cancelled, so the single instance from
 * GetInstance is reused.
 */
using Drawing.Abstraction.Manager;
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.UI;
using Privotec.DrawLineTool.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;
using ScreenHelper = Privotec.Util.ScreenHelper;
using Privotec.DrawLineTool.Model;

namespace Privotec.DrawLineTool.UIControl
{
	/// <summary>
	/// Interaction logic for DrawlineHoverToolBarWindow.xaml
	/// </summary>
	public partial class DrawlineHoverToolBarWindow : Window
	{
		/// <summary>
		/// Selection being edited. It is null while hidden and during ShowToolBar's repositioning,
		/// and every edit handler returns early on null, so events raised in those windows are
		/// ignored.
		/// </summary>
		private List<GraphicsBase> _curGraphics;
		/// <summary>
		/// Chart whose drawing is refreshed after each edit. ShowToolBar sets it and HideToolBar
		/// clears it.
		/// </summary>
		private DrawLineChartFunction _chartFunction;
		/// <summary>
		/// Dirty flag. Every edit, lock and unlock handler sets it, and SaveGraphicsXmlAndProperty
		/// clears it before writing, so one flush happens per batch of edits.
		/// </summary>
		private bool _needSaveToFile;
        /// <summary>
        /// Gate for GetInstance: while this is false and no instance exists yet, GetInstance
        /// returns null instead of building a window.
        /// </summary>
        public static bool AllowInitialization { get; set; }

        /// <summary>
        /// Shared toolbar instance. It is cleared only in Window_Closed.
        /// </summary>
        private static DrawlineHoverToolBarWindow _instance;

	    /// <summary>
	    /// Offset of the window's top-left corner from its screen's working area, not an absolute
	    /// position. For example, Left 2020 and Top 150 on a screen whose working area starts at
	    /// (1920, 0) gives an offset of (100, 150).
	    /// </summary>
	    public Point ToolWindowPosition { get; set; }

		/// <summary>
		/// The constructor is private, so windows come only from GetInstance. The saved position is
		/// read once, right after the XAML is built.
		/// </summary>
		private DrawlineHoverToolBarWindow()
		{
			InitializeComponent();
			LoadConfigs();
		}

		/// <summary>
		/// Returns the existing instance, or creates one only when AllowInitialization is true.
		/// Callers can receive null before initialization is allowed.
		/// </summary>
		public static DrawlineHoverToolBarWindow GetInstance()
		{
			if (_instance == null && AllowInitialization)
			{
				_instance = new DrawlineHoverToolBarWindow();
			}
			return _instance;
		}

		/// <summary>
		/// Hover highlight that swaps the border background between two theme brushes. The sender
		/// is expected to be a Border.
		/// </summary>
		private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			(sender as Border).Background = Theme.Brushes[BrushKeys.F4];
		}

		private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			(sender as Border).Background = Theme.Brushes[BrushKeys.F3];
		}

		/// <summary>
		/// Every close request is cancelled, so the window object survives. The toolbar leaves the
		/// screen through Hide in HideToolBar, DeleteLine and ShowToolBar instead.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
		}

		/// <summary>
		/// Drops the owner and the singleton so that the next GetInstance builds a fresh window.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			Owner = null;
			_instance = null;
		}

		/// <summary>
		/// On hiding, the owner link is dropped; ShowToolBar assigns an owner again the next time
		/// the toolbar is shown.
		/// </summary>
		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!((bool)e.NewValue))
			{
				Owner = null;
			}
		}

		/// <summary>
		/// DragMove throws if the left button is not actually down, so both the changed button and
		/// the live button state are checked first.
		/// </summary>
		private void DragBorder_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		/// <summary>
		/// Line color change. Every edit handler below follows the same pattern: write to all
		/// selected graphics, copy into new-line defaults, refresh once, then mark dirty and log an
		/// action. With an empty list nothing is marked dirty, but the chart is still refreshed.
		/// </summary>
		private void ColorAndOpacityCtl_BrushKeyChangedEvent(ColorAndOpacityButton arg1, string brushKey)
		{
			if (_curGraphics == null)
			{
				return;
			}
			bool anyChanged = false;
			foreach (var current in _curGraphics)
			{
				current.LineBrushKey = brushKey;
				anyChanged = true;
				// When the tool type identified by the graphic's ID has its apply-to-new-lines
				// flag set, the edited graphic's properties also become the defaults for new lines
				// of that tool.
				bool propertyApplyNewLineValue = NewLinePropertyManger.GetPropertyApplyNewLineValue(current.ID);
				if (propertyApplyNewLineValue)
				{
					NewLinePropertyManger.SetNewLineProperty(current, propertyApplyNewLineValue);
				}
			}
			// A single refresh after the loop covers all edited graphics.
			_chartFunction.RefreshDrawing();
			if (anyChanged)
			{
				this._needSaveToFile = true;
				// Reports a three-part action label for this edit to the page action log.
				DrawlineCbasControl.SendActionInPage(new[] { "画线", "线条颜色", "修改" });
			}
		}

		/// <summary>
		/// Line opacity change, applied with the same write, copy, refresh and flag steps as the
		/// line color handler.
		/// </summary>
		private void ColorAndOpacityCtl_OpacityChangedEvent(ColorAndOpacityButton arg1, double opacity)
		{
			if (_curGraphics == null)
			{
				return;
			}
			bool anyChanged = false;
			foreach (var current in _curGraphics)
			{
				current.LineOpacity = opacity;
				anyChanged = true;
				bool propertyApplyNewLineValue = NewLinePropertyManger.GetPropertyApplyNewLineValue(current.ID);
				if (propertyApplyNewLineValue)
				{
					NewLinePropertyManger.SetNewLineProperty(current, propertyApplyNewLineValue);
				}
			}
			_chartFunction.RefreshDrawing();
			if (anyChanged)
			{
				this._needSaveToFile = true;
				DrawlineCbasControl.SendActionInPage(new[] { "画线", "线条透明度", "修改" });
			}
		}

		/// <summary>
		/// Background color change. It writes the background brush key to each selected graphic.
		/// </summary>
		private void MosaicColorAndOpacityCtl_BrushKeyChangedEvent(MosaicColorAndOpacityButton arg1, string brushKey)
		{
			if (_curGraphics == null)
			{
				return;
			}
			bool anyChanged = false;
			foreach (var current in _curGraphics)
			{
				current.BackgroundBrushKey = brushKey;
				// The three arrow marker types also take the same key as their line brush, so
				// their outline follows the background color.
				if (current is GraphicsArrowMarkDown || current is GraphicsArrowMarker || current is GraphicsArrowMarkUp)
				{
					current.LineBrushKey = brushKey;
				}
				anyChanged = true;
				bool propertyApplyNewLineValue = NewLinePropertyManger.GetPropertyApplyNewLineValue(current.ID);
				if (propertyApplyNewLineValue)
				{
					NewLinePropertyManger.SetNewLineProperty(current, propertyApplyNewLineValue);
				}
			}
			_chartFunction.RefreshDrawing();
			if (anyChanged)
			{
				this._needSaveToFile = true;
				DrawlineCbasControl.SendActionInPage(new[] { "画线", "背景颜色", "修改" });
			}
		}

		/// <summary>
		/// Background opacity change; only BackgroundOpacity is written, the line opacity is left
		/// as it is.
		/// </summary>
		private void MosaicColorAndOpacityCtl_OpacityChangedEvent(MosaicColorAndOpacityButton arg1, double opacity)
		{
			if (_curGraphics == null)
			{
				return;
			}
			bool anyChanged = false;
			foreach (var current in _curGraphics)
			{
				current.BackgroundOpacity = opacity;
				anyChanged = true;
				bool propertyApplyNewLineValue = NewLinePropertyManger.GetPropertyApplyNewLineValue(current.ID);
				if (propertyApplyNewLineValue)
				{
					NewLinePropertyManger.SetNewLineProperty(current, propertyApplyNewLineValue);
				}
			}
			_chartFunction.RefreshDrawing();
			if (anyChanged)
			{
				this._needSaveToFile = true;
				DrawlineCbasControl.SendActionInPage(new[] { "画线", "背景透明度", "修改" });
			}
		}

		/// <summary>
		/// Line thickness change. The integer from the control is written as the graphic's
		/// LineThickness.
		/// </summary>
		private void LineThicknessCtl_LineThicknessChangedEvent(LineThicknessSelectButton arg1, int thickness)
		{
			if (_curGraphics == null)
			{
				return;
			}
			bool anyChanged = false;
			foreach (var current in _curGraphics)
			{
				current.LineThickness = thickness;
				anyChanged = true;
				bool propertyApplyNewLineValue = NewLinePropertyManger.GetPropertyApplyNewLineValue(current.ID);
				if (propertyApplyNewLineValue)
				{
					NewLinePropertyManger.SetNewLineProperty(current, propertyApplyNewLineValue);
				}
			}
			_chartFunction.RefreshDrawing();
			if (anyChanged)
			{
				this._needSaveToFile = true;
				DrawlineCbasControl.SendActionInPage(new[] { "画线", "线条粗细", "修改" });
			}
		}

		/// <summary>
		/// Dash style change. The integer line type is stored in DashLineType.
		/// </summary>
		private void LineTypeCtl_LineTypeChangedEvent(LineTypeSelectButton arg1, int lineType)
		{
			if (_curGraphics == null)
			{
				return;
			}
			bool anyChanged = false;
			foreach (var current in _curGraphics)
			{
				current.DashLineType = lineType;
				anyChanged = true;
				bool propertyApplyNewLineValue = NewLinePropertyManger.GetPropertyApplyNewLineValue(current.ID);
				if (propertyApplyNewLineValue)
				{
					NewLinePropertyManger.SetNewLineProperty(current, propertyApplyNewLineValue);
				}
			}
			_chartFunction.RefreshDrawing();
			if (anyChanged)
			{
				this._needSaveToFile = true;
				DrawlineCbasControl.SendActionInPage(new[] { "画线", "虚线类型", "修改" });
			}
		}

		/// <summary>
		/// Text color change. This control is made visible only for the text and marker category
		/// (mask 8), and each item is treated as a GraphicsTextBase.
		/// </summary>
		private void FontColorSelectCtl_BrushKeyChangedEvent(FontColorSelectButton arg1, string brushKey)
		{
			if (_curGraphics == null)
			{
				return;
			}
			bool anyChanged = false;
			foreach (var current in _curGraphics)
			{
				(current as GraphicsTextBase).TextFontBrushKey = brushKey;
				anyChanged = true;
				bool propertyApplyNewLineValue = NewLinePropertyManger.GetPropertyApplyNewLineValue(current.ID);
				if (propertyApplyNewLineValue)
				{
					NewLinePropertyManger.SetNewLineProperty(current, propertyApplyNewLineValue);
				}
			}
			_chartFunction.RefreshDrawing();
			if (anyChanged)
			{
				this._needSaveToFile = true;
				DrawlineCbasControl.SendActionInPage(new[] { "画线", "文本颜色", "修改" });
			}
		}

		/// <summary>
		/// Font size change. Unlike the other handlers, it refreshes through each graphic's own
		/// ChartFunction inside the loop rather than through _chartFunction once afterwards.
		/// </summary>
		private void FontSizeCtl_FontSizeChangedEvent(FontSizeSelectButton arg1, double fontSize)
		{
			if (_curGraphics == null)
			{
				return;
			}
			bool anyChanged = false;
			foreach (var current in _curGraphics)
			{
				(current as GraphicsTextBase).TextFontSize = fontSize;
				current.ChartFunction.RefreshDrawing();
				anyChanged = true;
				bool propertyApplyNewLineValue = NewLinePropertyManger.GetPropertyApplyNewLineValue(current.ID);
				if (propertyApplyNewLineValue)
				{
					NewLinePropertyManger.SetNewLineProperty(current, propertyApplyNewLineValue);
				}
			}
			if (anyChanged)
			{
				this._needSaveToFile = true;
				DrawlineCbasControl.SendActionInPage(new[] { "画线", "字体大小", "修改" });
			}
		}

		/// <summary>
		/// Opens the full property settings for the first selected graphic through the manager's
		/// current function.
		/// </summary>
		private void SettingBorder_MouseUp(object sender, MouseButtonEventArgs e)
		{
			DrawlineManager.GetInstance().CurrentFunc.SetDrawlineProperty(_curGraphics.FirstOrDefault());
		}

		/// <summary>
		/// Locks every selected graphic, swaps the lock button for the unlock button and hides the
		/// anchor value window.
		/// </summary>
		private void LockIcon_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (_curGraphics == null)
			{
				return;
			}
			foreach (GraphicsBase current in _curGraphics)
			{
				current.Locked = true;
			}
			_chartFunction.RefreshDrawing();
			this._needSaveToFile = true;
			this.LockBorder.Visibility = System.Windows.Visibility.Hidden;
			this.UnlockBorder.Visibility = System.Windows.Visibility.Visible;
			AnchorPointValueWindow.GetInstance().HidePointValueWindow();
			DrawlineCbasControl.SendActionInPage(new[] { "画线", "锁定" });
		}

		/// <summary>
		/// Unlocks every selected graphic and restores the lock button. The anchor value window is
		/// left as it is.
		/// </summary>
		private void UnlockBorder_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (_curGraphics == null)
			{
				return;
			}
			foreach (GraphicsBase current in _curGraphics)
			{
				current.Locked = false;
			}
			_chartFunction.RefreshDrawing();
			this._needSaveToFile = true;
			this.LockBorder.Visibility = System.Windows.Visibility.Visible;
			this.UnlockBorder.Visibility = System.Windows.Visibility.Hidden;
			DrawlineCbasControl.SendActionInPage(new[] { "画线", "解锁" });
		}

		/// <summary>
		/// Delete button; it shares DeleteLine with the Delete key and also logs a delete action.
		/// </summary>
		private void DeleteIcon_MouseUp(object sender, MouseButtonEventArgs e)
		{
			DeleteLine();
			DrawlineCbasControl.SendActionInPage(new[] { "画线", "删除" });
		}

		/// <summary>
		/// Stores the offset relative to the working area of the screen that holds the window's
		/// top-left corner. ShowToolBar can then reapply it on whichever screen the mouse is on,
		/// and LoadConfigs reads the saved text back by splitting it on a comma.
		/// </summary>
		private void Window_LocationChanged(object sender, EventArgs e)
		{
			var area = Privotec.Util.ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(
				new System.Drawing.Point((int)Left, (int)Top));
			ToolWindowPosition = new Point(Left - area.Left, Top - area.Top);
			DrawlineConfigSetting.SaveInitProfile(DrawlineConfigNames.DrawLineHoverToolWindowPosition.ToString(), ToolWindowPosition.ToString());
		}

		/// <summary>
		/// Every key is marked handled here. Delete deletes the selection and Escape hides the
		/// toolbar; any other key is passed to DrawLineToolInit together with the current function,
		/// so the chart's key handling still sees it.
		/// </summary>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
			if (e.Key == Key.Delete)
			{
				DeleteLine();
				return;
			}
			if (e.Key == Key.Escape)
			{
				EscExcute();
				return;
			}
			DrawLineToolInit.Instance.InvokePreviewKeyDown(DrawlineManager.GetInstance().CurrentFunc, e);
		}

		/// <summary>
		/// On a missing or malformed value, ToolWindowPosition stays at (0, 0). ShowToolBar rejects
		/// that offset because it requires X and Y greater than zero, and centers the toolbar
		/// instead.
		/// </summary>
		private void LoadConfigs()
		{
			string value = DrawlineConfigSetting.GetInitProfile(DrawlineConfigNames.DrawLineHoverToolWindowPosition.ToString());
			if (!string.IsNullOrEmpty(value))
			{
				string[] array = value.Split(new[] { ',' });
				double x, y;
				if (array.Length >= 2 && double.TryParse(array[0], out x) && double.TryParse(array[1], out y))
				{
					ToolWindowPosition = new Point(x, y);
				}
			}
		}

		/// <summary>
		/// Chooses which style controls to show from the categories present in the selection. Bit 2
		/// marks plain lines, 4 marks shapes with a fill, 8 marks text and markers, and 16 marks
		/// ruler-style tools. Tool IDs not listed add no bit. Mixed selections combine bits: for
		/// example, Line plus Rectangle gives 6, and Text plus Line gives 10, which falls to the
		/// default and hides every style control.
		/// </summary>
		private void SetIconsVisibility(List<GraphicsBase> graphicsBases)
		{
			uint styleMask = 0u;
			// Set when at least one item is unlocked. The lock button is offered in that case; the
			// unlock button appears only when all items are locked.
			bool anyUnlocked = false;
			foreach (GraphicsBase current in graphicsBases)
			{
				if (!current.Locked)
				{
					anyUnlocked = true;
				}

				switch (current.ID)
				{
					// Line tools: line color, thickness and dash type.
					case (int)ToolType.Line:
					case (int)ToolType.PeriodLine:
					case (int)ToolType.FibPeriodLine:
					case (int)ToolType.ParallelLine:
					case (int)ToolType.ChannelLine:
					case (int)ToolType.HalfLine:
					case (int)ToolType.StraightLine:
					case (int)ToolType.HorizonLine:
					case (int)ToolType.VerticalLine:
					case (int)ToolType.Lang8Line:
					case (int)ToolType.Lang5Line:
					case (int)ToolType.Lang3Line:
					case (int)ToolType.PathLine:
					case (int)ToolType.ArrowLine:
					case (int)ToolType.ResistanceArchLine:
					case (int)ToolType.JiangEnAngleLine:
					case (int)ToolType.WaveRuler:
					case (int)ToolType.FenceLine:
					case (int)ToolType.Graffiti:
					case (int)ToolType.BullProfitLine:
					case (int)ToolType.BearProfitLine:
						styleMask |= 2u;
						continue;
					// Shapes: line controls plus the background color control.
					case (int)ToolType.Ellipse:
					case (int)ToolType.Rectangle:
					case (int)ToolType.TrueCircle:
					case (int)ToolType.TimeRuler:
					case (int)ToolType.Triangle:
					case (int)ToolType.AmplitudeRuler:
					case (int)ToolType.NewBoxLine:
					case (int)ToolType.FlagChannelLine:
						styleMask |= 4u;
						continue;
					// Text and arrow markers: font color, font size and background color.
					case (int)ToolType.ArrowMarkUp:
					case (int)ToolType.ArrowMarkDown:
					case (int)ToolType.Text:
					case (int)ToolType.Callout:
					case (int)ToolType.ArrowMarker:
						styleMask |= 8u;
						continue;
					// Ruler-style tools: line color and thickness only.
					case (int)ToolType.GoldenSectionLine:
					case (int)ToolType.PercentageLine:
					case (int)ToolType.RegressionTrend:
					case (int)ToolType.SpeedResistance:
					case (int)ToolType.TargetMeasureLine:
					case (int)ToolType.AndrewPichforkLine:
						styleMask |= 16u;
						continue;
				}
			}
			switch (styleMask)
			{
				case 2u:
					ColorAndOpacityCtl.Visibility = System.Windows.Visibility.Visible;
					FontColorSelectCtl.Visibility = System.Windows.Visibility.Hidden;
					MosaicColorAndOpacityCtl.Visibility = System.Windows.Visibility.Hidden;
					LineThicknessCtl.Visibility = System.Windows.Visibility.Visible;
					LineTypeCtl.Visibility = System.Windows.Visibility.Visible;
					FontSizeCtl.Visibility = System.Windows.Visibility.Hidden;
					SettingBorder.Visibility = System.Windows.Visibility.Visible;
					// With one item, its current values are loaded into the controls. With several
					// items, settings are hidden and thickness and type are set to -1 instead of
					// any one item's value.
					if (graphicsBases.Count == 1)
					{
						GraphicsBase graphicsBase = graphicsBases[0];
						if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
						{
							ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
						}
						else
						{
							// An empty line brush key falls back to Red6 in the color control.
							ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
						}
						ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;
						LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
						LineTypeCtl.LineType = graphicsBase.DashLineType;
					}
					else
					{
						SettingBorder.Visibility = System.Windows.Visibility.Hidden;
						LineThicknessCtl.LineThickness = -1;
						LineTypeCtl.LineType = -1;
					}
					break;

				case 4u:
					ColorAndOpacityCtl.Visibility = System.Windows.Visibility.Visible;
					FontColorSelectCtl.Visibility = System.Windows.Visibility.Hidden;
					MosaicColorAndOpacityCtl.Visibility = System.Windows.Visibility.Visible;
					LineThicknessCtl.Visibility = System.Windows.Visibility.Visible;
					LineTypeCtl.Visibility = System.Windows.Visibility.Visible;
					FontSizeCtl.Visibility = System.Windows.Visibility.Hidden;
					SettingBorder.Visibility = System.Windows.Visibility.Visible;
					if (graphicsBases.Count == 1)
					{
						GraphicsBase graphicsBase = graphicsBases[0];
						if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
						{
							ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
						}
						else
						{
							ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
						}
						ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;
						// The background key is copied only when it is non-empty; otherwise the
						// control keeps its previous key. The opacity is always copied.
						if (!string.IsNullOrEmpty(graphicsBase.BackgroundBrushKey))
						{
							MosaicColorAndOpacityCtl.BrushKey = graphicsBase.BackgroundBrushKey;
						}
						MosaicColorAndOpacityCtl.ColorOpacity = graphicsBase.BackgroundOpacity;
						LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
						LineTypeCtl.LineType = graphicsBase.DashLineType;
					}
					else
					{
						SettingBorder.Visibility = System.Windows.Visibility.Hidden;
						LineThicknessCtl.LineThickness = -1;
						LineTypeCtl.LineType = -1;
					}
					break;

				case 8u:
					ColorAndOpacityCtl.Visibility = System.Windows.Visibility.Hidden;
					FontColorSelectCtl.Visibility = System.Windows.Visibility.Visible;
					MosaicColorAndOpacityCtl.Visibility = System.Windows.Visibility.Visible;
					LineThicknessCtl.Visibility = System.Windows.Visibility.Hidden;
					LineTypeCtl.Visibility = System.Windows.Visibility.Hidden;
					FontSizeCtl.Visibility = System.Windows.Visibility.Visible;
					SettingBorder.Visibility = System.Windows.Visibility.Visible;
					if (graphicsBases.Count == 1)
					{
						GraphicsBase graphicsBase = graphicsBases[0];
						// Text and marker selections read font color and size through
						// GraphicsTextBase.
						if (!string.IsNullOrEmpty((graphicsBase as GraphicsTextBase).TextFontBrushKey))
						{
							FontColorSelectCtl.BrushKey = (graphicsBase as GraphicsTextBase).TextFontBrushKey;
						}
						if (!string.IsNullOrEmpty(graphicsBase.BackgroundBrushKey))
						{
							MosaicColorAndOpacityCtl.BrushKey = graphicsBase.BackgroundBrushKey;
						}
						MosaicColorAndOpacityCtl.ColorOpacity = graphicsBase.BackgroundOpacity;
						FontSizeCtl.TextFontSize = (graphicsBase as GraphicsTextBase).TextFontSize;
					}
					else
					{
						SettingBorder.Visibility = System.Windows.Visibility.Hidden;
					}
					break;

				// Any mask listed here shows only line color and thickness. Bit 16 combined with
				// line or shape bits (18, 20) lands here.
				case 16u:
				case 18u:
				case 20u:
				case 34u:
				case 36u:
				case 38u:
				case 48u:
				case 50u:
				case 52u:
					ColorAndOpacityCtl.Visibility = System.Windows.Visibility.Visible;
					FontColorSelectCtl.Visibility = System.Windows.Visibility.Hidden;
					MosaicColorAndOpacityCtl.Visibility = System.Windows.Visibility.Hidden;
					LineThicknessCtl.Visibility = System.Windows.Visibility.Visible;
					LineTypeCtl.Visibility = System.Windows.Visibility.Hidden;
					FontSizeCtl.Visibility = System.Windows.Visibility.Hidden;
					// The settings button appears only for a single item from the ruler category
					// alone (mask exactly 16).
					if (styleMask == 16u && graphicsBases.Count == 1)
					{
						SettingBorder.Visibility = System.Windows.Visibility.Visible;
					}
					else
					{
						SettingBorder.Visibility = System.Windows.Visibility.Hidden;
					}
					if (graphicsBases.Count == 1)
					{
						GraphicsBase graphicsBase = graphicsBases[0];
						if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
						{
							ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
						}
						else
						{
							ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
						}
						ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;
						LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
					}
					else
					{
						LineThicknessCtl.LineThickness = -1;
					}
					break;

				// Lines mixed with shapes show the line controls but no background control, and
				// settings stay hidden even for one item.
				case 6u:
					ColorAndOpacityCtl.Visibility = System.Windows.Visibility.Visible;
					FontColorSelectCtl.Visibility = System.Windows.Visibility.Hidden;
					MosaicColorAndOpacityCtl.Visibility = System.Windows.Visibility.Hidden;
					LineThicknessCtl.Visibility = System.Windows.Visibility.Visible;
					LineTypeCtl.Visibility = System.Windows.Visibility.Visible;
					FontSizeCtl.Visibility = System.Windows.Visibility.Hidden;
					SettingBorder.Visibility = System.Windows.Visibility.Hidden;
					if (graphicsBases.Count == 1)
					{
						GraphicsBase graphicsBase = graphicsBases[0];
						if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
						{
							ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
						}
						else
						{
							ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
						}
						ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;
						LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
						LineTypeCtl.LineType = graphicsBase.DashLineType;
					}
					else
					{
						LineThicknessCtl.LineThickness = -1;
						LineTypeCtl.LineType = -1;
					}
					break;

				// Ruler tools mixed with both lines and shapes (16 + 4 + 2) show line color and
				// thickness, with settings hidden.
				case 22u:
					ColorAndOpacityCtl.Visibility = System.Windows.Visibility.Visible;
					FontColorSelectCtl.Visibility = System.Windows.Visibility.Hidden;
					MosaicColorAndOpacityCtl.Visibility = System.Windows.Visibility.Hidden;
					LineThicknessCtl.Visibility = System.Windows.Visibility.Visible;
					LineTypeCtl.Visibility = System.Windows.Visibility.Hidden;
					FontSizeCtl.Visibility = System.Windows.Visibility.Hidden;
					SettingBorder.Visibility = System.Windows.Visibility.Hidden;
					if (graphicsBases.Count == 1)
					{
						GraphicsBase graphicsBase = graphicsBases[0];
						if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
						{
							ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
						}
						else
						{
							ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
						}
						ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;
						LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
					}
					else
					{
						LineThicknessCtl.LineThickness = -1;
					}
					break;

				// Mask 32 shows line and background controls without the dash type control.
				case 32u:
					ColorAndOpacityCtl.Visibility = System.Windows.Visibility.Visible;
					FontColorSelectCtl.Visibility = System.Windows.Visibility.Hidden;
					MosaicColorAndOpacityCtl.Visibility = System.Windows.Visibility.Visible;
					LineThicknessCtl.Visibility = System.Windows.Visibility.Visible;
					LineTypeCtl.Visibility = System.Windows.Visibility.Hidden;
					FontSizeCtl.Visibility = System.Windows.Visibility.Hidden;
					SettingBorder.Visibility = System.Windows.Visibility.Visible;
					if (graphicsBases.Count == 1)
					{
						GraphicsBase graphicsBase = graphicsBases[0];
						if (!string.IsNullOrEmpty(graphicsBase.LineBrushKey))
						{
							ColorAndOpacityCtl.BrushKey = graphicsBase.LineBrushKey;
						}
						else
						{
							ColorAndOpacityCtl.BrushKey = BrushKeys.Red6;
						}
						ColorAndOpacityCtl.BrushOpacity = graphicsBase.LineOpacity;
						LineThicknessCtl.LineThickness = (int)graphicsBase.LineThickness;
						if (!string.IsNullOrEmpty(graphicsBase.BackgroundBrushKey))
						{
							MosaicColorAndOpacityCtl.BrushKey = graphicsBase.BackgroundBrushKey;
						}
						MosaicColorAndOpacityCtl.ColorOpacity = graphicsBase.BackgroundOpacity;
					}
					else
					{
						SettingBorder.Visibility = System.Windows.Visibility.Hidden;
						LineThicknessCtl.LineThickness = -1;
					}
					break;

				// Covers 0 (an empty or unlisted selection) and every combination not listed
				// above, such as text mixed with lines. All style controls are hidden, but lock
				// and delete stay available.
				default:
					ColorAndOpacityCtl.Visibility = System.Windows.Visibility.Hidden;
					FontColorSelectCtl.Visibility = System.Windows.Visibility.Hidden;
					MosaicColorAndOpacityCtl.Visibility = System.Windows.Visibility.Hidden;
					LineThicknessCtl.Visibility = System.Windows.Visibility.Hidden;
					LineTypeCtl.Visibility = System.Windows.Visibility.Hidden;
					FontSizeCtl.Visibility = System.Windows.Visibility.Hidden;
					SettingBorder.Visibility = System.Windows.Visibility.Hidden;
					break;
			}
			if (anyUnlocked)
			{
				this.LockBorder.Visibility = System.Windows.Visibility.Visible;
				this.UnlockBorder.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				this.LockBorder.Visibility = System.Windows.Visibility.Hidden;
				this.UnlockBorder.Visibility = System.Windows.Visibility.Visible;
			}
			// Delete is shown for every mask.
			this.DeleteBorder.Visibility = System.Windows.Visibility.Visible;
		}

		/// <summary>
		/// Deletes through the current function and clears the selection. The toolbar is then
		/// hidden directly with Hide, which skips HideToolBar's flush and popup closing.
		/// </summary>
		private void DeleteLine()
		{
			if (DrawlineManager.GetInstance().CurrentFunc != null)
			{
				DrawlineManager.GetInstance().CurrentFunc.DeleteGraphics(true);
			}
			this._curGraphics = null;
			base.Hide();
			AnchorPointValueWindow.GetInstance().HidePointValueWindow();
		}

		/// <summary>
		/// The flag is cleared before writing, so a null or empty selection simply discards the
		/// dirty state. Otherwise every item is marked Modified, and the XML is saved through the
		/// first item's ChartFunction before the new-line property file is written.
		/// </summary>
		private void SaveGraphicsXmlAndProperty()
		{
			if (this._needSaveToFile)
			{
				this._needSaveToFile = false;
				if (this._curGraphics != null && this._curGraphics.Count > 0)
				{
					foreach (var current in _curGraphics)
					{
						current.Modified = true;
					}

					if (this._curGraphics[0].ChartFunction != null)
					{
						DrawlineCloudStorageManager.GetInstance().SaveDataToXml(this._curGraphics[0].ChartFunction, true, true, true);
						NewLinePropertyManger.SaveNewLinePropertyFile();
					}
				}
			}
		}

		/// <summary>
		/// Escape hides the toolbar through HideToolBar, so pending edits are flushed.
		/// </summary>
		private void EscExcute()
		{
			this.HideToolBar();
		}

		/// <summary>
		/// An empty list flushes pending edits and hides the toolbar. If the chart has no applied
		/// local plan, the call returns and the toolbar stays as it was. Otherwise pending edits
		/// are flushed only when a different list object arrives; re-showing the same list instance
		/// keeps them pending.
		/// </summary>
		public void ShowToolBar(List<GraphicsBase> graphics, DrawLineChartFunction chartFunction, Window owner)
		{		
			if (graphics.Count == 0)
			{
				this.SaveGraphicsXmlAndProperty();
				base.Hide();
				return;
			}
			if (!chartFunction.IsAppliedLocalPlan)
			{
				return;
			}
			if (this._curGraphics != graphics)
			{
				this.SaveGraphicsXmlAndProperty();
			}
			// The selection is cleared and LocationChanged detached while the window is
			// positioned. This keeps the programmatic move from overwriting the saved offset and
			// makes the edit handlers ignore events in the meantime.
			this._curGraphics = null;
			this.LocationChanged -= Window_LocationChanged;
			this.SetIconsVisibility(graphics);
			if (this.Visibility != System.Windows.Visibility.Visible)
			{
				base.Show();
			}
			// The target working area is taken from the screen under the mouse, not from the
			// screen the toolbar was last on.
			var workingArea = Privotec.Util.ScreenHelper.GetDpiAdaptiveWorkingAreaFromPoint(
				Privotec.Util.ScreenHelper.GetDpiAdaptiveMousePoint());
			// The saved offset is reused only when it lies strictly inside the area's size. For
			// example, offset (100, 150) on a 1920×1040 area starting at (1920, 0) gives Left 2020
			// and Top 150. Otherwise the window's top-left corner is put at the area's center.
			if (this.ToolWindowPosition.X > 0.0 && this.ToolWindowPosition.X < (double)workingArea.Width 
				&& this.ToolWindowPosition.Y > 0.0 && this.ToolWindowPosition.Y < (double)workingArea.Height)
			{
				base.Left = workingArea.Left + this.ToolWindowPosition.X;
				base.Top = workingArea.Top + this.ToolWindowPosition.Y;
			}
			else
			{
				base.Left = workingArea.Left + (workingArea.Width / 2);
				base.Top = workingArea.Top + (workingArea.Height / 2);
			}
			if (owner != null && owner != this.Owner)
			{
				this.Owner = owner;
			}
			// Activation gives the toolbar keyboard focus, so Window_PreviewKeyDown receives
			// Delete and Escape.
			base.Activate();
			// State is stored only after positioning and activation, so the edit handlers act from
			// here on.
			this._curGraphics = graphics;
			this._chartFunction = chartFunction;
            this.LocationChanged += Window_LocationChanged;
            // Sets IsEndDrawAction on every drawing control; HideToolBar recomputes it when the
            // toolbar goes away.
            foreach (DrawLineControl drawLineControl in DrawlineManager.GetInstance().DrawLineControls)
			{
				drawLineControl.IsEndDrawAction = true;
			}
		}

		public void HideToolBar()
		{
			// Clearing the chart function first does not affect the flush, which saves through the
			// items' own ChartFunction.
			this._chartFunction = null;
			// Only a visible toolbar flushes edits, drops its owner, hides, and closes the open
			// popup of each style control.
			if (this != null && this.Visibility == System.Windows.Visibility.Visible)
			{
				this.SaveGraphicsXmlAndProperty();
				this.Owner = null;
				base.Hide();
				this.ColorAndOpacityCtl.HidePopup();
				this.MosaicColorAndOpacityCtl.HidePopup();
				this.LineThicknessCtl.HidePopup();
				this.LineTypeCtl.HidePopup();
				this.FontColorSelectCtl.HidePopup();
				this.FontSizeCtl.HidePopup();
			}
			this._curGraphics = null;
			// Unless the state manager reports IsFixed, each drawing control's IsEndDrawAction
			// follows whether the current function is in the Drawing state. A missing manager,
			// function or state yields the enum's default value for the comparison.
			if (!DrawlineStateManager.GetInstance().IsFixed)
			{
				foreach (DrawLineControl drawLineControl in DrawlineManager.GetInstance().DrawLineControls)
				{
					drawLineControl.IsEndDrawAction = (DrawlineManager.GetInstance()?.CurrentFunc?.CurrentState).GetValueOrDefault() == DrawLineState.Drawing;
				}
			}
		}
	}
}
