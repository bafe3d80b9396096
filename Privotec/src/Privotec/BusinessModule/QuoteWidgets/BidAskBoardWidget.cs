/*
 * Defines the bid/ask board purely by handing its base ten lines, each a label with a price field
 * and a volume field.
 */
using Privotec.Core;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The bid/ask board (WidgetKeys.DiyBidAskBoard): the linked security's five ask and five bid
    /// prices with their volumes.
    /// </summary>
    public class BidAskBoardWidget : SecurityQuoteBoard
    {
        /// <summary>
        /// The lines go in from the fifth ask down to the first ask, then the first bid to the
        /// fifth bid, so the two best quotes sit next to each other in the sequence.
        /// </summary>
        public BidAskBoardWidget()
            : base(Line("卖五", QuoteFields.ask_price_5, QuoteFields.ask_count_5),
                Line("卖四", QuoteFields.ask_price_4, QuoteFields.ask_count_4),
                Line("卖三", QuoteFields.ask_price_3, QuoteFields.ask_count_3),
                Line("卖二", QuoteFields.ask_price_2, QuoteFields.ask_count_2),
                Line("卖一", QuoteFields.ask_price_1, QuoteFields.ask_count_1),
                Line("买一", QuoteFields.bid_price_1, QuoteFields.bid_count_1),
                Line("买二", QuoteFields.bid_price_2, QuoteFields.bid_count_2),
                Line("买三", QuoteFields.bid_price_3, QuoteFields.bid_count_3),
                Line("买四", QuoteFields.bid_price_4, QuoteFields.bid_count_4),
                Line("买五", QuoteFields.bid_price_5, QuoteFields.bid_count_5))
        {
        }
    }
}
