/*
 * Lays out icon entries for a searchable icon list. IconCategoryPanel stacks a category title
 * above a CustomWrapPanel, and callers add entries with AddIconPanel. Filter asks each IconPanel
 * entry whether it matches and collapses the whole category when none do. CustomWrapPanel places
 * only Visible children left to right and starts a new row when the next one would pass the
 * available width, so entries hidden by filtering take no space. Both layout passes size children
 * from their DesiredSize alone.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Privotec.BusinessModule;

public class CustomWrapPanel : WrapPanel
{
	/// <summary>
	/// Returns the width of the widest row and the sum of the row heights. Example: with width 500
	/// and three children each 300 wide and 50 high, each child overflows the row before it, so
	/// there are three rows and the result is 300 by 150. With an infinite width nothing ever
	/// wraps.
	/// </summary>
	protected override Size MeasureOverride(Size constraint)
	{
		// 获取所有可见的子控件
		var visibleChildren = GetVisibleChildren();

		Size lineSize = new Size();
		Size pageSize = new Size();

		foreach (UIElement child in visibleChildren)
		{
			// 测量子控件尺寸
			child.Measure(constraint);
			var childSize = child.DesiredSize;

			// 处理换行
			if (lineSize.Width + childSize.Width > constraint.Width)
			{
				pageSize.Width = Math.Max(lineSize.Width, pageSize.Width);
				pageSize.Height += lineSize.Height;
				lineSize = childSize;

				// 处理单个控件宽度超过容器宽度的情况
				if (childSize.Width > constraint.Width)
				{
					// A child wider than the whole panel gets a row of its own. Its height is
					// added at once and the row is reset, so the next child starts a fresh row.
					pageSize.Width = Math.Max(childSize.Width, pageSize.Width);
					pageSize.Height += childSize.Height;
					lineSize = new Size(); // 强制换行
				}
			}
			else
			{
				lineSize.Width += childSize.Width;
				lineSize.Height = Math.Max(childSize.Height, lineSize.Height);
			}
		}

		// 最终尺寸计算
		pageSize.Width = Math.Max(lineSize.Width, pageSize.Width);
		pageSize.Height += lineSize.Height;

		return pageSize;
	}

	/// <summary>
	/// Recomputes row breaks from DesiredSize with the same width test used when measuring, then
	/// places each row at the running height. Every child in a row is given that row's tallest
	/// height. The first child never triggers a break, and the panel always claims the full size it
	/// was given.
	/// </summary>
	protected override Size ArrangeOverride(Size arrangeSize)
	{
		var visibleChildren = GetVisibleChildren();
		int firstInLine = 0;
		double accumulatedHeight = 0;
		double currentLineWidth = 0;
		double currentItemWidth = 0;
		double currentItemHeight = 0;
		double lineHeight = 0;

		for (int i = 0; i < visibleChildren.Count; i++)
		{
			UIElement child = visibleChildren[i];
			currentItemWidth = child.DesiredSize.Width;
			currentItemHeight = child.DesiredSize.Height;

			// 判断是否需要换行
			if (i > 0 &&
				GetXPosition(visibleChildren, i, firstInLine) + currentItemWidth > arrangeSize.Width)
			{
				// 排列当前行
				ArrangeLine(visibleChildren, firstInLine, i, accumulatedHeight, lineHeight);
				accumulatedHeight += lineHeight;
				firstInLine = i;
				lineHeight = 0;
			}
			// After a break lineHeight was reset to 0, so the new row's height starts from the
			// child that opened it.
			lineHeight = Math.Max(lineHeight, currentItemHeight);
		}

		// 排列最后一行
		if (firstInLine < visibleChildren.Count)
		{
			// Runs only when at least one child is visible, and places the final row, which the
			// loop never closes.
			ArrangeLine(visibleChildren, firstInLine, visibleChildren.Count,
					   accumulatedHeight, lineHeight);
		}

		return arrangeSize;
	}

	// 辅助方法：计算当前行的X坐标
	private double GetXPosition(List<UIElement> children, int index, int startIndex)
	{
		// Sums the widths from the row's first child up to index, which gives the x at which that
		// child would start.
		double x = 0;
		for (int i = startIndex; i < index; i++)
		{
			x += children[i].DesiredSize.Width;
		}
		return x;
	}

	// 排列单行元素
	private void ArrangeLine(List<UIElement> children, int start, int end,
						   double y, double height)
	{
		double x = 0;
		for (int i = start; i < end; i++)
		{
			UIElement child = children[i];
			child.Arrange(new Rect(x, y, child.DesiredSize.Width, height));
			x += child.DesiredSize.Width;
		}
	}

	// 获取可见子控件集合
	private List<UIElement> GetVisibleChildren()
	{
		// Hidden children are left out as well as Collapsed ones, so Hidden children take no space
		// here, unlike in a stock WrapPanel.
		var visibleChildren = new List<UIElement>();
		foreach (UIElement child in this.Children)
		{
			if (child.Visibility == Visibility.Visible)
			{
				visibleChildren.Add(child);
			}
		}
		return visibleChildren;
	}
}

public class IconCategoryPanel : StackPanel
{
	private CustomWrapPanel _itemPanel = new CustomWrapPanel()
	{
		Orientation = Orientation.Horizontal,
	};

	private TextBlock _categoryNameNotify;

	private const int ITEM_LENGTH = 50;
	private const int ITEM_WIDTH = 300;

	public IconCategoryPanel(string categoryName)
	{
		Orientation = Orientation.Vertical;

		_categoryNameNotify = new TextBlock()
		{
			Text = categoryName,
			Margin = new Thickness(0, 4, 0, 4),
			HorizontalAlignment = HorizontalAlignment.Left,
			TextAlignment = TextAlignment.Left,
			Background = Brushes.Transparent
		};

		// These values are set on the wrap panel, but its overridden layout reads only
		// DesiredSize, so each entry's own Width drives the spacing.
		_itemPanel.ItemHeight = ITEM_LENGTH;
		_itemPanel.ItemWidth = ITEM_WIDTH;

		Children.Add(_categoryNameNotify);
		Children.Add(_itemPanel);
	}

	public string CategoryName => _categoryNameNotify.Text;
	
	public bool IsCategoryFilter { get; set; }

	public void AddIconPanel(UIElement icon)
	{
		_itemPanel.Children.Add(icon);
	}

	public void Filter(string text)
	{
		// A category marked as a category filter leaves its own visibility and its entries'
		// visibility untouched.
		if (IsCategoryFilter)
		{
			return;
		}

		int visibleCount = 0;

		// IsFiltered also sets each entry's visibility, so this loop both updates the entries and
		// counts the matches. Children that are not IconPanel never count, so a category with no
		// IconPanel collapses.
		foreach (var child in _itemPanel.Children)
		{
			if (child is IconPanel panel)
			{
				if (!panel.IsFiltered(text))
				{
					visibleCount++;
				}
			}
		}

		if (visibleCount == 0)
		{
			Visibility = Visibility.Collapsed;
		}
		else
		{
			Visibility = Visibility.Visible;
		}
	}
}
