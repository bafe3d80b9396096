using System.Windows.Controls;
using Privotec.Core.Revision;

namespace Privotec.Interface
{
    /// <summary>
    /// Raises label and average updates for constituent stocks.
    /// </summary>
    public interface IConstituentStock
    {
        event UpdateSecurityLabelHandle UpdateSecurityLabel;

        event UpdateAverageHandle UpdateAvgHandle;
    }
}
