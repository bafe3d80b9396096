namespace Privotec.Core
{
    /// <summary>A security's call-auction samples, as the trend data providers hand them on.</summary>
    public class AuctionReplyData
    {
    }
}
