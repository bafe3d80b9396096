// Stand-in part of the chart engine: the component agent's lists hold Privotec.Interface functions,
// while Privotec.DrawLineTool's draw-line function is a Drawing.Abstraction one. A slot carries that function through
// the lists to the chart group, which hands it its chart and its events; an event handed to the slot
// goes on to the function under the same name.
using Privotec.Core;
using Privotec.Interface;
using Privotec.Interface.DataProvider;
using Chart = Drawing.Abstraction.Interface;

namespace ChartEngine
{
    public class ChartFunctionSlot : IChartFunction
    {
        public ChartFunctionSlot(ComponentType type, Chart.IChartFunction function)
        {
            componentType = type;
            Function = function;
        }

        /// <summary>The function the slot carries.</summary>
        public Chart.IChartFunction Function { get; }

        public ComponentType componentType { get; }

        /// <summary>Not raised: the chart group listens to the function itself.</summary>
        public event ChartNotifyHostEventHandler NotifyHostEvent
        {
            add { }
            remove { }
        }

        public bool IsNeedReverseNotify
        {
            get => Function.IsNeedReverseNotify;
            set => Function.IsNeedReverseNotify = value;
        }

        /// <summary>The function takes the chart group's data (Drawing.Abstraction's), not these.</summary>
        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public List<EventType> NeededEvents { get; set; } = new List<EventType>();

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes) => Function.GetQuotes(isOnlySubQuotes);

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (Enum.TryParse(type.ToString(), out Chart.EventType chartEvent))
            {
                Function.OnNotifyCustomizedEvent(chartEvent, e);
            }
        }

        public void RegistComponent() => Function.RegistComponent();

        public void RemoveComponent() => Function.RemoveComponent();
    }
}
