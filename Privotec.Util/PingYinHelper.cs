namespace Privotec.Util
{
    /// <summary>
    /// The PinYinClass call under the name some callers use.
    /// </summary>
    public static class PingYinHelper
    {
        /// <summary>
        /// 拼音首字母, e.g. "中信" gives "ZX".
        /// </summary>
        public static string GetFirstSpell(string text)
        {
            return PinYin.PinYinClass.GetFirstSpell(text);
        }
    }
}
