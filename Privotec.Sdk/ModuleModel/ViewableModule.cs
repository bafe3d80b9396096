using System.Windows;

namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// A module that shows a screen: a layout widget (CreateWidget) or any UI element
    /// (CreateUIElement, which defaults to the widget).
    /// </summary>
    public abstract class ViewableModule : ModuleBase
    {
        public abstract Widget CreateWidget();

        public virtual UIElement CreateUIElement()
        {
            return CreateWidget();
        }

        public override object CreateObject(object owner)
        {
            return CreateUIElement();
        }
    }
}
