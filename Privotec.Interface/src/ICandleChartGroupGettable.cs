/*
 * Adds a per-chart formula pack lookup and an awaitable request-and-plot run, optionally in
 * replay.
 */
using System.Threading.Tasks;

namespace Privotec.Interface
{
    public interface ICandleChartGroupGettable : IVisibleKlineCountGettable
    {
        IFormulaGettable GetMyLanguagePack(bool isMain);

        Task DoRequestAndPlot(bool isReplay);
    }
}
