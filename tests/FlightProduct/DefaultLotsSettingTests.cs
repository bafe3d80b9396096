using System.Collections.Generic;
using Flight.Base;
using Flight.Sdk;
using Jalsavan.Sdk;
using Tests.Jalsavan;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The default-lots settings page's save (DefaultOrderLotsSettingWidget.OnBtnSaveClick): the
    /// global lots set for the product, the stored per-variety rows dropped, the rows that differ
    /// written back, all through ConfigAccessor; the order boards read them back by variety
    /// (SettingManager.GetLotsByVariety) and the page reloads them (GetAllLots). The accessor is
    /// AppService's, so the test waits with the others of that collection.
    /// </summary>
    [Collection(AppServiceStart.Name)]
    public class DefaultLotsSettingTests
    {
        [Fact]
        public void LotsSavedForAVarietyAreReadBackAndOthersTakeTheGlobalLots()
        {
            var stored = AppService.ConfigAccessor.GetProperty<TradeSettings, List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet);
            int global = AppService.ConfigAccessor.GetTradeSettingProperty(s => s.GlobalPointsLots, ProductClass.Futures);
            try
            {
                AppService.ConfigAccessor.SetTradeSettingProperty(s => s.GlobalPointsLots, 3, ProductClass.Futures);
                SettingManager.Instance.UpdateDefaultLots("rb", "7");
                SettingManager.Instance.ResetLots(ProductClass.Futures);
                SettingManager.Instance.UpdateDefaultLots("cu", "5");
                SettingManager.Instance.UpdateDefaultLots("cu", "6");

                Assert.Equal("6", SettingManager.Instance.GetLotsByVariety("cu", ProductClass.Futures));
                Assert.Equal("3", SettingManager.Instance.GetLotsByVariety("rb", ProductClass.Futures));
                Assert.Equal(new Dictionary<string, string> { { "cu", "6" } }, SettingManager.Instance.GetAllLots());
            }
            finally
            {
                AppService.ConfigAccessor.SetProperty<TradeSettings, List<VarietyPointRecord>>(s => s.Common.DefaultLotsPointSet, stored);
                AppService.ConfigAccessor.SetTradeSettingProperty(s => s.GlobalPointsLots, global, ProductClass.Futures);
            }
        }
    }
}
