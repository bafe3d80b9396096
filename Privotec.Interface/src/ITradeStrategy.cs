/*
 * A trade strategy with an ID, broker account, strategy type, symbol and mutable State. It raises
 * an event with a StopStrategyMode and a string when it stops.
 */
using System;
using Flight.Base;

namespace Privotec.Interface
{
    public interface ITradeStrategy
    {
        public string ID { get; set; }
        public BrokerAccount BrokerAccount { get; set; }
        public StrategyType StrategyType { get; set; }
        public string Symbol { get; set; }
        public StrategyState State { get; set; }
        public event Action<StopStrategyMode, string> OnStrategyStoped;
        public void Dispose();
    }
}
