using System;
using System.Collections.Generic;
using System.Linq;
using Flight.TradeCenter.DataCenter;
using Privotec.Core;
using Jalsavan.Sdk;

namespace Product.Data
{
    /// <summary>
    /// 持仓自选股票: the contracts the logged-in trade accounts hold, kept from Flight's position centre,
    /// as the data process hands it on through NewProtocol.PositionStock.
    /// </summary>
    public class PositionStock : IPositionStock
    {
        private HashSet<string> _symbols = new HashSet<string>();

        public event Action PositionChanged;

        public PositionStock()
        {
            DataCenterManger.PositionCenter.PositionUpdatedNotify += (account, positions) => Refresh();
        }

        public bool Contains(Security security)
        {
            return security != null && _symbols.Contains(security.Code);
        }

        /// <summary>
        /// True leaves the list to follow the position centre's notices; false also pulls the
        /// positions now.
        /// </summary>
        public void SetAsynctoSelf(bool value)
        {
            if (!value)
                Refresh();
        }

        private void Refresh()
        {
            _symbols = new HashSet<string>(DataCenterManger.PositionCenter.Get().Where(p => p.Position > 0).Select(p => p.Symbol));
            PositionChanged?.Invoke();
        }
    }
}
