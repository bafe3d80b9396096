/*
 * Applies a market, an option kind, display and extra text, and a selected security
 * asynchronously.
 */
using Privotec.Core;
using System.Threading.Tasks;

namespace Privotec.Interface
{
    public interface IOptionKindMonthSettable
    {
        Task SetOptionKindMonth(string marketName, string optionKindName, string displayText, string extraText, Security selectedSecurity);
    }
}
