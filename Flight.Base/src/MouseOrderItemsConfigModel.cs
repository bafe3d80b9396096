/*
 * INI-style model with two sections of the same type, each holding one item-ID string and created
 * empty instead of null.
 */
namespace Flight.Base
{
    public class MouseOrderItemsSection
    {

        public string PositionItemsID
        {
            get; set;
        }

    }
    public class MouseOrderItemsConfigModel
    {

        public MouseOrderItemsSection KeyValueSettingItems { get; set; } = new MouseOrderItemsSection();
        public MouseOrderItemsSection MouseOrderSettingItems { get; set; } = new MouseOrderItemsSection();

    }
}
