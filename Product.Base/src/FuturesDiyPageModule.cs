using Jalsavan.Sdk;
using Privotec.Sdk.ModuleModel;

namespace Product.Base
{
    /// <summary>
    /// The custom layout page as a module: ModuleHost serves it under PageNames.FuturesDiyPage to
    /// the layout windows' MainWidget. The page is made for the window its widget is shown in, when
    /// the widget is first loaded there.
    /// </summary>
    public class FuturesDiyPageModule : ViewableModule
    {
        public override string WidgetKey => PageNames.FuturesDiyPage;

        public override Widget CreateWidget()
        {
            var widget = new Widget();
            widget.Loaded += (sender, e) => widget.Content ??= new FuturesDiyPage(widget.GetOwnerWindow());
            return widget;
        }
    }
}
