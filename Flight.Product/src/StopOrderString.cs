namespace Flight.Product
{
    /// <summary>
    /// The stop-order grid's button texts: the names its context menu gives the same operations
    /// (StopOrderOpType's descriptions).
    /// </summary>
    public static class StopOrderString
    {
        public const string PauseBtnText = "暂停";
        public const string StartBtnText = "启动";
        public const string ModifyBtnText = "修改";
        public const string CancelBtnText = "取消";
        public const string DeleteBtnText = "删除";
    }
}
