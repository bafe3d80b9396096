/*
 * Builds an OK/Cancel dialog that asks the user to confirm reversing a long or short position on a
 * code. The dialog holds an editable volume box prefilled with the given count, and shows any auto
 * stop-loss tips for the account and code in a row below it. InitView runs once from the
 * constructor and keeps the parsed code in _code for the click handler. On confirm, a ticked
 * checkbox turns the back-hand confirmation setting off for that code's product class. Volume
 * reads the edited text back afterwards.
 */
using Flight.BusinessModule;
using System.Linq;
using Privotec.Util;
using Privotec.UI;
using Privotec.UI.Controls;
using System.Windows.Controls;
using System.Windows;
using Privotec.UI.StandardWindows;
using Jalsavan.Sdk;
using Flight.Base;

namespace Flight.Product
{
    public class BackHandWindow : DialogWindow
    {
        private Flight.Product.Controls.FlightNumberTextBoxSpin? inputVolume;
        public int Volume
        {
            // Empty or non-numeric text yields 0, because TryParse writes 0 to its out value on
            // failure. For example, "5" gives 5 and "abc" gives 0. The input box exists once the
            // constructor has run.
            get
            {
                var volume = 0;
                int.TryParse(inputVolume!.Text, out volume);
                return volume;
            }
        }

        private readonly BrokerAccount _account;

        /// <summary>
        /// Kept so that BtnOK_Click can scope the setting to this code's product class.
        /// </summary>
        private Code_F _code;

        public BackHandWindow(BrokerAccount account, string disPlayCode, int count, PosSide posSide) : base(DialogWindowType.OkCancel, null)
        {
            _account = account;
            InitView(disPlayCode, count, posSide);
        }

        private void InitView(string code, int count, PosSide posSide)
        {
            var sp = new StackPanel();
            sp.Orientation = Orientation.Vertical;
            // A resource reference rather than a fixed size, so the font size follows the resource
            // if it changes.
            sp.SetResourceReference(Control.FontSizeProperty, FontKeys.Small);

            //标题
            Title = "反手确认";

            //左边按键
            LeftButtonText = "确认反手";

            //确认框
            CheckBoxVisibility = Visibility.Visible;

            //内容
            string posSideName = posSide == PosSide.Long ? "多头" : "空头";
            // Any side other than Long is worded as a short position.
            CommitTextBlock.Text = $"确定对{code}的{posSideName}持仓,进行反手?";
            CommitTextBlock.SetForegroundKey(BrushKeys.DataUnchanged);
            sp.Children.Add(CommitTextBlock);

            var spV = new StackPanel();
            spV.Orientation = Orientation.Horizontal;

            var labelV = new Label()
            {
                Content = "反手手数",
                Padding = new Thickness(0, 0, 0, 5),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 3, 0, 0),
            };
            spV.Children.Add(labelV);

            // Prefilled with count, so Volume returns the original count if the user does not edit
            // it.
            inputVolume = new Flight.Product.Controls.FlightNumberTextBoxSpin
            {
                IsShowPopup = false,
                Text = count.ToString(),
                Width = 72,
                Height = 22,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0),
            };
            spV.Children.Add(inputVolume);

            sp.Children.Add(spV);

            var c = new Code_F(code);

            this._code = c;

            var tips = StopLossOpenOperate.GetAutoStopTip(_account, c);

            if (tips.Any())
            {
                var dp = new DockPanel();
                dp.Margin = new Thickness(30, 10, 0, 0);
                dp.LastChildFill = false;

                // Tips are docked left to right in a single row. Only the second tip gets a 10px
                // left margin, so with three tips the first and third sit flush against their
                // neighbours.
                for (int i = 0; i < tips.Count; i++)
                {
                    var tip = tips[i];

                    var tb = new TextBlock() { Text = tip };
                    tb.SetForegroundKey(BrushKeys.DataUnchanged);
                    dp.AddChild(tb, Dock.Left);

                    if (i == 1) //第二列加左边距，与第一列隔开一点
                    {
                        tb.Margin = new Thickness(10, 0, 0, 0);
                    }
                }

                sp.Children.Add(dp);
            }

            base.BtnLeft.Click += BtnOK_Click;
        
            var btnCancel = new Button { Content = "取消" };
            btnCancel.Width = 70;
            btnCancel.Height = 24;
            btnCancel.Margin = new Thickness(0, 0, 10, 0);

            base.DiyContentControl.Content = sp;
        }

        /// <summary>
        /// Created by its field initializer, so it already exists when InitView adds it to the
        /// panel.
        /// </summary>
        private TextBlock CommitTextBlock = new TextBlock() { Margin = new Thickness(0, 0, 0, 8), TextWrapping = TextWrapping.WrapWithOverflow };

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox is the base dialog's "don't ask again" box, made visible in InitView.
            if (CkbNoTip.IsChecked.Value)
            {
                // Stores false for BackHandConfirm, scoped to the product class of the code shown.
                AppService.ConfigAccessor.SetTradeSettingProperty<bool>(s => s.BackHandConfirm, false, _code.ProductClass);
            }
        }
    }
}
