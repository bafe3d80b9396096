/*
 * Shows a confirmation panel where the user enters an order price, and checks that price against a
 * floor, a ceiling and the contract's minimum price step. The constructor parses the symbol,
 * stores the limits, builds a six-row grid and wires the two buttons. While the user types,
 * OnPriceValidateRule reports problems through the spin box. On OK, BtnOK_Click rechecks the
 * price, stores SettedPrice and closes the hosting Window with DialogResult true; Cancel closes it
 * with false. Setting DialogResult only works when the host Window was opened with ShowDialog.
 */
using Flight.Base;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Jalsavan.Sdk;
using Flight.BusinessModule;
using Privotec.CompositeControl;
using Privotec.UI;
using Privotec.UI.Controls;

namespace Flight.Product
{
    public class TwoBtnPriceSetWidget : Controls.Widget
    {
        /// <summary>最低限价</summary>
        double _lowlimitprice;
        /// <summary>最高限价</summary>
        readonly double _hightlimitprice = 1000000;
        /// <summary>
        /// Stays Code_F.BadValue when the constructor's symbol check fails, and OnPriceValidateRule
        /// tests IsBad for that case.
        /// </summary>
        Code_F _code = Code_F.BadValue;

        /// <summary>控制字</summary>
        TextBlock tbMessage = new TextBlock() { Margin = new Thickness(20, 0, 0, 0) };
        /// <summary>设定的价格，按确定按钮关闭框体</summary>
        public double SettedPrice;

        /// <summary>
        /// Created in the constructor; BtnOK_Click reads its Text as the candidate price.
        /// </summary>
        FlightDoubleOnlyTextBoxSpin inputPrice;
        private Grid gridMain = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };

        private TextBlock txtTop = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(20, 0, 0, 0) };
        private TextBlock txtMiddle = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(20, 0, 0, 0) };
        private DockPanel panelMain = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(20, 0, 0, 0) };
        private TextBlock txtBottom = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left };
        private DockPanel panelBottom = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Stretch };
        private Button btnOK = new Button() { Width = 80, Height = 30, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 10, 0) };
        private Button btnCancle = new Button() { Margin = new Thickness(0, 0, 10, 0), Width = 80, Height = 30, HorizontalAlignment = HorizontalAlignment.Right };
        /// <summary>
        /// 生成一个设置限价的控件
        /// </summary>
        /// <param name="msg">显示的提示语</param>
        /// <param name="currentprice">当前价格</param>
        /// <param name="lowlimitprice">限价最低值</param>
        /// <param name="hightlimitprice">限价最高值</param>
        /// <param name="symbol">symbol</param>
        /// <param name="tips">提示</param>
        public TwoBtnPriceSetWidget(string msg, double currentprice, double lowlimitprice, double hightlimitprice, string symbol, List<string> tips = null)
        {
            // A bad symbol makes the constructor return before any limits, layout or handlers are
            // set up.
            Code_F code_F = new Code_F(symbol);
            if (code_F.IsBad)
            {
                return;
            }
            _code = code_F;
            _lowlimitprice = lowlimitprice;
            // Only a positive argument replaces the default ceiling; for example, passing 0 leaves
            // the ceiling at 1000000 for both checks.
            if (hightlimitprice > 0)
            {
                _hightlimitprice = hightlimitprice;
            }

            this.SetForegroundKey(BrushKeys.DataUnchanged);
            this.SetBackgroundKey(BrushKeys.F1);

            // Rows are the prompt, the message, the price row, the optional tips (Auto), the
            // 20-pixel error line and the buttons; the star rows split the leftover height
            // 2:2:2:3.
            gridMain.AddRows(new GridLength(2, GridUnitType.Star), new GridLength(2, GridUnitType.Star), new GridLength(2, GridUnitType.Star), GridLength.Auto, new GridLength(20), new GridLength(3, GridUnitType.Star));

            txtTop.Text = "确定要发出委托么？";
            gridMain.AddChild(txtTop, 0, 0);

            txtMiddle.SetBackgroundKey(BrushKeys.F3);
            txtMiddle.Text = msg;
            gridMain.AddChild(txtMiddle, 0, 1);


            txtBottom.Text = "价格：";
            panelMain.AddChild(txtBottom, Dock.Left);
            // A NaN current price leaves the box empty, so the user must type a value. Negative
            // input is allowed only for options contracts.
            inputPrice = new FlightDoubleOnlyTextBoxSpin(symbol, -9.99999999999999e+11, 9.99999999999999e+11, null)
            {
                Text = double.IsNaN(currentprice) ? null : currentprice.ToString(),
                Width = 92,
                Height = 24,
                Margin = new Thickness() { Left = 5, Top = 0, Right = 10, Bottom = 0 },
                SupportNegative = _code.ProductClass == ProductClass.Options//是否支持负数，为期权的时候需要支持负数
            };
            inputPrice.SetValidateRule(OnPriceValidateRule, true);
            panelMain.AddChild(inputPrice, Dock.Left);

            // Tests the raw argument rather than the field, so the range label (for example
            // "10~20") appears only when the caller gave a positive ceiling.
            if (hightlimitprice > 0)
            {
                TextBlock txtprice = new TextBlock();
                txtprice.Text = string.Format("{0}~{1}", lowlimitprice, hightlimitprice);//设置限价范围
                panelMain.AddChild(txtprice, Dock.Left);
            }
            gridMain.AddChild(panelMain, 0, 2);

            //提示
            if (tips != null)
            {
                DockPanel tipsPanel = new DockPanel() { LastChildFill = false, Margin = new Thickness(20, 10, 0, 0) };
                // Tips are docked left in list order, and only the second tip gets a 10-pixel gap
                // from the first.
                for (int i = 0; i < tips.Count; i++)
                {
                    string tip = tips[i];
                    TextBlock txt = new TextBlock() { Text = tip };
                    txt.SetForegroundKey(BrushKeys.DataUnchanged);
                    tipsPanel.AddChild(txt, Dock.Left);
                    if (i == 1)
                    {
                        txt.Margin = new Thickness(10, 0, 0, 0);
                    }
                }

                gridMain.AddChild(tipsPanel, 0, 3);
            }
            tbMessage.SetForegroundKey(BrushKeys.C1);
            // Row 4 holds tbMessage, which BtnOK_Click fills when the contract lookup or the step
            // check fails.
            gridMain.AddChild(tbMessage, 0, 4);

            btnOK.Content = "确定";
            btnCancle.Content = "取消";
            // Both buttons dock right, so Cancel, added first, sits at the far right with OK to
            // its left.
            panelBottom.AddChild(btnCancle, Dock.Right);
            panelBottom.AddChild(btnOK, Dock.Right);

            gridMain.AddChild(panelBottom, 0, 5);
            Content = gridMain;

            this.btnOK.Click += BtnOK_Click;
            this.btnCancle.Click += this.BtnCancle_Click;

        }


        private void BtnCancle_Click(object sender, RoutedEventArgs e)
        {
            Window window = System.Windows.Window.GetWindow(sender as DependencyObject);
            window.DialogResult = false;
            window.Close();
        }
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Unparseable text and prices outside the limits return silently and keep the dialog
            // open; the spin box's validation message is the only feedback in those cases.
            if (inputPrice.Text.ValidAsDouble(out double result))
            {
                if (result < _lowlimitprice)
                {
                    return;
                }
                if (_hightlimitprice > 0)
                {
                    if (result > _hightlimitprice)
                    {
                        return;
                    }
                }

                if (!VarietyManager.VarietyInfos.TryGetValue(_code.GetVarietyCode(), out VarietyInfo varietyInfo))
                {
                    tbMessage.Text = "不支持该合约";
                }
                else if ((decimal)result % (decimal)varietyInfo.PriceStep != 0)
                {
                    tbMessage.Text = "价格输入有误：不符合最小变动价位";
                }
                else
                {
                    // SettedPrice is assigned only on this path, before the window closes, so
                    // callers should read it only after a true DialogResult.
                    SettedPrice = result;
                    Window window = System.Windows.Window.GetWindow(sender as DependencyObject);
                    window.DialogResult = true;
                    window.Close();
                }
            }
        }
        /// <summary>
        /// Returns code -1 with a message for a rejected value, or 0 with "ok" otherwise.
        /// Non-numeric text, a bad symbol and an unknown variety all pass here. The step check runs
        /// before the range checks, so an off-step price shows the step message even when it is
        /// also out of range.
        /// </summary>
        private ResultInfo OnPriceValidateRule(string text)
        {

            if (string.IsNullOrEmpty(text))
            {
                return new ResultInfo(-1, "请输入价格");
            }
            if (double.TryParse(text, out double result))
            {
                if (_code.IsBad) return new ResultInfo(0, "ok");
                if (!VarietyManager.VarietyInfos.TryGetValue(_code.GetVarietyCode(), out var varietyInfo))
                {
                    return new ResultInfo(0, "ok");
                }

                if (!TradeHelper.IsMatchPriceStep(_code, result))
                {
                    return new ResultInfo(-1, $"需是最小变动价位{varietyInfo.PriceStep}的整数倍");
                }

                if (result < _lowlimitprice)
                {
                    return new ResultInfo(-1, $"价格需在指定范围内");
                }
                if (_hightlimitprice > 0)
                {
                    if (result > _hightlimitprice)
                    {
                        return new ResultInfo(-1, $"价格需在指定范围内");
                    }
                }
            }
            return new ResultInfo(0, "ok");
        }
    }
}
