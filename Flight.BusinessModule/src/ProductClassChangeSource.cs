/*
 * Lists where a product-class change came from; the last four members are aliases sharing
 * UserClick's or UserSelection's value.
 */
namespace Flight.BusinessModule
{
    public enum ProductClassChangeSource
    {
        Unknown,
        UserSelection,
        PositionPanel,
        System,
        UserClick,
        TabSwitch = UserClick,
        MenuForce = UserSelection,
        ContractSearch = UserSelection,
        User = UserSelection, // Flight.Product's query operation widget
    }

}
