namespace Privotec.Core
{
    /// <summary>One hit of a security search: the market and code, and the texts to show.</summary>
    public class CodeListItem
    {
        public string market_str { get; set; } = string.Empty;

        public string code { get; set; } = string.Empty;

        public string name { get; set; } = string.Empty;

        /// <summary>The code as shown; the code itself when none is given.</summary>
        public string code_display { get => string.IsNullOrEmpty(_code_display) ? code : _code_display; set => _code_display = value; }

        /// <summary>The market as shown; the market string itself when none is given.</summary>
        public string market_display { get => string.IsNullOrEmpty(_market_display) ? market_str : _market_display; set => _market_display = value; }

        private string _code_display;
        private string _market_display;
    }
}
