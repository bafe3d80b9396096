/*
 * Carries candle-chart zoom and kline-position memory settings, a title rise/fall flag, and an
 * event that supplies diy container info.
 */
using System;

namespace Privotec.Interface
{
    public interface ICandleChartGroupSettable
    {
        ZoomIndexMemoryTypes ZoomIndexMemoryType { get; set; }

        int ZoomIndex { get; set; }

        event GetDiyWidgetDelegate GetDiyInfoAction;

        bool IsEnableKLinePosiMemory { get; set; }

        DateTime FirstKLineDateTime { get; set; }

        int FirstKLineInverseIndex { get; set; }

        bool IsShowTitleRiseFallInfo { get; set; }
    }
}
