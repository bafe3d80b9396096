namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// The field separators of the messages the trading module and the host chart exchange
    /// (condition and stop lines: "op|id|code|...").
    /// </summary>
    public static class Separator
    {
        public const char VERTICAL = '|';
    }
}
