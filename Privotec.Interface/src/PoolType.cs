/*
 * Stock pool kinds, with implicit values 0 to 2 in the order declared.
 */
namespace Privotec.Interface
{
    public enum PoolType
    {
        MultitrayStockPool,                    //多头股票池
        AchievementExpectedIncreasel,          //业绩预增策略
        StraegyStockPool,                      //策略股票池
    }
}
