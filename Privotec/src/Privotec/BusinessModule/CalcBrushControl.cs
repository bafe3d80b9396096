/*
 * Builds a theme colour-ramp tool: a slider value or a typed #FFRRGGBB colour is converted to HSB,
 * spread into Level saturation and brightness steps, converted back to RGB and shown as swatches
 * in ToolItem rows. The slider, the text box, the two radio buttons and the theme-changed callback
 * all end in Calc, which runs rgb2hsb, CalcHsbs, CalcRgbs and UpdateUI in that order.
 * ListCalcToolItems is the shared state: MakeItemPanel fills it when Level is set, UpdateUI writes
 * into it by index, and ApplyBtn_Click reads its first four entries into a cloned colour scheme
 * that is applied app-wide. Level must be assigned before any rows exist.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;

namespace Privotec.BusinessModule
{
	/// <summary>
	/// 计算系统笔刷的颜色控件
	/// </summary>
	public class CalcBrushControl : UserControl, INewThemeColorChangedInterface
	{
		/// <summary>
		/// Lays out the title, the slider/preview/text row, the right-aligned option column, the
		/// swatch panel and the apply button, all docked top. The slider feeds the text box, and
		/// the text box and both radios drive Calc.
		/// </summary>
		public CalcBrushControl()
		{
			var rootPanel = new DockPanel { LastChildFill = false };
			rootPanel.HorizontalAlignment = HorizontalAlignment.Center;
			var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
			stackPanel.Children.Add(ColorSlider);
			stackPanel.Children.Add(BrushBox);
			stackPanel.Children.Add(ColorValueBox);
			rootPanel.AddChild(TitleBlock, Dock.Top);
			rootPanel.AddChild(stackPanel, Dock.Top);

			var radioSPanel = new StackPanel { Orientation = Orientation.Vertical };
			radioSPanel.HorizontalAlignment = HorizontalAlignment.Right;
			radioSPanel.Children.Add(Radio1);
			radioSPanel.Children.Add(Radio2);
			radioSPanel.Children.Add(ApplyNowCheck);
			var dock = new DockPanel { LastChildFill = false };
			dock.AddChild(radioSPanel, Dock.Right);
			rootPanel.AddChild(dock, Dock.Top);

			rootPanel.AddChild(Panel, Dock.Top);
			rootPanel.AddChild(ApplyBtn, Dock.Top);

			BorderThickness = new Thickness(0, 1, 0, 1);
			this.SetBorderBrushKey(BrushKeys.L4);
			Padding = new Thickness(4);

			ColorSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Sl_ValueChanged);
			ColorValueBox.TextChanged += new TextChangedEventHandler(ColorValueBox_TextChanged);
			ApplyBtn.Click += new RoutedEventHandler(ApplyBtn_Click);
			Radio1.Checked += new RoutedEventHandler(Radio_Checked);
			Radio2.Checked += new RoutedEventHandler(Radio_Checked);

			Content = rootPanel;
		}

		/// <summary>
		/// 单选按钮事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Radio_Checked(object sender, RoutedEventArgs e)
		{
			// Recomputes from the current text so that switching between the inverse and direct
			// saturation modes refreshes the swatches at once.
			Calc(ColorValueBox.Text);
		}

		/// <summary>
		/// 输入框事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ColorValueBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			var box = sender as TextBox;
			// Recalculation runs before the optional apply, so the click handler reads the new
			// swatch colours.
			Calc(box.Text);
			//实时生效
			if (ApplyNowCheck.IsChecked.Value)
			{
				//模拟单击应用按钮
				var arg = new RoutedEventArgs(ButtonBase.ClickEvent);
				// Raising ButtonBase.ClickEvent on the button invokes ApplyBtn_Click as a real
				// click would, so the theme updates on every text change while the live option is
				// checked.
				ApplyBtn.RaiseEvent(arg);
			}
		}

		private void Calc(string HexNumber)
		{
			// Only a nine-character value is processed, and only while the text box content
			// contains "#FF", i.e. an opaque #FFRRGGBB colour; partial input while typing is
			// ignored without any message.
			if (HexNumber.Length == 9 && ColorValueBox.Text.Contains("#FF"))
			{
				// A string that passes the length test but is not valid hex makes ColorConverter
				// throw; the error is logged and the swatches keep their previous colours.
				try
				{
					//处理颜色值
					var currentColor = (Color)ColorConverter.ConvertFromString(HexNumber);
					this.BrushBox.Background = new SolidColorBrush(currentColor);

					//rgb2hsv
					var baseHsb = rgb2hsb(currentColor.R, currentColor.G, currentColor.B);

					//计算hsv离散
					var ListCalcHevos = CalcHsbs(baseHsb, this.Level, Radio1.IsChecked.Value);

					//hsv2rgb
					var ListColors = CalcRgbs(ListCalcHevos, new int[] { currentColor.R, currentColor.G, currentColor.B });

					UpdateUI(ListColors);
				}
				catch (Exception ex)
				{
					LogHelper.Quote.LogError(ex.ToString());
				}
			}
		}

		/// <summary>
		/// 应用按钮事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ApplyBtn_Click(object sender, RoutedEventArgs e)
		{
			// 克隆当前配色方案，并替换掉其中颜色和画刷的值
			var newColorSceme = Theme.CloneColorScheme(ResourcesManager.Current.ThemeName);
			// Colour keys are derived from the brush keys by swapping "Brush." for "Color.", so
			// each of F1–F4 gets both its colour and its brush entry; L1 and L2 reuse steps 3 and
			// 4. At least four rows must exist, so Level must be 4 or more.
			newColorSceme.ModifyColor(BrushKeys.F1.Replace("Brush.", "Color."), ListCalcToolItems[0].CurrentColor);
			newColorSceme.ModifyColor(BrushKeys.F2.Replace("Brush.", "Color."), ListCalcToolItems[1].CurrentColor);
			newColorSceme.ModifyColor(BrushKeys.F3.Replace("Brush.", "Color."), ListCalcToolItems[2].CurrentColor);
			newColorSceme.ModifyColor(BrushKeys.F4.Replace("Brush.", "Color."), ListCalcToolItems[3].CurrentColor);
			newColorSceme.ModifyBrush(BrushKeys.F1, new SolidColorBrush(ListCalcToolItems[0].CurrentColor));
			newColorSceme.ModifyBrush(BrushKeys.F2, new SolidColorBrush(ListCalcToolItems[1].CurrentColor));
			newColorSceme.ModifyBrush(BrushKeys.F3, new SolidColorBrush(ListCalcToolItems[2].CurrentColor));
			newColorSceme.ModifyBrush(BrushKeys.F4, new SolidColorBrush(ListCalcToolItems[3].CurrentColor));
			newColorSceme.ModifyBrush(BrushKeys.L1, new SolidColorBrush(ListCalcToolItems[2].CurrentColor));
			newColorSceme.ModifyBrush(BrushKeys.L2, new SolidColorBrush(ListCalcToolItems[3].CurrentColor));

			//重新应用
			ResourcesManager.Current.ApplyColorScheme(Application.Current.Resources, newColorSceme);
			// Raised only after the scheme has been applied to the Application resources, so
			// anything reacting to it sees the new brushes.
			Theme.RaiseThemeColorChanged();
		}

		/// <summary>
		/// 色点滑动事件，设置ColorValue
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Sl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (e.NewValue == 0)
			{
				this.ColorValueBox.Text = "#FF000000";
			}
			// The slider spans 0–16777215 (0xFFFFFF), the 24-bit RGB range; its value is
			// truncated, written as hex, padded to six digits and given an opaque FF alpha.
			// Example: 255 becomes "ff", then "0000FF", then "#FF0000FF". Setting Text raises
			// TextChanged, which runs Calc.
			var numStr = Convert.ToString((long)e.NewValue, 16);
			this.ColorValueBox.Text = "#FF" + numStr.PadLeft(6, '0').ToUpper();
		}

		/// <summary>
		/// 切换阶色，生成ItemPanel
		/// </summary>
		private void MakeItemPanel()
		{
			// Rebuilds the rows from scratch whenever Level is set; clearing ListCalcToolItems
			// together with the panel keeps list index i matching step i+1 on screen.
			TitleBlock.Text = $"{Level}阶色值计算";
			this.Panel.Children.Clear();
			ListCalcToolItems.Clear();
			for (int i = 0; i < this.Level; i++)
			{
				var temp = new ToolItem();
				temp.KeyValueBox.Text = $"色阶{i + 1}";
				temp.BrushValueBox.IsReadOnly = true;
				this.Panel.Children.Add(temp);
				ListCalcToolItems.Add(temp);
			}
		}

		/// <summary>
		/// 更新界面
		/// </summary>
		/// <param name="ListColors"></param>
		private void UpdateUI(List<string> ListColors)
		{
			// Writes colours by position, so ListColors must not be longer than ListCalcToolItems;
			// CalcHsbs returns exactly Level entries, matching the rows built for the same Level.
			int index = 0;
			foreach (var col in ListColors)
			{
				var currentColor = (Color)ColorConverter.ConvertFromString(col);
				this.ListCalcToolItems[index].ColorBlock.Background = new SolidColorBrush(currentColor);
				// Shows the brush's string form beside its swatch.
				this.ListCalcToolItems[index].BrushValueBox.Text = $"{this.ListCalcToolItems[index].ColorBlock.Background}";
				index++;
			}
		}

		/// <summary>
		/// 把rgb转换为hsv值
		/// </summary>
		/// <param name="rgbR">rgb中的r 值为0~255</param>
		/// <param name="rgbG">rgb中的g 值为0~255</param>
		/// <param name="rgbB">rgb中的b 值为0~255</param>
		/// <returns>
		/// HSV值 返回值 H:色相 为0~360
		/// S:饱和度 为0~1
		/// V:亮度 为0~1
		/// </returns>
		public static float[] rgb2hsb(int rgbR, int rgbG, int rgbB)
		{
			// Out-of-range components only raise a message box; the conversion still continues
			// with the given values.
			bool isValidRgb = 0 <= rgbR && rgbR <= 255;
			isValidRgb = isValidRgb && (0 <= rgbG && rgbG <= 255);
			isValidRgb = isValidRgb && (0 <= rgbB && rgbB <= 255);
			if (!isValidRgb)
			{
				MessageBox.Show("颜色输入不正确");
			}

			var arrRgb = new int[3] { rgbR, rgbG, rgbB };
			// Sorting a copy yields the max and min while the original components stay available
			// for the hue branches to compare against.
			Array.Sort(arrRgb);
			int maxRGB = arrRgb[2];
			int minRGB = arrRgb[0];
			//亮度
			float V = maxRGB / 255f;
			//饱和度
			float S = maxRGB == 0 ? 0f : 1.0f * (maxRGB - minRGB) / maxRGB;
			//色相
			float H = 0f;

			// The hue sector is chosen by which channel is largest; the red branch splits on G
			// versus B to keep H within 0–360. Example: (255, 128, 0) gives max 255, min 0, V 1, S
			// 1 and H = 128·60/255 ≈ 30.1.
			if (maxRGB == rgbR && rgbG >= rgbB)
			{
				H = (rgbG - rgbB) * 60f / (maxRGB - minRGB) + 0;
			}
			else if (maxRGB == rgbR && rgbG < rgbB)
			{
				H = (rgbG - rgbB) * 60f / (maxRGB - minRGB) + 360;
			}
			else if (maxRGB == rgbG)
			{
				H = (rgbB - rgbR) * 60f / (maxRGB - minRGB) + 120;
			}
			else if (maxRGB == rgbB)
			{
				H = (rgbR - rgbG) * 60f / (maxRGB - minRGB) + 240;
			}
			float[] hsl = new float[3] { H, S, V };
			return hsl;
		}

		/// <summary>
		/// 把hsb值转为rgb值
		/// </summary>
		/// <param name="h">色相 取值0~360</param>
		/// <param name="s">饱和度 取值0~1</param>
		/// <param name="v">>亮度 取值0~1</param>
		/// <returns>rgb的值，#+16进制</returns>
		public static string hsb2rgb(float h, float s, float v, int[] BaseRgb)
		{
			bool isValidS = 0 <= s && s <= 1;
			isValidS = isValidS && (0 <= v && v <= 1);
			if (!isValidS)
			{
				// Out-of-range saturation or brightness yields opaque black, in the same #AARRGGBB
				// form the caller parses.
				return "#FF000000";
			}
			var r = 0f;
			var g = 0f;
			var b = 0f;
			//6阶色阶

			var x = (int)(h / 60 % 6);
			// Standard sector conversion: x is the 60° sector index, X the position inside it, and
			// k1, k2, k3 are the lowest, falling and rising channel values. Example: h 0, s 1, v 1
			// gives x 0, r 1, g = k3 = 0, b = k1 = 0, returned as "#ff0000".
			var X = h / 60 - x;
			var k1 = v * (1 - s);
			var k2 = v * (1 - X * s);
			var k3 = v * (1 - (1 - X) * s);
			switch (x)
			{
				case 0:
					r = v;
					g = k3;
					b = k1;
					break;
				case 1:
					r = k2;
					g = v;
					b = k1;
					break;
				case 2:
					r = k1;
					g = v;
					b = k3;
					break;
				case 3:
					r = k1;
					g = k2;
					b = v;
					break;
				case 4:
					r = k3;
					g = k1;
					b = v;
					break;
				case 5:
					r = v;
					g = k1;
					b = k2;
					break;
				default:

					// Reached only when x falls outside 0–5; blends the base colour toward r, g, b
					// by 1 − s and scales by v, taking the base values on their 0–255 scale
					// directly.
					r += (BaseRgb[0] - r) * (1 - s);
					g += (BaseRgb[1] - g) * (1 - s);
					b += (BaseRgb[2] - b) * (1 - s);
					r *= v;
					g *= v;
					b *= v;
					return "#" + Convert.ToString((int)r, 16).PadLeft(2, '0')
								+ Convert.ToString((int)g, 16).PadLeft(2, '0')
								+ Convert.ToString((int)b, 16).PadLeft(2, '0');
			}
			// Channels are scaled to 0–255, truncated and emitted as lowercase two-digit hex
			// without alpha; ColorConverter reads this six-digit form as opaque.
			var tempArr = new int[3] { (int)(r * 255d), (int)(g * 255d), (int)(b * 255d) };
			return "#" + Convert.ToString(tempArr[0], 16).PadLeft(2, '0')
		   + Convert.ToString(tempArr[1], 16).PadLeft(2, '0')
		   + Convert.ToString(tempArr[2], 16).PadLeft(2, '0');
		}

		/// <summary>
		/// 计算每个色阶的色值
		/// </summary>
		/// <param name="BaseHSB"></param>
		/// <param name="Level"></param>
		/// <returns></returns>
		private List<List<float>> CalcHsbs(float[] BaseHSB, int Level, bool IsOpposite)
		{
			//分别计算s和v值
			//[0.1,0.2,0.3,0.4,0.5,0.6,0.7,0.8,0.9,1]
			var subV = (1.0f / Level);

			// Steps saturation from the base value by 1/Level up to 1, then down toward 0,
			// inserting at the front so ListS stays ascending. Example: Level 10 and S 0.35 give
			// 0.05, 0.15, … 0.95, ten entries.
			var ListS = new List<float>();
			var s = BaseHSB[1];
			while (s <= 1)
			{
				ListS.Add(s);
				s += subV;
			}
			s = BaseHSB[1] - subV;
			while (s >= 0)
			{
				ListS.Insert(0, s);
				s -= subV;
			}

			//[0.1,0.2,0.3,0.4,0.5,0.6,0.7,0.8,0.9,1]
			var ListV = new List<float>();
			// Brightness gets the same ladder; the indexing below assumes each list ends up with
			// at least Level entries.
			var v = BaseHSB[2];
			while (v <= 1)
			{
				ListV.Add(v);
				v += subV;
			}
			v = BaseHSB[2] - subV;
			while (v >= 0)
			{
				ListV.Insert(0, v);
				v -= subV;
			}
			//[0.1,0.2,0.3,0.4,0.5,0.6,0.7,0.8,0.9,1]
			var subSubV = 1.0f / (Level * Level);

			//提高亮度
			for (int i = 0; i < Level; i++)
			{
				//前5阶提高亮度
				if (ListV[i] + subSubV * 6 <= 1 && i < (Level / 2))
				{
					// Lifts the lower half of the ladder by 6/Level² when the result stays at or
					// below 1. Example: Level 10 adds 0.06 to the first five entries.
					ListV[i] = ListV[i] + subSubV * 6;
				}
			}

			if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
			{
				// Under the light theme the last four brightness steps are fixed at 0.93–0.96,
				// which requires Level of at least 4.
				ListV[Level - 4] = 0.93f;
				ListV[Level - 3] = 0.94f;
				ListV[Level - 2] = 0.95f;
				ListV[Level - 1] = 0.96f;
			}
			var RetList = new List<List<float>>();
			//然后按照顺序放到List中
			for (int i = 0; i < Level; i++)
			{
				// Every step keeps the base hue. With IsOpposite (Radio1) saturation is read in
				// reverse, pairing the darkest step with the highest saturation; otherwise both
				// rise together.
				var tempList = new List<float>() { BaseHSB[0], IsOpposite ? ListS[Level - i - 1] : ListS[i], ListV[i] };
				RetList.Add(tempList);
			}

			//深浅模式互换色阶
			if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
			{
				// Reversal makes the light theme run from brightest to darkest, the mirror of the
				// dark-theme order.
				RetList.Reverse();
			}
			return RetList;
		}

		/// <summary>
		/// 得到最终的颜色
		/// </summary>
		/// <param name="ListHSB"></param>
		/// <param name="BaseRgb"></param>
		/// <returns></returns>
		private List<string> CalcRgbs(List<List<float>> ListHSB, int[] BaseRgb)
		{
			//计算
			List<string> Colors = new List<string>();
			foreach (var item in ListHSB)
			{
				// Each step is converted on its own; BaseRgb is only used by hsb2rgb's default
				// branch.
				var result = hsb2rgb(item[0], item[1], item[2], BaseRgb);
				Colors.Add(result);
			}
			return Colors;
		}

		/// <summary>
		/// 切换颜色模式时重刷数据
		/// </summary>
		public void HandleThemeColorChanged()
		{
			// Recalculates because CalcHsbs branches on the current theme name, so the same input
			// gives different steps after a theme switch.
			Calc(this.ColorValueBox.Text);

		}

		#region 控件

		/// <summary>
		/// 计算笔刷的控件组
		/// </summary>
		private List<ToolItem> ListCalcToolItems = new List<ToolItem>();

		/// <summary>
		/// 标题
		/// </summary>
		private TextBlock TitleBlock = new TextBlock { Text = "{Level}阶色值计算", HorizontalAlignment = HorizontalAlignment.Center };

		/// <summary>
		/// ColorBlock的容器
		/// </summary>
		private WrapPanel Panel = new WrapPanel { Orientation = Orientation.Vertical };

		/// <summary>
		/// 最上面的滑动条
		/// </summary>
		private Slider ColorSlider = new Slider { Width = 200, Margin = new Thickness(4), Minimum = 0, Maximum = 16777215, FocusVisualStyle = null };

		/// <summary>
		/// 次上面的输入框
		/// </summary>
		private TextBox ColorValueBox = new TextBox { Text = "#FF000000", Width = 90, Margin = new Thickness(0, 2, 4, 2) };

		/// <summary>
		/// Read-only box whose background previews the parsed base colour.
		/// </summary>
		private TextBox BrushBox = new TextBox { Width = 110, Margin = new Thickness(4, 2, 4, 2), IsReadOnly = true };

		private Button ApplyBtn = new Button { Content = "测试应用", Margin = new Thickness(4), Width = 110 };

		/// <summary>
		/// Both radios share GroupName "hsb", so checking one unchecks the other; Radio1 starts
		/// checked, making inverse saturation the default.
		/// </summary>
		private RadioButton Radio1 = new RadioButton { Content = "颜色饱和度与亮度成反比", GroupName = "hsb", Margin = new Thickness(4), IsChecked = true };

		private RadioButton Radio2 = new RadioButton { Content = "颜色饱和度与亮度成正比", GroupName = "hsb", Margin = new Thickness(4) };

		/// <summary>
		/// When checked, every processed text change also applies the theme.
		/// </summary>
		private CheckBox ApplyNowCheck = new CheckBox { IsChecked = false, Content = "实时生效", Margin = new Thickness(4) };

		#region 计算属性

		/// <summary>
		/// 色阶
		/// </summary>
		private int _level = 10;

		/// <summary>
		/// Setting Level, even to the same value, rebuilds every row and discards the previous
		/// swatch colours; the default of 10 has no rows until the setter runs.
		/// </summary>
		public int Level
		{
			get => _level;
			set
			{
				_level = value;
				MakeItemPanel();
			}
		}

		#endregion 计算属性

		#endregion 控件
	}
}
