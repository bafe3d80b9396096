namespace Privotec.Core
{
    /// <summary>
    /// Price decimals that differ from a market's default, as market.ini configures them. Keys end
    /// with "_" and the market (its old id, or its market string for new markets).
    /// <see cref="price_decimal"/> gives a market's decimals; <see cref="code_decimal"/> gives, per
    /// market, the decimals of codes starting with each prefix. Both are empty until loaded.
    /// </summary>
    public static class defaults_special_decimal
    {
        public static Dictionary<string, uint> price_decimal { get; } = new Dictionary<string, uint>();

        public static Dictionary<string, Dictionary<string, uint>> code_decimal { get; } = new Dictionary<string, Dictionary<string, uint>>();
    }
}
