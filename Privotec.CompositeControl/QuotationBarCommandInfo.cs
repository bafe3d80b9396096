using Privotec.Core;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A quotation bar button: its text, the view it switches to and the chart period it shows.
    /// </summary>
    public class QuotationBarCommandInfo
    {
        public QuotationBarCommandInfo(string name, QuotationBarCommand command, Period period)
        {
            this.name = name;
            this.command = command;
            this.period = period;
        }

        public string name { get; }

        public QuotationBarCommand command { get; }

        public Period period { get; }
    }
}
