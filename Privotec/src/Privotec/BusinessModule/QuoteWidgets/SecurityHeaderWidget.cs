using Privotec.Core;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The security header (WidgetKeys.SecurityHeader): the linked security's name, latest price
    /// and rise.
    /// </summary>
    public class SecurityHeaderWidget : SecurityQuoteBoard
    {
        public SecurityHeaderWidget()
            : base(Line(string.Empty, QuoteFields.security_name, QuoteFields.latest, QuoteFields.rise_amount, QuoteFields.rise_percentage))
        {
        }
    }
}
