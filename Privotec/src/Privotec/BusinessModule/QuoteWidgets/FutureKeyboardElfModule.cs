using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The futures keyboard elf as a module: ModuleHost creates it under WidgetKeys.FutureKeyboardElf.
    /// </summary>
    public class FutureKeyboardElfModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.FutureKeyboardElf;

        public override Widget CreateWidget()
        {
            return new KeyboardElfWidget();
        }
    }
}
