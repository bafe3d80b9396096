namespace Privotec.Interface
{
    public class KeyboardConfig
    {
        /// <summary>
        /// The key text (HotKeyDictionaries.KeyBoardTradeDic) that runs this action; empty when none is set.
        /// </summary>
        public string Key { get; set; } = string.Empty;
    }
}
