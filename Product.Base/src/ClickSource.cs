namespace Product.Base
{
    /// <summary>
    /// Where a left-button press on the layout page started a drag: nothing, a container's drag
    /// bar, the container itself, a container's tab, or a tool image of the widget tool window.
    /// </summary>
    public enum ClickSource
    {
        None,
        ContainerDrag,
        ContainerOwn,
        ContainerTabItem,
        ToolImage,
    }
}
