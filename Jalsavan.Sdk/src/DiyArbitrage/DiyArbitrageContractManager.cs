using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Privotec.Core;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// The user's DIY arbitrage contracts (market UUAM), kept in the account's config
    /// (ArbitrageContractsModel, users/&lt;account&gt;/DiyArbitrage/ArbitrageContracts.json in the data
    /// process). A change of that list is compared with the list last seen and announced: contracts
    /// added or removed (DiyArbitrageListChanged), a contract saved under a new code with its name
    /// kept (DiyArbitrageCodeChanged), and a contract whose legs or trade arguments changed
    /// (DiyArbitrageArgModified).
    /// </summary>
    public static class DiyArbitrageContractManager
    {
        public static event Action<List<Security>> DiyArbitrageListChanged;

        public static event Action<Security, Security> DiyArbitrageCodeChanged;

        public static event Action<Security> DiyArbitrageArgModified;

        /// <summary>
        /// Asked before a contract is changed or deleted: true while a strategy runs on it.
        /// </summary>
        public static event Func<Security, bool> IsStrategyRunning;

        /// <summary>
        /// True while a strategy runs on the contract of the security (asked before it is changed).
        /// </summary>
        public static bool IsRunning(Security security) => IsStrategyRunning?.Invoke(security) == true;

        private static readonly object _lock = new object();
        private static List<ArbitrageContract> _contracts;

        public static Security GetSecurity(DiyLeg leg)
        {
            return new Security(leg.MarketStr, leg.CodeStr);
        }

        public static Task<List<ArbitrageContract>> GetDiyArbitrageContractList()
        {
            return Task.FromResult(GetContracts().ToList());
        }

        public static async Task<List<Security>> GetDiyArbitrageSecurityList()
        {
            return (await GetDiyArbitrageContractList()).Select(r => DiyArbitrageHelper.GetSecurity(r.Code)).ToList();
        }

        public static Task<ArbitrageContract> GetDiyArbitrageContract(Security security)
        {
            return Task.FromResult(TryGetDiyArbitrageContract(security));
        }

        /// <summary>
        /// The contract with the security's code; a contract with no fields (IsBad) when there is none.
        /// </summary>
        public static ArbitrageContract TryGetDiyArbitrageContract(Security security)
        {
            var code = security?.Code.ToString();
            return GetContracts().FirstOrDefault(r => r.Code == code) ?? new ArbitrageContract();
        }

        public static ArbitrageContract TryGetDiyArbitrageInfo(Security security) => TryGetDiyArbitrageContract(security);

        public static uint TryGetDiyArbitrageCodeDecimal(Security security)
        {
            return TryGetDiyArbitrageContract(security).Digits;
        }

        /// <summary>
        /// The contract's expression as shown to the user, one item (leg, operator or ratio) a string.
        /// </summary>
        public static async Task<List<string>> GetInFixShowList(Security security)
        {
            var contract = await GetDiyArbitrageContract(security);
            return new DiyArbitrageParseInfo(contract.Detail).GetInfixShowList();
        }

        private static List<ArbitrageContract> GetContracts()
        {
            lock (_lock)
            {
                if (_contracts == null)
                {
                    _contracts = ReadConfig();
                    AppService.ConfigAccessor?.Subscribe<ArbitrageContractsModel, List<ArbitrageContract>>(m => m.ContractList, OnConfigChanged);
                }
                return _contracts;
            }
        }

        private static List<ArbitrageContract> ReadConfig()
        {
            return (AppService.ConfigAccessor?.Get<ArbitrageContractsModel>()?.ContractList ?? new List<ArbitrageContract>())
                .Where(r => r != null && !r.IsBad()).ToList();
        }

        private static void OnConfigChanged()
        {
            List<ArbitrageContract> oldList;
            var newList = ReadConfig();
            lock (_lock)
            {
                oldList = _contracts ?? new List<ArbitrageContract>();
                _contracts = newList;
            }
            Announce(oldList, newList);
        }

        /// <summary>
        /// Raises the events for the difference between two lists of contracts.
        /// </summary>
        internal static void Announce(List<ArbitrageContract> oldList, List<ArbitrageContract> newList)
        {
            foreach (var contract in newList)
            {
                var old = oldList.FirstOrDefault(r => r.Code == contract.Code);
                if (old == null)
                {
                    var renamed = oldList.FirstOrDefault(r => r.Name == contract.Name && !newList.Any(n => n.Code == r.Code));
                    if (renamed != null)
                    {
                        DiyArbitrageCodeChanged?.Invoke(DiyArbitrageHelper.GetSecurity(renamed.Code), DiyArbitrageHelper.GetSecurity(contract.Code));
                    }
                }
                else if (Privotec.Util.JsonHelper.SerializeObjectByModel(old) != Privotec.Util.JsonHelper.SerializeObjectByModel(contract))
                {
                    DiyArbitrageArgModified?.Invoke(DiyArbitrageHelper.GetSecurity(contract.Code));
                }
            }
            var oldCodes = oldList.Select(r => r.Code).ToList();
            var newCodes = newList.Select(r => r.Code).ToList();
            if (DiyArbitrageHelper.GetIsListChanged(oldCodes, newCodes))
            {
                DiyArbitrageListChanged?.Invoke(newList.Select(r => DiyArbitrageHelper.GetSecurity(r.Code)).ToList());
            }
        }
    }
}
