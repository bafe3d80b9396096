/*
 * Settings model holding one asset-position item ID section, which starts as an empty section
 * instead of null.
 */
namespace Flight.Base
{
    public class AssetPositionItemsSection
    {

        public string AssetPositionItemsID
        {
            get; set;
        }

    }
    public class AssetPositionItemsConfigModel
    {

        public AssetPositionItemsSection AssetPositionItems { get; set; } = new AssetPositionItemsSection();

    }
}
