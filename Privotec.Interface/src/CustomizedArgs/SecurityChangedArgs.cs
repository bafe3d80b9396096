/*
 * Chart event arguments carrying the new security in a public field set by the constructor.
 */
using Privotec.Core;
using Privotec.Interface;

namespace Privotec.Interface.CustomizedArgs
{
    public class SecurityChangedArgs : ChartEventArgs
    {
        public Security NewSecurity;
        public SecurityChangedArgs(Security security)
        {
            NewSecurity = security;
        }
    }
}
