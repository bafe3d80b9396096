namespace Privotec.Interface
{
    /// <summary>
    /// One keyboard-order binding: the key text (as the settings record it, e.g. "A", "5") and,
    /// in the derived configs, what the key does.
    /// </summary>
    public class KeyboardConfig
    {
        /// <summary>
        /// The key text (HotKeyDictionaries.KeyBoardTradeDic) that runs this action; empty when none is set.
        /// </summary>
        public string Key { get; set; } = string.Empty;
    }
}
