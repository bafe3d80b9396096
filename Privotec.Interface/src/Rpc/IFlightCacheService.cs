/*
 * Holds a FlightState with its own change event, a separate stock option FlightState, and a bool
 * flag, each with a get and a set method.
 */
using System;

using Flight.Base;

namespace Privotec.Interface.Rpc
{
    public interface IFlightCacheService
    {
        void SetFlightState(FlightState flightState);

        FlightState GetFlightState();

        bool GetIsOpenCongditionSet();

        void SetIsOpenCongditionSet(bool isOpenCongditionSet);

        /// <summary>
        /// The only event here, so the stock option state has no change notification of its own.
        /// </summary>
        event Action<FlightState> FlightStateChanged;

        void SetStockOptionFlightState(FlightState flightState);
        FlightState GetStockOptionFlightState();
    }

}
