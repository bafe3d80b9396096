/*
 * Process-wide singleton that tracks which chart tool is active, so that starting one tool can
 * cancel the previous one through a static event.
 */
using Drawing.Abstraction.Interface;
using System;

namespace Drawing.Abstraction.Manager
{
    public class ChartFunctionManager
    {
        public static event Action<ChartFunctionName> InvokeCancelStateNotifyHost;

        private static object _objLock = new object();
        private static ChartFunctionManager _instance;

        private ChartFunctionManager()
        {
        }

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the second
        /// check stops two threads from each creating one.
        /// </summary>
        public static ChartFunctionManager GetInstance()
        {
            if (_instance == null)
            {
                lock (_objLock)
                {
                    if (_instance == null)
                    {
                        _instance = new ChartFunctionManager();
                    }
                }
            }

            return _instance;
        }

        private ChartFunctionName _currentChartFunction = ChartFunctionName.None;
        public ChartFunctionName CurrentChartFuntion
        {
            get { return _currentChartFunction; }
            // Raises InvokeCancelStateNotifyHost with the new value only on a real change to
            // something other than None, and before the field is updated, so handlers still read
            // the old tool.
            set
            {
                if (_currentChartFunction != value)
                {
                    if (value != ChartFunctionName.None)
                    {
                        //强制取消上次图表功能
                        InvokeCancelStateNotifyHost?.Invoke(value);
                    }
                    _currentChartFunction = value;
                }
            }
        }

        /// <summary>
        /// EmptyChartFunction and CrossTool both equal None, so switching to either one never
        /// raises the cancel event.
        /// </summary>
        public enum ChartFunctionName
        {
            None,
            BussinessLine,
            Drawline,
            IntervalStatistics,
            Measurement,
            DragYAxis,
            ElementToolTip,
            EmptyChartFunction = None,
            CrossTool = None,
            DrawLine = Drawline,
            DrawLineChartFunction = Drawline,
            MeasurementTool = Measurement
        }
    }
}
