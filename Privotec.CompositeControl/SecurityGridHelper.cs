using Privotec.Interface;
using Privotec.Sdk.ModuleModel;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// Makes quote grids. The grid is the platform's futures security list, made through ModuleHost
    /// as Flight.Product's DIY-arbitrage trade window makes its list; the model goes to the grid interfaces it has.
    /// </summary>
    public static class SecurityGridHelper
    {
        public static Widget CreateSecurityGridByType(SecurityGridModel model)
        {
            var widget = ModuleHost.CreateWidget(WidgetKeys.FutureSecurityList);
            if (widget is ISecurityGrid grid)
            {
                grid.DisplayName = model.GridDisplayName;
                grid.GridBlock = model.ReqBlock;
            }
            if (widget is ISecurityGridViewInterface view)
            {
                view.FrozenColumnCount = model.DefaultFrozenColumnCount;
            }
            if (widget is IPaintGridBusinessConfig config)
            {
                config.CurrentSecurityGridConfig = new PaintGridConfig
                {
                    IsSupportColumnHeaderSetting = model.IsSupportColumnSet,
                    IsSupportAddArbitrageMenuItem = model.IsSupportAddArbitrageMenuItem,
                    IsSupportMarkSortMenuItem = model.IsSupportMarkSortMenuItem,
                };
            }
            return widget;
        }
    }
}
