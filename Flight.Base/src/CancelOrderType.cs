namespace Flight.Base
{
    /// <summary>
    /// The change kind of an order-cancel request (OrderCancelReq.change_order_type): Product.Data's
    /// CondiOrderOp re-prices a nested condition order's relative order with it; 0 stays a plain cancel.
    /// </summary>
    public enum CancelOrderType
    {
        ModifyPrice = 1,
    }
}
