namespace Privotec.Sdk
{
    /// <summary>
    /// One indicator the program holds locally: its name as older settings saved it, its id, and
    /// whether it belongs to the candle charts (else the trend charts).
    /// </summary>
    public class IndicatorInfo
    {
        public IndicatorInfo(string name, string indicatorId, bool isCandle)
        {
            Name = name;
            IndicatorId = indicatorId;
            IsCandle = isCandle;
        }

        public string Name { get; }

        public string IndicatorId { get; }

        public bool IsCandle { get; }
    }
}
