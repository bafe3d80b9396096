namespace Flight.Base
{
    /// <summary>
    /// The condition server's order states (condition_status) that Product.Data's CondiOrderOp tests; 5 is
    /// "已撤单" in CondiConvert.GetStatus.
    /// </summary>
    public enum CondiOrderStatus
    {
        CanceledBySysOrUser = 5,
    }
}
