namespace Privotec.Interface.Trade
{
    /// <summary>
    /// A broker's switch for a condition feature in the cloud list (Jalsavan.Sdk.ConditionItem
    /// can_condition and can_stop): 1 on for everyone, 2 on for inner users only, anything else off.
    /// </summary>
    public enum CondiType
    {
        Normal = 1,
        Admin = 2,
    }
}
