/*
 * Chart event arguments identifying an indicator pack by id and name for one security.
 */
using Privotec.Core;

namespace Privotec.Interface.CustomizedArgs
{
    public class IndicatorArgs : ChartEventArgs
    {
        public string PackId { get; set; }
        public string PackName { get; set; }
        /// <summary>
        /// The BadSecurity default is always replaced by the constructor's argument.
        /// </summary>
        public Security security { get; set; } = Security.BadSecurity;
        public IndicatorArgs(string packId, string packName, Security security)
        {
            PackId = packId;
            PackName = packName;
            this.security = security;
        }
    }
}
