namespace Flight.Sdk
{
    /// <summary>
    /// Usage-event ids of the account menus (CbasCenter.SendCbas takes them as the event id);
    /// distinct values chosen here, as none are known.
    /// </summary>
    public enum Cbas
    {
        AddTradeCenter_AllAccount = 9111,
    }
}
