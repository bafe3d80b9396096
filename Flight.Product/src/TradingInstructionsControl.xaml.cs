/*
 * Handles the order-instruction bar: three combo boxes pick the open/close direction, the order
 * instruction and the hedge flag. Each property converts between a combo's integer SelectedValue
 * and its enum. The Set…IsEnable and Set…IsVisiable methods change single items at fixed indexes.
 * The selection handlers record usage events, show iconTrade only for the Auto direction, and
 * raise OpenCloseChanged or HedgeFlagChanged.
 */
using Flight.API;
using Flight.BusinessModule;
using Flight.Product.CustomControls;
using Flight.Sdk;
using Privotec.Interface;
using Privotec.Sdk;
using Privotec.UI;
using Privotec.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Flight.Product
{
    public partial class TradingInstructionsControl : Border
    {
        /// <summary>
        /// Raised on every direction selection change, carrying the direction re-read through the
        /// property.
        /// </summary>
        public event Action<MouseOrderDirectionType> OpenCloseChanged;
        /// <summary>
        /// Raised on every hedge selection change that has a selected value, including values no
        /// switch case matches.
        /// </summary>
        public event Action<MouseOrderHedgeFlag> HedgeFlagChanged;
        /// <summary>
        /// The setter stores the enum as an int, so SelectedValue holds numbers and the getter
        /// parses their text: 1 becomes "1", which gives enum value 1. Enum.TryParse also accepts
        /// numeric strings for undefined values, so the Auto fallback applies only to text that is
        /// neither a number nor a member name.
        /// </summary>
        public MouseOrderDirectionType MouseOrderDirectionType
        {
            get
            {
                if (Enum.TryParse(openCloseComboBox.SelectedValue.ToString(), out MouseOrderDirectionType outPut))
                {
                    return outPut;
                }
                return MouseOrderDirectionType.Auto;
            }
            set
            {
                openCloseComboBox.SelectedValue = Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Same int/text round trip as the direction property, falling back to None.
        /// </summary>
        public MouseOrderInstruction MouseOrderInstruction
        {
            get
            {
                if (Enum.TryParse(tradingInstructionsBox.SelectedValue.ToString(), out MouseOrderInstruction outPut))
                {
                    return outPut;
                }
                return MouseOrderInstruction.None;
            }
            set
            {
                tradingInstructionsBox.SelectedValue = Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Same round trip, falling back to Speculation.
        /// </summary>
        public MouseOrderHedgeFlag HedgeFlag
        {
            get
            {
                if (Enum.TryParse(insureCombox.SelectedValue.ToString(), out MouseOrderHedgeFlag outPut))
                {
                    return outPut;
                }
                return MouseOrderHedgeFlag.Speculation;
            }
            set
            {
                insureCombox.SelectedValue = Convert.ToInt32(value);
            }
        }

        public void SetFAkIsEnable(bool isEnable)
        {
            // The item positions in tradingInstructionsBox are fixed. This method changes index 2,
            // SetFokIsEnable index 1 and SetGISIsEnable index 3, so reordering the items in XAML
            // shifts which instruction each one affects.
            ComboBoxItem com = (ComboBoxItem)tradingInstructionsBox.Items[2];
            com.IsEnabled = isEnable;
            if (isEnable)
            {
                // Enabled items get brush key C2, disabled ones C3.
                com.SetForegroundKey(BrushKeys.C2);
            }
            else
            {
                com.SetForegroundKey(BrushKeys.C3);
            }
        }

        public void SetFokIsEnable(bool isEnable)
        {
            ComboBoxItem com = (ComboBoxItem)tradingInstructionsBox.Items[1];
            com.IsEnabled = isEnable;
            if (isEnable)
            {
                com.SetForegroundKey(BrushKeys.C2);
            }
            else
            {
                com.SetForegroundKey(BrushKeys.C3);
            }
        }

        public void SetGISIsEnable(bool isEnable)
        {
            ComboBoxItem com = (ComboBoxItem)tradingInstructionsBox.Items[3];
            com.IsEnabled = isEnable;
            if (isEnable)
            {
                com.SetForegroundKey(BrushKeys.C2);
            }
            else
            {
                com.SetForegroundKey(BrushKeys.C3);
            }
        }

        public void SetInsureControlIsVisiable(bool isIsVisible)
        {
            // Collapses the whole hedge panel, while SetInsureIsVisiable hides only the item at
            // index 1.
            plInsureCombox.Visibility = isIsVisible ? Visibility.Visible: Visibility.Collapsed;
        }

        public void SetInsureIsVisiable(bool isIsVisible)
        {
            ComboBoxItem com = (ComboBoxItem)insureCombox.Items[1];
            com.Visibility = isIsVisible ? Visibility.Visible : Visibility.Collapsed;

        }

        public void SetInsureIsEnable(bool isEnable)
        {
            // Uses the same index 1 item that SetInsureIsVisiable hides.
            ComboBoxItem com = (ComboBoxItem)insureCombox.Items[1];
            com.IsEnabled = isEnable;
            if (isEnable)
            {
                com.SetForegroundKey(BrushKeys.C2);
            }
            else
            {
                com.SetForegroundKey(BrushKeys.C3);
            }
        }
        public void SetAutoIsEnable(bool isEnable)
        {
            // Index 0 of openCloseComboBox.
            ComboBoxItem com = (ComboBoxItem)openCloseComboBox.Items[0];
            com.IsEnabled = isEnable;
            if (isEnable)
            {
                com.SetForegroundKey(BrushKeys.C2);
            }
            else
            {
                com.SetForegroundKey(BrushKeys.C3);
            }
        }
        public TradingInstructionsControl()
        {
            InitializeComponent();
            // The iconTrade visibility is first set on Loaded from the direction selected in XAML.
            Loaded += TradingInstructionsControl_Loaded;
        }

        private void TradingInstructionsControl_Loaded(object sender, RoutedEventArgs e)
        {
            // iconTrade shows only for Auto; the null check guards the named element.
            if (Enum.TryParse(openCloseComboBox.SelectedValue.ToString(), out MouseOrderDirectionType outPut)&& iconTrade!=null)
            {
                iconTrade.Visibility = outPut == MouseOrderDirectionType.Auto ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void TradingInstructionsBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early when nothing is selected; this handler only records usage events and
            // raises no event.
            if (tradingInstructionsBox.SelectedValue == null)
                return;
            // An undefined numeric value still parses but matches no case below.
            if (Enum.TryParse(tradingInstructionsBox.SelectedValue.ToString(), out MouseOrderInstruction outPut))
            {
                switch (outPut)
                {
                    case MouseOrderInstruction.None:
                        break;
                    case MouseOrderInstruction.FOK:
                        CbasCenter.SendCbas(567, (FKeyInput)3, (FMouseInput)4, "旋风下单", "切换FOK");
                        break;
                    case MouseOrderInstruction.FAK:
                        CbasCenter.SendCbas(566, (FKeyInput)3, (FMouseInput)4, "旋风下单", "切换FAK");
                        break;
                    case MouseOrderInstruction.GIS:
                        CbasCenter.SendCbas(568, (FKeyInput)3, (FMouseInput)4, "旋风下单", "切换GIS");
                        break;
                }
            }
        }
        private void OpenCloseComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same Auto-only visibility rule as on load.
            if (Enum.TryParse(openCloseComboBox.SelectedValue.ToString(), out MouseOrderDirectionType outPut) && iconTrade != null)
            {
                iconTrade.Visibility = outPut == MouseOrderDirectionType.Auto ? Visibility.Visible : Visibility.Collapsed;
            }
            OpenCloseChanged?.Invoke(MouseOrderDirectionType);
        }

        private void InsureCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection the handler returns before HedgeFlagChanged is raised.
            if (insureCombox.SelectedValue == null)
                return;
            if (Enum.TryParse(insureCombox.SelectedValue.ToString(), out MouseOrderHedgeFlag outPut))
            {
                switch (outPut)
                {
                    case MouseOrderHedgeFlag.Speculation:
                        CbasCenter.SendCbas(569, (FKeyInput)3, (FMouseInput)4, "旋风下单", "切换投机");
                        break;
                    case MouseOrderHedgeFlag.Hedging:
                        CbasCenter.SendCbas(576, (FKeyInput)3, (FMouseInput)4, "旋风下单", "切换套保");
                        break;
                }
            }
            HedgeFlagChanged?.Invoke(HedgeFlag);
        }
    }
}
