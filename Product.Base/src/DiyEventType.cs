namespace Product.Base
{
    /// <summary>
    /// The layout page's events that a registered IDiyFunction can follow.
    /// </summary>
    public enum DiyEventType
    {
        OnApplyTemplate,
        TabItemPreviewMouseLeftButtonDown,
        TabItemMouseMove,
        TabItemPreviewMouseLeftButtonUp,
    }
}
