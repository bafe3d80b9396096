/*
 * A popup tied to one market, code and period, kept from its constructor. Clicking its text block
 * closes it, passes -1 to PlanManagerVM.SetPlanSelected, and applies plan -1 to the stored market,
 * code and period through DrawlinePlanShareManager. Once opened, it closes itself after three
 * seconds.
 */
using Privotec.DrawLineTool.MVVM;
using System;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// Interaction logic for ChangeLocalPlanTipBox.xaml
    /// </summary>
    public partial class ChangeLocalPlanTipBox : Popup
    {
        private string _market;
        private string _code;
        private string _periodID;

        public ChangeLocalPlanTipBox(string market, string code, string periodID)
        {
            _market = market;
            _code = code;
            _periodID = periodID;
            InitializeComponent();
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsOpen = false;
            PlanManagerVM.GetInstance().SetPlanSelected(-1);
            DrawlinePlanShareManager.GetInstance().ApplyDrawlinePlan(-1, _market, _code, _periodID);
        }

        private async void Popup_OpenedAsync(object sender, EventArgs e)
        {
            await Task.Delay(3000);
            IsOpen = false;
        }
    }
}
