/*
 * Grid component parameters for going to a quotation page. IsReplaceList defaults to true, and the
 * other flags default to false.
 */
using Privotec.Interface;

namespace Privotec.Interface
{
    public class GoToQuatationPageParam : GridComponentBaseParams
    {
        public bool IsReplaceList { get; set; } = true;

        public bool IsFuturesSmallWindow { get; set; }

        public bool IsInQuotationPage { get; set; }

        public bool IsFuturesMutiplesPage { get; set; }
    }
}
