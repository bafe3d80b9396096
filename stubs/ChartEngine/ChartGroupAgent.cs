// Stand-in for the chart engine's chart-group agent: makes a ChartGroup of the family asked for.
using Privotec.Interface;

namespace ChartEngine
{
    public class ChartGroupAgent : IChartGroupAgent
    {
        public IRefactoryChartGroup MakeChartGroup(ChartFamily chartFamily) => new ChartGroup(chartFamily);
    }
}
