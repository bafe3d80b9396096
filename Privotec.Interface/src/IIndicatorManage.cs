/*
 * Describes a component that exposes its main and deputy indicator toggle buttons as lists,
 * together with the security they apply to. It can restore a default set of indicators, or the
 * status of one indicator by id.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Privotec.Core;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;

namespace Privotec.Interface
{
    public interface IIndicatorManage
    {
        List<ToggleButton> AllMainToggleBtnList { get; }
        List<ToggleButton> AllDeputyToggleBtnList { get; }
        Security security { get; }
        void RestoreDefaultIndicators(HashSet<string> candleindicator);
        void RestoreIndicatorStatus(string indicatorId);
    }
}
