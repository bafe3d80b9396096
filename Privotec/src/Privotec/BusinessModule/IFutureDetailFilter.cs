/*
 * Lets callers reset the grid's header sort state and set the time-slider date range.
 */
using System;

namespace Privotec.BusinessModule
{
    public interface IFutureDetailFilter
    {
        void ResetDataGridHeaderSortState();
        void SetTimeSliderValue(DateTime startDate, DateTime endDate);
    }
}
