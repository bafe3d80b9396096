/*
 * Gives indicator drawing Y conversions both ways, X by bar index only, the digit string and the
 * NumericAxis, extending no other interface.
 */
using System.Windows;
using Privotec.Core;
using Privotec.Interface.Axis;

namespace Privotec.Interface.DataProvider
{
    public interface IIndicatorOuterDataProvider
    {
        bool GetMouseYbyYValue(double YValue, out double mouseY);

        double GetYValueByMouseY(double MouseY);

        double GetMouseXByIndex(int index);

        string GetDigit();

        NumericAxis GetYAxis();
    }
}
