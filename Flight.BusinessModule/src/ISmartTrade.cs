/*
 * Declares one smart-trade algorithm run: its broker account, configuration, algorithm type,
 * status, hedge flag and create, begin and end times, a read-only progress and executability flag,
 * and asynchronous execute, start, stop and end operations, plus a text form of its configuration.
 */
using System;
using System.Threading.Tasks;

namespace Flight.BusinessModule
{
    public interface ISmartTrade
    {
        Flight.Base.BrokerAccount BrokerAccount { get; set; }

        int ID { get; }

        /// <summary>
        /// 配置
        /// </summary>
        BaseSmartTradeConfig BaseSmartTradeConfig { get; set; }

        System.DateTime CreateTime { get; set; }

        System.DateTime BeginTime { get; set; }

        System.DateTime EndTime { get; set; }

        SmartTradeType SmartTradeType { get; set; }

        SmartTradeStrategyStatusType Status { get; set; }

        Flight.Base.HedgeFlag HedgeFlag { get; set; }

        /// <summary>
        /// 进度
        /// </summary>
        double Progress { get; }

        string GetConfigString();

        bool IsCanExecute { get; }

        Task Excute();

        Task Start();
        Task Stop();
        Task End();
    }
}
