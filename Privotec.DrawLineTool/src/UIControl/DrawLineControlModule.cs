using System.Windows;
using Privotec.Sdk.ModuleModel;

namespace Privotec.DrawLineTool.UIControl
{
    /// <summary>
    /// The draw-line toolbar as a module: ModuleHost creates it under WidgetKeys.DrawlineControl for
    /// the chart groups' horizontal tool bar.
    /// </summary>
    public class DrawLineControlModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DrawlineControl;

        public override Widget CreateWidget()
        {
            throw new NotSupportedException("The draw-line toolbar is a UI element, not a layout widget.");
        }

        public override UIElement CreateUIElement()
        {
            return new DrawLineControl(true);
        }
    }
}
