using Privotec.Sdk.ModuleModel;

namespace Privotec.BusinessModule
{
    /// <summary>
    /// The block's add-securities list as a module: ModuleHost creates it under WidgetKeys.BlockStockAddSecurities.
    /// </summary>
    public class BlockStockAddSecuritiesModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.BlockStockAddSecurities;

        public override Widget CreateWidget()
        {
            return new BlockStockAddSecuritiesWidget();
        }
    }
}
