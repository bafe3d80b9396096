/*
 * Chart event arguments carrying one auction operation as a free-form string.
 */
using System;

namespace Privotec.Interface.CustomizedArgs
{
    public class AuctionSetArgs : ChartEventArgs
    {
        public String AuctionOperation { get; set; }
    }
}
