using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privotec.Core;
using Privotec.Interface;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The futures security list (WidgetKeys.FutureSecurityList): the securities handed to it
    /// (local_securities, for Blocks.local_securities) or those of its block
    /// (BlockSecurityRequestManager), with the latest prices. A picked row is sent to the owner
    /// (SendProcessMessage).
    /// </summary>
    public class FutureSecurityListWidget : QuoteListWidget, IChangeCodeNotify, IBlockSettable, ILocalSecuritiesSettable
    {
        private Block _block = Blocks.local_securities;
        private ICollection<Security> _localSecurities = new List<Security>();

        public event SendSecurityInfoMessage SendProcessMessage;

        public Block block
        {
            get => _block;
            set
            {
                _block = value ?? Blocks.local_securities;
                Reload();
            }
        }

        public bool IsSortDefaultHeader { get; set; }

        public ICollection<Security> local_securities
        {
            get => _localSecurities;
            set
            {
                OnlySetSecurities(value);
                Reload();
            }
        }

        /// <summary>Takes the securities without showing them yet.</summary>
        public void OnlySetSecurities(ICollection<Security> securities)
        {
            _localSecurities = securities ?? new List<Security>();
        }

        protected override async Task<List<Security>> GetSecurities()
        {
            if (_block.Equals(Blocks.local_securities))
            {
                return _localSecurities.ToList();
            }
            return (await BlockSecurityRequestManager.GetSortSecuritiesByBlockid(_block)).securities;
        }

        protected override void OnPicked(Security security)
        {
            SendProcessMessage?.Invoke(security, new KeyboardElfResultCastArgs { NewSecurity = security, FromType = WhereFromType.IsFromList });
        }
    }
}
