/*
 * Checks the shared ChartFunctionManager instance as tools switch: its static cancel notification
 * fires for the expected tools, and setting CrossTool returns the manager to empty without firing.
 * The handler is removed and the state reset to None in finally, because both the instance and the
 * event outlive this test.
 */
using System.Collections.Generic;
using Drawing.Abstraction.Manager;
using Xunit;
using Name = Drawing.Abstraction.Manager.ChartFunctionManager.ChartFunctionName;

public class ChartFunctionManagerTests
{
    [Fact]
    public void SwitchingToolsNotifiesTheNewToolOnceAndClearingNotifiesNoOne()
    {
        var manager = ChartFunctionManager.GetInstance();
        var cancelled = new List<Name>();
        System.Action<Name> handler = cancelled.Add;
        ChartFunctionManager.InvokeCancelStateNotifyHost += handler;
        try
        {
            manager.CurrentChartFuntion = Name.DrawLineChartFunction;
            manager.CurrentChartFuntion = Name.Drawline;
            manager.CurrentChartFuntion = Name.MeasurementTool;
            // Three switches produce two notifications, and the second one carries Measurement,
            // not MeasurementTool.
            Assert.Equal(new[] { Name.Drawline, Name.Measurement }, cancelled.ToArray());

            // the measurement tool's "cross tool" is the idle state the draw-line tool calls empty
            manager.CurrentChartFuntion = Name.CrossTool;
            Assert.Equal(Name.EmptyChartFunction, manager.CurrentChartFuntion);
            // Setting CrossTool added no notification.
            Assert.Equal(2, cancelled.Count);
        }
        finally
        {
            ChartFunctionManager.InvokeCancelStateNotifyHost -= handler;
            manager.CurrentChartFuntion = Name.None;
        }
    }
}
