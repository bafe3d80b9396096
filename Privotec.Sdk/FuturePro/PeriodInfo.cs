namespace Privotec.Sdk.FuturePro
{
    /// <summary>
    /// A chart period as saved: its id and name (Privotec.Core.Period's two parts).
    /// </summary>
    public class PeriodInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
