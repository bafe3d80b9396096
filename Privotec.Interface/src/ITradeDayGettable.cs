/*
 * Maps a given DateTime to the DateTime of its trading day.
 */
using System;

namespace Privotec.Interface
{
    public interface ITradeDayGettable
    {
        DateTime GetTradeDayDateTime(DateTime dateTime);
    }
}
