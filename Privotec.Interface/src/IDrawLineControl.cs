/*
 * Sets a drawing-line control's owner type and shareability. It also sets the security and period,
 * with the grid it draws into, either as a period change or as a new security.
 */
using Privotec.Core;
using Privotec.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.Interface
{
    public interface IDrawLineControl
    {
        void SetDrawLineControlOwnerType(DrawLineControlOwnerType type);

        void SetPeriod(Security security, int periodID, Grid grid);

        bool Shareable { get; set; }
        void SetNewSecurity(Security security, int periodID, Grid grid);
    }
}
