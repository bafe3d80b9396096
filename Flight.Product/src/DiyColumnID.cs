namespace Flight.Product
{
    /// <summary>
    /// Column ids of the account columns a query grid adds for the multi-account view (the stop
    /// order grid's, after its own columns 1 to 13 and before 品种, 17).
    /// </summary>
    public enum DiyColumnID
    {
        账户 = 14,
        期商账号 = 15,
        账户编号 = 16,
    }
}
