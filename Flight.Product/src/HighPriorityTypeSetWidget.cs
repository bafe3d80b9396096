/*
 * Dialog content that lists the varieties of one product class traded on SHFE or INE as checkboxes
 * in a four-column grid. The stored FirstTypeList holds the types to show unticked, joined by '|';
 * confirming saves the currently unticked types in the same form. The constructor filters the
 * variety list, sizes the checkbox array to match, fills the grid, and then builds the outer
 * layout. Both buttons close the host window, but only the confirm button writes the setting.
 */
namespace Flight.Product
{
    using Flight.Base;
    using Flight.BusinessModule;
    using Flight.Product.Controls;
    using Privotec.UI;
    using Privotec.UI.Controls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class HighPriorityTypeSetWidget : Controls.Widget
    {
        /// <summary>
        /// Parallel to listDataSource: entry i is the checkbox for listDataSource[i], and its Tag
        /// holds that variety's Type.
        /// </summary>
        private CheckBox[] AllCheckArray;

        private DockPanel panelMain;

        private Grid gridMain;

        private ScrollViewer scrollViewer;

        private DockPanel panelBottom;

        private OkButton btnOK;

        private Button btnCanle;

        private List<VarietyInfo> listDataSource;

        /// <summary>
        /// 品种类型
        /// </summary>
        private ProductClass _product;

        public HighPriorityTypeSetWidget(ProductClass product = ProductClass.Futures)
        {
            this.panelMain = new DockPanel()
            {
                LastChildFill = true
            };
            this.gridMain = new Grid();
            this.scrollViewer = new ScrollViewer();
            this.panelBottom = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(0, 0, 30, 20)
            };
            this.btnOK = new OkButton()
            {
                IsDefault = false,
                Content = "确认",
                Width = 50,
                Height = 30,
                Margin = new Thickness(0, 0, 20, 0)
            };
            this.btnCanle = new Button()
            {
                Content = "取消",
                Width = 70,
                Height = 30
            };
            this._product = product;
            // Keeps only varieties of this product class listed on SHFE or INE.
            listDataSource = Jalsavan.Sdk.VarietyManager.VarietyInfos.Values.Where(item => item.ProductClass == product && (item.Market == Exchange_F.SHFE || item.Market == Exchange_F.INE)).ToList();
            // Sized here because InitMainGrid fills the array by index.
            AllCheckArray = new CheckBox[listDataSource.Count()];
            InitMainGrid();
            InitPanel();
            this.btnOK.Click += BtnOK_Click;
            this.btnCanle.Click += BtnCanle_Click;
            this.Content = panelMain;
        }
        /// <summary>
        /// 确认按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            List<string> strList = new List<string>();
            // Collects the Tags of unticked boxes. The inner loop keeps only those equal to a
            // listed Type, so unticked A and B are saved as "A|B". If every box is ticked, an
            // empty string is saved.
            var checkArrays = AllCheckArray.Where(check => check.IsChecked == false).Select(check => check.Tag.ToString()).ToList();
            foreach (var str in checkArrays)
            {
                foreach (var info in listDataSource)
                {
                    if (str == info.Type)
                    {
                        strList.Add(info.Type);
                    }
                }
            }
            var value = String.Join("|", strList);
            Jalsavan.Sdk.AppService.ConfigAccessor.SetTradeSettingProperty(s => s.FirstTypeList, value, _product);
            // Setting DialogResult closes the window that hosts this widget, which must have been
            // shown as a dialog.
            Window.GetWindow(this).DialogResult = true;
        }
        /// <summary>
        /// 取消按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCanle_Click(object sender, RoutedEventArgs e)
        {
            // Closes with the same result as confirm but writes nothing.
            Window.GetWindow(this).DialogResult = true;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void InitPanel()
        {
            this.SetBackgroundKey(BrushKeys.F1);
            this.scrollViewer.Style = Application.Current.Resources["DiyScrollViewer"] as Style;
            this.scrollViewer.Content = this.gridMain;
            // The bottom panel is added first because, with LastChildFill, the last child added
            // (the scroll viewer) takes the remaining space.
            this.panelMain.AddChildFLight(this.panelBottom, Dock.Bottom);
            this.panelMain.AddChildFLight(this.scrollViewer, Dock.Top);
            // Both are docked right; Cancel is added first so it ends up rightmost, with OK to its
            // left.
            this.panelBottom.AddChildFLight(btnCanle, Dock.Right);
            this.panelBottom.AddChildFLight(btnOK, Dock.Right);
        }
        /// <summary>
        /// 初始化品种列表
        /// </summary>
        private void InitMainGrid()
        {
            // One row per four varieties, rounded up: 10 varieties give 3 rows of 30 pixels.
            int rowCheckCount = (int)Math.Ceiling(listDataSource.Count() / 4.0);  // 获取行数
            this.gridMain.AddColumns(new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star));
            for (int i = 0; i < rowCheckCount; i++)
            {
                this.gridMain.AddRows(new GridLength(30, GridUnitType.Pixel));
            }
            for (int i = 0; i < listDataSource.Count; i++)
            {
                // TrimEnd drops any trailing run of 期 and 权 characters for the short label, while
                // the tooltip keeps the full name.
                AllCheckArray[i] = new CheckBox() { Content = listDataSource[i].Name.TrimEnd('期', '权').ToString(), ToolTip = listDataSource[i].Name.ToString(), Tag = listDataSource[i].Type, Margin = new Thickness(30, 10, 0, 0) };
                string firstTypeList = Jalsavan.Sdk.AppService.ConfigAccessor.GetTradeSettingProperty(s => s.FirstTypeList, _product);
                // This is a substring test on the '|'-joined string, so a type that appears
                // anywhere in it, including inside a longer type, is shown unticked.
                if (firstTypeList.Contains(listDataSource[i].Type.ToString()))
                {
                    AllCheckArray[i].IsChecked = false;
                }
                else
                {
                    AllCheckArray[i].IsChecked = true;
                }
            }
            // Places checkboxes row by row and stops at the last one: with 10 varieties, the third
            // row gets two boxes and two empty cells.
            int index = 0;
            for (int row = 0; row < rowCheckCount; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    if (index >= AllCheckArray.Length)
                    {
                        return;
                    }
                    this.gridMain.AddChildFLight(AllCheckArray[index], column, row, 1, 1);
                    index++;
                }
            }
        }
    }
}
