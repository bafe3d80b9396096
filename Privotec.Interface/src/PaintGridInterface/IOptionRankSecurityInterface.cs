/*
 * Describes an option-ranking grid's filters and cached filtered securities, plus calls to set the
 * sort start and announce a filter change.
 */
using Privotec.Core;
using Privotec.UI;

namespace Privotec.Interface.PaintGridInterface
{
    public interface IOptionRankSecurityInterface
	{
		List<Market> FilterMarketList { get; set; }
		List<string> OptionKindType { get; set; }
		bool IsInNightTradeTime { get; set; }
        List<Security> FilterSecuritiesCache { get; }
		void SetSortBegin(int index);
		Func<Security, bool> IsFeedFilterFunc { get; set; }
		void OnFilterChanged();
	}
}
