namespace Product.Base
{
    /// <summary>
    /// Handles one of the layout page's events (FuturesDiyPage.EventNotifyEventHandlerDic).
    /// </summary>
    public delegate void DiyNotifyEventHandler(DiyEventType type, object sender, EventArgs args);
}
