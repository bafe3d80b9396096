namespace Product.FuturePro.TipWindow
{
    /// <summary>
    /// The tip of the trade merge mode. The data process makes it once, on the UI thread, after
    /// login (FutureProDataProduct.InitTipAndGuide reads Instance).
    /// </summary>
    public class TradeMergeModeTipManager
    {
        private static readonly Lazy<TradeMergeModeTipManager> _instance = new Lazy<TradeMergeModeTipManager>(() => new TradeMergeModeTipManager());

        public static TradeMergeModeTipManager Instance => _instance.Value;

        private TradeMergeModeTipManager()
        {
        }
    }
}
