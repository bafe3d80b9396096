/*
 * A quote board of seven single-field lines for the linked security: latest, open, high, low,
 * previous close, settlement and position. IsDiyWidget is only stored here.
 */
using Privotec.Core;
using Privotec.Interface;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The brief quote board (WidgetKeys.DiySecurityBriefBoard): the linked security's day values.
    /// </summary>
    public class SecurityBriefBoardWidget : SecurityQuoteBoard, IDiyWidget
    {
        /// <summary>
        /// Each line has one field, so the base grid gets two columns, one for labels and one for
        /// values.
        /// </summary>
        public SecurityBriefBoardWidget()
            : base(Line("最新", QuoteFields.latest),
                Line("开盘", QuoteFields.open),
                Line("最高", QuoteFields.high),
                Line("最低", QuoteFields.low),
                Line("昨收", QuoteFields.prev_close),
                Line("结算", QuoteFields.settlement_price),
                Line("持仓", QuoteFields.position))
        {
        }

        public bool IsDiyWidget { get; set; }
    }
}
