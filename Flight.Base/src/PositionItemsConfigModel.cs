/*
 * INI-style models for position item lists; the general and option variants share one section type
 * that holds a single ID string.
 */
namespace Flight.Base
{
    public class PositionItemsSection
    {

        public string PositionItemsID
        {
            get; set;
        }
    }

    public class PositionItemsConfigModel
    {
        public PositionItemsSection PositionItems { get; set; } = new PositionItemsSection();
    }

    public class OptionPositionItemsConfigModel
    {
        public PositionItemsSection PositionItems { get; set; } = new PositionItemsSection();
    }
}
