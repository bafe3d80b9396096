/*
 * Raises security label updates and average updates through two events.
 */
using System.Windows.Controls;

namespace Privotec.Interface
{
    public interface IConstituentStock
    {
        event UpdateSecurityLabelHandle UpdateSecurityLabel;

        event UpdateAverageHandle UpdateAvgHandle;
    }
}
