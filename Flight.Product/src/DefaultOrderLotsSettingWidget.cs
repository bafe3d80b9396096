/*
 * Builds a settings panel where the user sets the default order lot count for each trading
 * variety, either through one global value or through per-variety cells. UpdateListSource must be
 * called to fill it. It filters VarietyManager.VarietyInfos by product class, builds one row per
 * variety plus two arbitrage rows, loads saved lots into _dicMarketVarietyPoint and selects the
 * first market. Selecting a market refills the right-hand grid and gives each row its saved lots,
 * or _globalLots when none is saved. Editing a cell writes into the dictionary, and Save persists
 * the global value and the per-variety entries, then closes the window.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Flight.Base;
using Flight.Product.Controls;
using Flight.Sdk;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;
using Privotec.Util;
using Jalsavan.Sdk;
using CheckBox = System.Windows.Controls.CheckBox;
using Color = System.Windows.Media.Color;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using ListBox = System.Windows.Controls.ListBox;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using TextAlignment = System.Windows.TextAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace Flight.Product
{
	internal class DefaultOrderLotsSettingWidget : Controls.Widget
	{
		#region field

		/// <summary>
		/// Root layout: two star columns sized 1:2 and four rows, all added in InitMainGrid.
		/// </summary>
		Grid gridMain = new() { Margin = new Thickness(15) };

		DockPanel panelTopLeft = new();

		TextBlock txtTopLeft = new()
		{
			TextAlignment = TextAlignment.Left,
			MinHeight     = 20,
			Margin        = new Thickness(0, 0, 0, 4),
			FontWeight    = FontWeights.Bold,
		};
		TextBlock txtTopRight = new()
		{
			TextAlignment = TextAlignment.Left,
			MinHeight     = 20,
			Margin        = new Thickness(0, 0, 0, 4),
			FontWeight    = FontWeights.Bold,
		};

		DockPanel panelTopRight = new() { Margin = new Thickness(15, 0, 0, 0) };

		DockPanel panelMiddle = new() { Margin = new Thickness(0, 15, 0, 0) };

		TextBlock txtKindDesTitle = new()
		{
			TextAlignment = TextAlignment.Left,
			MinHeight     = 20,
			Margin        = new Thickness(0, 0, 0, 4),
			FontWeight    = FontWeights.Bold,
		};
		TextBlock txtKindDes = new()
		{
			TextAlignment = TextAlignment.Left,
			MinHeight     = 40,
			VerticalAlignment = VerticalAlignment.Center,
		};

		/// <summary>
		/// Clicking this resets the global lots to 1 and drops every per-variety entry in memory;
		/// nothing is stored until Save.
		/// </summary>
		RecoveryToDefaultButton rtdbtn      = new RecoveryToDefaultButton(20,30);
		/// <summary>
		/// Holds the rows for every market of the current product class. listShowRight is the
		/// subset for the selected market, and the grid binds to that subset.
		/// </summary>
		List<DefaultLotsVM> listKind = new List<DefaultLotsVM>();
		/// <summary>
		/// Keyed by the VarietyManager key, which is also each row's Type. Arbitrage rows have no
		/// entry, so selecting one leaves the description text unchanged.
		/// </summary>
		Dictionary<string, VarietyInfo>  varietyList = new();

		private ListBox listBoxLeft = new()
		{
			VerticalAlignment   = VerticalAlignment.Stretch,
			HorizontalAlignment = HorizontalAlignment.Stretch
		};
		/// <summary>
		/// Market display names, mirrored one to one into listBoxLeft as ListBoxItems.
		/// </summary>
		ObservableCollection<string>                 listShowLeft  = new ObservableCollection<string>();
		ObservableCollection<DefaultLotsVM>             listShowRight = new ObservableCollection<DefaultLotsVM>();
	
		/// <summary>
		/// Distinct market descriptions in order of first appearance among the filtered varieties.
		/// </summary>
		List<string>                                 marketList    = new List<string>();
		private CuteListview listviewRight = new CuteListview()
		{
			VerticalAlignment   = VerticalAlignment.Stretch,
			HorizontalAlignment = HorizontalAlignment.Stretch
		};
		GridView gridViewOfRightList = new();

		/// <summary>
		/// Set by UpdateListSource and used to choose the stock-option or trade-settings path when
		/// loading and saving.
		/// </summary>
		ProductClass product = ProductClass.Futures;
		/// <summary>
		/// Its text is the source of the fill button's IsEnabled binding.
		/// </summary>
		readonly FlightNumberTextBoxSpin _tbGlobalPoint = new()
		{
			IsShowPopup = false,
			Width       = 120,
			Height      = 24,
			WaterMark   = "请输入默认手数",
			Text        = "1",
		};

		/// <summary>
		/// Fallback lots for any visible row with no parsable entry in _dicMarketVarietyPoint.
		/// </summary>
		private int _globalLots         = 1;
		/// <summary>
		/// Maps a row's Type to its lots as a string. InitLotsCache replaces it with the saved
		/// dictionary, cell edits add to it, and Fill and Restore clear it.
		/// </summary>
		private Dictionary<string,string> _dicMarketVarietyPoint = new();
		/// <summary>
		/// Set only by the constructor; InitLotsCache reads the non-stock-option global lots with
		/// this value.
		/// </summary>
		ProductClass          _product;
		#endregion

		#region construct
		public DefaultOrderLotsSettingWidget(ProductClass productClass)
		{
			_product = productClass;
			InitMainGrid();
			this.Content = gridMain;
		}
		#endregion

		#region private method
		private void InitMainGrid()
		{
			this.SetForegroundKey(BrushKeys.DataUnchanged);
			this.SetBackgroundKey(BrushKeys.F1);
			gridMain.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(2, GridUnitType.Star));
			// Rows from top to bottom: global settings, the two lists, the description, and the
			// buttons.
			gridMain.AddRows(new GridLength(1, GridUnitType.Auto), new GridLength(6, GridUnitType.Star), new GridLength(2, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

			UIElement globalSettingControl = GetGlobalSettingControl();
			gridMain.AddChild(globalSettingControl, 0, 2, 0, 1);
			// 下单手数设置
			txtTopLeft.Text = "市场";
			panelTopLeft.AddChildFLight(SetTextBlockBord(txtTopLeft, false), Dock.Top);


			// Changing the market rebuilds the right-hand list and reapplies lots.
			listBoxLeft.SelectionChanged += MarketSelectionChanged;
			listBoxLeft.BorderThickness  =  new Thickness(1);
			listBoxLeft.SetBorderBrushKey(BrushKeys.L1);
			listBoxLeft.SetBackgroundKey(BrushKeys.F1);
			panelTopLeft.AddChildFLight(listBoxLeft, Dock.Top);

			txtTopRight.Text = "品种列表";
			panelTopRight.AddChildFLight(SetTextBlockBord(txtTopRight, false), Dock.Top);
			Border b = new Border() { BorderThickness = new Thickness(1) };
			b.SetBorderBrushKey(BrushKeys.L1);
			b.Child = listviewRight;
			listviewRight.SetBackgroundKey(BrushKeys.F1);
			panelTopRight.AddChildFLight(b, Dock.Top);
			// Selecting a variety shows its name, key and price unit in the description area.
			listviewRight.SelectionChanged += KindListSelectionChangedHandler;


			gridMain.AddChild(panelTopLeft,0,1);
			gridMain.AddChild(panelTopRight, 1, 1);

			txtKindDesTitle.Text = "品种简介";
			panelMiddle.AddChild(SetTextBlockBord(txtKindDesTitle, false), Dock.Top);
			Border border = SetTextBlockBord(txtKindDes);
			border.SetBorderBrushKey(BrushKeys.L1);
			border.SetBackgroundKey(BrushKeys.F1);
			panelMiddle.AddChild(border, Dock.Top);


			gridMain.AddChild(panelMiddle, 0, 2,2,1);

			// 保存按钮
			DockPanel bottomPanel = new DockPanel { LastChildFill = false };

			Button btnCancel = new()
			{
				VerticalAlignment   = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Right,
				Height              = 24,
				Width               = 80,
				Content             = "取消"
			};
			btnCancel.Click += OnBtnCancelClick;

			OkButton btnSave = new()
			{
				Content = "保存",
				Width   = 50,
				Height  = 24,
				Margin  = new Thickness(0, 0, 10, 0),
				IsDefault = false
			};
			btnSave.Click += OnBtnSaveClick;

			bottomPanel.AddChild(btnCancel, Dock.Right);
			bottomPanel.AddChild(btnSave, Dock.Right);
			gridMain.AddChild(bottomPanel, 1, 3);

			gridMain.AddChild(rtdbtn, 0, 3);
			// Uses MouseLeftButtonDown rather than Click to trigger the restore.
			rtdbtn.MouseLeftButtonDown += this.RecoveryRightList;
		}

		private UIElement GetGlobalSettingControl()
		{
			// This local grid shadows the gridMain field and is returned to be placed in the top
			// row of the main layout.
			Grid gridMain = new Grid
			{
				Margin = new Thickness(0, 0, 0, 15)
			};
			gridMain.AddRows(new GridLength(1, GridUnitType.Auto), new GridLength(1, GridUnitType.Auto));

			Grid gridGlobalLotsSetting = new Grid();
			gridGlobalLotsSetting.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

			var txtGlobalLotsSetting = new TextBlock
			{
				Text              = "统一手数设置",
				Margin            = new Thickness(0, 0, 0, 5),
				VerticalAlignment = VerticalAlignment.Center
			};

			var sp = new StackPanel
			{
				Orientation       = Orientation.Horizontal
			};
			var lblDefaultPoint = new TextBlock
			{
				Text              = "默认手数",
				Margin            = new Thickness(0, 0, 10, 0),
				VerticalAlignment = VerticalAlignment.Center
			};
			lblDefaultPoint.SetFontSizeKey(FontKeys.Smaller);
			lblDefaultPoint.SetForegroundKey(BrushKeys.C2);
			sp.Children.Add(lblDefaultPoint);
			sp.Children.Add(_tbGlobalPoint);

			var btnOk = new OkButton()
			{
				Content = "填充",
				Width   = 50,
				Height  = 24
			};

			var converter = new FillBtnEnableConverter();
			var bind      = new Binding()
			{
				Converter = converter,
				Path      = new PropertyPath(TextBox.TextProperty),
				Source    = _tbGlobalPoint,
				Mode      = BindingMode.OneWay
			};
			// One-way binding through FillBtnEnableConverter, so the fill button's enabled state
			// follows the global lots text as it changes.
			btnOk.SetBinding(IsEnabledProperty, bind);
			btnOk.Click += OnBtnFillClick;

			gridGlobalLotsSetting.AddChild(sp, 0, 0);
			gridGlobalLotsSetting.AddChild(btnOk, 1, 0);

			gridMain.AddChild(txtGlobalLotsSetting, 0, 0);
			gridMain.AddChild(gridGlobalLotsSetting, 0, 2, 1, 1);
			return gridMain;
		}


		/// <summary>
		/// Reloads everything for the given product class. The order matters: rows first, then
		/// markets, then the lots cache, then selecting index 0. That selection raises
		/// MarketSelectionChanged, which applies the cached lots.
		/// </summary>
		public void UpdateListSource(ProductClass product = ProductClass.Futures)
		{
			this.product = product;
			// 获取对应大类的品种信息
			varietyList.Clear();
			foreach (var item in VarietyManager.VarietyInfos)
			{
				if (item.Value.ProductClass == product)
				{
					varietyList.Add(item.Key, item.Value);
				}
			}

			// If the class has no varieties, the method returns early and the previous lists and
			// lots stay on screen.
			if (varietyList == null || varietyList.Count == 0)
			{
				return;
			}

			if (listKind.Count != 0)
			{
				listKind.Clear();
			}

			// Markets are made distinct by their enum value before they are turned into
			// description strings.
			var info = varietyList.Values.Select(a => a.Market).Distinct();
			// 市场列表
			marketList = info.Select(a => a.GetEnumDescription()).ToList();

			foreach (var v in varietyList)
			{
				var item = new DefaultLotsVM();
				item.Kind                = v.Value.Name;
				item.Type                = v.Key;
				item.Market              = v.Value.Market.GetEnumDescription();
				// This is only a placeholder; UpdateLots overwrites it when the market is shown.
				item.DefaultOrderLotsNum = 1;
				item.PriceUnit           = v.Value.PriceUnit;
				listKind.Add(item);
			}

			// 添加套利
			listKind.Add(GetArbitrageItem(Exchange_F.DCE));
			listKind.Add(GetArbitrageItem(Exchange_F.CBOT));

			// 初始化市场下拉框列表
			listShowLeft.Clear();
			foreach (var item in marketList)
			{
				listShowLeft.Add(item);
			}

			// Clearing the items drops the selection, and MarketSelectionChanged ignores the
			// resulting index of -1.
			listBoxLeft.Items.Clear();
			foreach (var item in listShowLeft)
			{
				listBoxLeft.Items.Add(CreateListItem(item));
			}

			// 初始化右侧品种列表
			listShowRight.Clear();
			var market =marketList.FirstOrDefault();
			foreach (var item in listKind)
			{
				if (item.Market == market)
				{
					listShowRight.Add(item);
				}
			}


			listviewRight.ItemsSource      = listShowRight;
			// With "Type" as the value path, SelectedValue is the varietyList key used in
			// KindListSelectionChangedHandler.
			listviewRight.SelectedValuePath =  "Type";
			listviewRight.View = gridViewOfRightList;
			gridViewOfRightList.Columns.Clear();
			gridViewOfRightList.Columns.Add(new GridViewColumn
			{
				Header = "品种",
				Width  = 100,
				DisplayMemberBinding = new Binding("Kind")
			});
			var lotsColumn = GetLotsColumn("默认下单手数","DefaultOrderLotsNum");     
			gridViewOfRightList.Columns.Add(lotsColumn); 
			// The cache must be loaded before the selection below, or UpdateLots would apply stale
			// values.
			InitLotsCache();
			listBoxLeft.SelectedIndex = 0;
		}

		/// <summary>
		/// Builds a column whose cells are spin boxes two-way bound to propertyName, with a minimum
		/// of 1 and no empty value.
		/// </summary>
		private GridViewColumn GetLotsColumn(string header, string propertyName)
		{
			var        lotsColumn     = new GridViewColumn { Header = header,Width = 130};
			FrameworkElementFactory textBoxSpin = new FrameworkElementFactory(typeof(FlightNumberTextBoxSpin));
			textBoxSpin.SetValue(FlightNumberTextBoxSpin.IsShowPopupProperty, false);
			textBoxSpin.SetValue(FlightNumberTextBoxSpin.WidthProperty, 80.0);
			textBoxSpin.SetValue(FlightNumberTextBoxSpin.HeightProperty, 24.0);
			textBoxSpin.SetValue(FlightNumberTextBoxSpin.EnableValidateRuleProperty, false);
			// PropertyChanged pushes every edit to the row model, and OnPointTextChanged then
			// copies the model's value into the dictionary.
			textBoxSpin.SetBinding(FlightNumberTextBoxSpin.TextProperty, new Binding(propertyName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
			textBoxSpin.SetValue(FlightNumberTextBoxSpin.MarginProperty, new Thickness(20, 0, 0, 0));
			textBoxSpin.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnPointTextChanged));
			// Validation, minimum and nullability are set on Loaded, that is, on each cell
			// instance once it exists.
			textBoxSpin.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, args) =>
			{
				var tb = sender as FlightNumberTextBoxSpin;
				tb.SetValidateRule(null, true);
				tb.MinValue = 1;
				tb.Nullable = false;
			}));
			lotsColumn.CellTemplate = new DataTemplate { VisualTree = textBoxSpin };
			return lotsColumn;
		}
		private ListBoxItem CreateListItem(string option)
		{
			var box = new ListBoxItem()
			{
				VerticalAlignment   = VerticalAlignment.Top,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				HorizontalContentAlignment = HorizontalAlignment.Center,
				Height              = 22,
				Content             = option
			};
			return box;
		}


		private void MarketSelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			try
			{
				// Guards against the -1 index raised when the items are cleared.
				var index = listBoxLeft.SelectedIndex;
				if (index < 0 || index >= listBoxLeft.Items.Count)
				{
					return;
				}

				// The item content is the market description, the same string stored in each row's
				// Market.
				var selectedMarket = (listBoxLeft.Items[index] as ListBoxItem)?.Content as string;
				listShowRight.Clear();
				foreach (var item in listKind)
				{
					if (item.Market == selectedMarket)
					{
						listShowRight.Add(item);
					}
				}

				// Applies lots to the new rows, then shows the first row's description.
				UpdateLots();
				ChangeBottomContentToFirst();
			}
			catch (Exception e)
			{
				// Exceptions are logged and not rethrown, so a failed refresh leaves the list
				// partly rebuilt.
				APMLogger.AddTradeExceptionAndLocal(e, nameof(DefaultOrderLotsSettingWidget) + "." + nameof(MarketSelectionChanged), e.ToString());
			}
		}

		private void ChangeBottomContentToFirst()
		{
			// With no rows, the description keeps its previous text.
			if (listShowRight.Count>0)
			{
				var         kind   = listShowRight[0].Type;
				VarietyInfo varietyInfo;
				varietyList.TryGetValue(kind, out varietyInfo);
				UpdateVarietyInfo(varietyInfo);
			}
			
		}

		/// <summary>
		/// 品种列表选中改变
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void KindListSelectionChangedHandler(object sender, SelectionChangedEventArgs args)
		{
			// SelectedItem is null while the list is being cleared or refilled.
			if (listviewRight.SelectedItem as DefaultLotsVM == null)
			{
				return;
			}
			var kind = listviewRight.SelectedValue as string;
			VarietyInfo varietyInfo;
			varietyList.TryGetValue(kind, out varietyInfo);
			UpdateVarietyInfo(varietyInfo);
		}

		private void UpdateVarietyInfo(VarietyInfo varietyInfo)
		{
			// A null argument, which is the case for arbitrage rows, leaves the text unchanged.
			if (varietyInfo != null)
			{
				var str = $"   {varietyInfo.Name}{varietyInfo.Type}\n   最小变动价位：{varietyInfo.PriceUnit}";

				txtKindDes.Text = str;
			}
		}

		/// <summary>
		/// 点击恢复按钮,恢复下单手数
		/// </summary>
		private void RecoveryRightList(object ob, EventArgs e)
		{
			// Only the in-memory values are reset; UpdateLots makes every visible row show 1.
			_globalLots    = 1;
			_dicMarketVarietyPoint.Clear();
			UpdateLots();
			Window window = Window.GetWindow(this);
			MessageTipWindowShow.GlobalTipShow("已恢复默认设置", TipIconKeys.Success, null);
		}

		/// <summary>
		/// Only needTopBord gives a thickness of 1; otherwise the thickness stays at zero and the
		/// brush does not show.
		/// </summary>
		private Border SetTextBlockBord(TextBlock txtBlock, bool needTopBord = true)
		{
			Border bord = new Border();
			bord.Child = txtBlock;
			if (needTopBord)
			{
				bord.BorderThickness = new Thickness(1);
			}
			bord.SetBorderBrushKey(BrushKeys.L1);
			return bord;
		}

		/// <summary>
		/// Builds a row with no PriceUnit. Market is the exchange's enum description, so the row
		/// appears under a market with the same description.
		/// </summary>
		private DefaultLotsVM GetArbitrageItem(Exchange_F exchange)
		{
			return new DefaultLotsVM()
			{
				Kind                = "标准套利",
				Type                = exchange.ToString() + ProductClass.Combination,
				Market              = exchange.GetEnumDescription(),
				DefaultOrderLotsNum = 1
			};
		}
		#endregion

		#region 事件处理器
		private void OnBtnSaveClick(object sender, RoutedEventArgs e)
		{
			// Stock options write the global value and each entry into StockOptionConfig and store
			// it in one Set call.
			if (this.product == ProductClass.StockOption)
			{
				var config =  Jalsavan.Sdk.AppService.ConfigAccessor.Get<StockOptionConfig>();
				config.StockOptionDefaultLotsSettingConfig.DefaultLotsGlobalPoint = _globalLots;
				foreach (var kv in _dicMarketVarietyPoint)
				{
					config.StockOptionDefaultLotsSettingConfig.DicMarketVarietyPoint[kv.Key] = kv.Value.ToString();
				}
				Jalsavan.Sdk.AppService.ConfigAccessor.Set<StockOptionConfig>(config);
				Window.GetWindow(this).Close();
			}
			else
			{
				// Other classes store the global value and reset the lots through SettingManager.
				// Each entry is then written unless its string equals the global value. For
				// example, with a global of 2, "2" is skipped and "5" is stored; the comparison is
				// by string, so "02" is stored.
				Jalsavan.Sdk.AppService.ConfigAccessor.SetTradeSettingProperty(s => s.GlobalPointsLots, _globalLots, product);
				SettingManager.Instance.ResetLots(product);
				foreach (var kv in _dicMarketVarietyPoint)
				{
					if (kv.Value == _globalLots.ToString())
					{
						continue;
					}
					SettingManager.Instance.UpdateDefaultLots(kv.Key, kv.Value.ToString());
				}
				Window.GetWindow(this).Close();
			}
		}

		void OnPointTextChanged(object sender, TextChangedEventArgs args)
		{
			// Cells without a DefaultLotsVM data context are ignored.
			var vm = (sender as TextBox).DataContext as DefaultLotsVM;
			if (vm == null)
			{
				return;
			}
			// The key is the row's Type, so an edit replaces any earlier entry for that variety.
			_dicMarketVarietyPoint[vm.Type] = vm.DefaultOrderLotsNum.ToString();
		}

		private void OnBtnCancelClick(object sender, RoutedEventArgs e)
		{
			Window.GetWindow(this).Close();
		}

		/// <summary>
		///     填充按钮点击
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnBtnFillClick(object sender, RoutedEventArgs e)
		{
			// A parsed value becomes the global value and clears every entry. For example, "3"
			// makes every row show 3. Text that does not parse leaves the state as it was and only
			// reapplies it.
			if (int.TryParse(_tbGlobalPoint.Text, out var num))
			{
				_globalLots = num;
				_dicMarketVarietyPoint.Clear();
			}
			UpdateLots();
		}
		private void InitLotsCache()
		{
			// The global value comes from StockOptionConfig for stock options and from the trade
			// settings otherwise, and the text box is synced to it.
			var val = product == ProductClass.StockOption?StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.DefaultLotsGlobalPoint : Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty(s => s.GlobalPointsLots, _product) ;
			_globalLots = val;
			_tbGlobalPoint.Text = _globalLots.ToString();
			// Each pass assigns the same dictionary, so with no markets the previous dictionary
			// stays in place.
			foreach (var market in marketList)
			{
				var point = product == ProductClass.StockOption
					? StockOptionSettingManager.StockOptionConfig.StockOptionDefaultLotsSettingConfig.DicMarketVarietyPoint
					: SettingManager.Instance.GetAllLots() ;
				this._dicMarketVarietyPoint= point;
			}
		}

		private void UpdateLots()
		{
			// Only rows of the selected market are updated. For example, with a global of 1 and
			// the entries {"X":"4","Y":"abc"}, row X shows 4, while Y and all other rows show 1.
			foreach (var vm in listShowRight)
			{
				if (_dicMarketVarietyPoint!=null &&_dicMarketVarietyPoint.TryGetValue(vm.Type, out var point) && int.TryParse(point, out var num) )
				{
					vm.DefaultOrderLotsNum = num;
				}
				else
				{
					vm.DefaultOrderLotsNum = _globalLots;
				}
			}
		}

		#endregion
	}
}
