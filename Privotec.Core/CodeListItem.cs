namespace Privotec.Core
{
    /// <summary>One hit of a security search: the market and code, and the texts to show.</summary>
    public class CodeListItem
    {
        public string market_str { get; set; } = string.Empty;

        public string code { get; set; } = string.Empty;

        public string name { get; set; } = string.Empty;

        /// <summary>The code as shown.</summary>
        public string code_display => code;

        /// <summary>The market as shown.</summary>
        public string market_display => market_str;
    }
}
