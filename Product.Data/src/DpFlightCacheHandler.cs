/*
 * Keeps two flight states and an open-condition flag in memory and notifies listeners when they
 * are set. Both flight-state setters raise the same FlightStateChanged event, so a handler cannot
 * tell from the event which state changed. The flag setter forwards its value to
 * ConsoleEvent.InvokeNotifyTradeLine.
 */
using System;
using Flight.Base;
using Privotec.Interface.Rpc;

namespace Product.Data
{
    internal class DpFlightCacheHandler : IFlightCacheService
    {
        public FlightState _flightState;
        public FlightState stockOptionFlightState;
        public bool _isOpenCongditionSet;
        public event Action<FlightState> FlightStateChanged;
        public FlightState GetFlightState() => _flightState;
        public bool GetIsOpenCongditionSet() => _isOpenCongditionSet;
        public FlightState GetStockOptionFlightState() => stockOptionFlightState;
        public void SetFlightState(FlightState flightState)
        {
            _flightState = flightState;
            // The field is written before the event fires, so handlers that call GetFlightState
            // see the new value.
            FlightStateChanged?.Invoke(flightState);
        }
        public void SetIsOpenCongditionSet(bool isOpenCongditionSet)
        {
            _isOpenCongditionSet = isOpenCongditionSet;
            Jalsavan.Sdk.AppService.ConsoleEvent.InvokeNotifyTradeLine(_isOpenCongditionSet);
        }
        public void SetStockOptionFlightState(FlightState flightState)
        {
            this.stockOptionFlightState = flightState;
            FlightStateChanged?.Invoke(flightState);
        }
    }
}
