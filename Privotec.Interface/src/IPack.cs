/*
 * Describes one chart pack. It holds its plot area, security and X axis flag, plus the extra quote
 * fields and extra bar count its indicators need. It has steps to request data, build push jobs,
 * cache pushed data, initialise titles and parameters, compute plot data, and map mouse points to
 * values and times.
 */
using Flight.Base;
using Privotec.Core;
using Privotec.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Privotec.Interface
{
    public interface IPack
    {
        IPlotArea PlotAreaData { get; set; }

        Privotec.Core.Security security { get; set; }

        bool XAxisVisiblity { get; set; }

        /// <summary>
        /// 额外的请求字段（期权市场需获取市场所属分组等额外请求）
        /// </summary>
        List<QuoteField> AdditionFieldList { get; }

        /// <summary>
        /// 指标需要获取的额外请求数量（用于计算FMA等指标）
        /// </summary>
        int ExtraRequestCount { get; }

        /// <summary>
        /// 指标是否需要获取更多数据（主指标均设为TRUE, 用画线工具来判定副指标是否需要）
        /// </summary>
        bool IsNeedRequestOtherData { get; }

        Task RequestOtherData(bool isRequestMoreCount);

        Task<List<DataPushJob>> GetIndicatorPushJob();

        /// <summary>
        /// Returns a Task&lt;bool&gt;; isMain marks the pushed response as main-chart data.
        /// </summary>
        Task<bool> CacheIndicatorRealtimePushedData(Privotec.Core.Protocols.DataResponse data_response, bool isMain);

        void TitleInfoControlInit(DateTime date, bool isReplay);

        void ResetTitleControlWidth();

        void PlotParameterInit(bool isPush, bool isReplay);

        void ClearData();

        /// <summary>
        /// Four flags choose whether all data is computed and whether the call comes from chart
        /// linkage, a push or a replay. The security to compute is passed separately.
        /// </summary>
        void CalcPlotData(bool isCalAllData, Privotec.Core.Security calSecurity, bool isFromChartLinkage, bool isPush, bool isReplay);

        List<string> GetYSliderValue(Point p);

        /// <summary>
        /// This method and GetMoveNextPoint map in opposite directions: point to date here, date to
        /// point there.
        /// </summary>
        DateTime GetDateTimeByMouseX(Point p);

        Point GetMoveNextPoint(DateTime date);

        void SetXAxisHeight();

        void UpdateParserHandle(IntPtr parserIntPtr);
    }
}
