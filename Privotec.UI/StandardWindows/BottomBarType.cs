namespace Privotec.UI.StandardWindows
{
    /// <summary>
    /// The buttons under a BusinessWindow's content.
    /// </summary>
    public enum BottomBarType
    {
        /// <summary>
        /// 确定 (closes with OK) and 取消 (closes with Close).
        /// </summary>
        ConfirmOrCancel,

        /// <summary>
        /// One button, LeftButtonText, that confirms (closes with Right, as a dialog's primary
        /// right button does).
        /// </summary>
        LeftButton,
    }
}
