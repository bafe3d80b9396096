/*
 * Carries the inputs for opening a position with a stop order: instrument, side, price, volume,
 * loss and profit triggers, point offsets and tracking value.
 */
using Flight.Base;

namespace Flight.BusinessModule;

public class StopOpenArg
{
	public string Symbol { get; set; }
	public OrderSide OrderSide { get; set; }
	public double OpenPrice { get; set; }
	public int OpenVolume { get; set; }

	public StopOrderType StopOrderType { get; set; }
	public double LossTriggerPrice { get; set; }
	public double ProfitTriggerPrice { get; set; }
	public int LossPoint { get; set; }
	public int ProfitPoint { get; set; }
	public double DynamicTrack { get; set; }
}
