/*
 * Holds the quote fields a widget requests and the name of its widget source.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    public interface IQuoteFieldsSettable
    {
        ICollection<QuoteField> Fields { get; set; }
        string WidgetSourceName { get; set; }
    }
}
