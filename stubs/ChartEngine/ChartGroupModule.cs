// Stand-in for the chart engine's chart-group module (the engine is absent): ModuleHost
// registers it under WidgetKeys.RefactoryChartGroup; its object is the agent that makes the charts.
using Privotec.Sdk.ModuleModel;

namespace ChartEngine
{
    public class ChartGroupModule : ModuleBase
    {
        public override string WidgetKey => WidgetKeys.RefactoryChartGroup;

        public override object CreateObject(object owner) => new ChartGroupAgent();
    }
}
