/*
 * Keeps process-wide state for the measuring tool: one shared instance, the on/off flag, every
 * registered chart function, and the one currently claiming mouse input. Setting
 * MeasureBtnIsChecked switches modes. It sets the active chart function mode, arms or clears the
 * measurement on every registered chart, and syncs the toolbar button for the measure tool.
 */
using Drawing.Abstraction.Manager;
using Privotec.DrawLineTool.Model;
using Privotec.DrawLineTool.Util;
using System.Collections.Generic;

namespace Privotec.DrawLineTool.MeasurementTool
{
    public class MeasureToolManager
    {
        private static MeasureToolManager _measureToolManger = new MeasureToolManager();

        private bool _measureBtnIsChecked = false;
        public bool MeasureBtnIsChecked
        {
            get
            {
                return _measureBtnIsChecked;
            }
            set
            {
                // Setting the same value again returns at once, so repeated cancels from several
                // panes or events do no extra work and send no extra sync.
                if (_measureBtnIsChecked == value)
                {
                    return;
                }

                _measureBtnIsChecked = value;
                if (_measureBtnIsChecked)
                {
                    ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.MeasurementTool;
                    MeasureChartfuntions.ForEach(x => x.StartDrawGraphic());
                    DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.SelectedChanged)
                    { IsChecked = true, SelectedButtonName = DrawlineConfigNames.MeasureTool });
                }
                else
                {
                    // Turning the tool off hands control back to the cross tool mode.
                    ChartFunctionManager.GetInstance().CurrentChartFuntion = ChartFunctionManager.ChartFunctionName.CrossTool;
                    MeasureChartfuntions.ForEach(x => x.RemoveGraphic());
                    DrawlineManager.GetInstance().DrawlineContorlStateSync(new DrawlineControlStateChartEventArgs(null, DrawlineControlStateType.SelectedChanged)
                    { IsChecked = false, SelectedButtonName = DrawlineConfigNames.MeasureTool });
                }
            }
        }
        /// <summary>
        /// Each MeasurementChartFuntion adds itself here in its constructor and removes itself in
        /// RemoveComponent.
        /// </summary>
        public List<MeasurementChartFuntion> MeasureChartfuntions { get; set; } = new List<MeasurementChartFuntion>();
        /// <summary>
        /// This is the pane that last accepted a mouse-down. While it is drawing, the other panes
        /// ignore mouse events.
        /// </summary>
        public MeasurementChartFuntion CurrentFunc;
        private MeasureToolManager() { }
        public static MeasureToolManager GetInstance()
        {
            return _measureToolManger;
        }
    }
}
