namespace Privotec.Core
{
    /// <summary>The trend samples of one push, as the mini trend receives them.</summary>
    public class TrendPushDataV2
    {
    }
}
