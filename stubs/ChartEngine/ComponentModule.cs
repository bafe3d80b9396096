// Stand-in for the chart engine's component module (the engine is absent): ModuleHost
// registers it under WidgetKeys.RefactoryComponent; its object is the agent that makes a chart's
// functions.
using Privotec.Sdk.ModuleModel;

namespace ChartEngine
{
    public class ComponentModule : ModuleBase
    {
        public override string WidgetKey => WidgetKeys.RefactoryComponent;

        public override object CreateObject(object owner) => new ComponentAgent();
    }
}
