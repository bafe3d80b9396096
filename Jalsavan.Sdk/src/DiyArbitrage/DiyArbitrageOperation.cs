/*
 * Operations on a custom arbitrage contract, each with description text; Edit is a second name for
 * Modify.
 */
using System.ComponentModel;

namespace Jalsavan.Sdk.DiyArbitrage
{
    public enum DiyArbitrageOperation
    {
        [Description("添加自定义套利")]
        Add,
        [Description("编辑自定义套利")]
        Modify,
        [Description("查询自定义套利")]
        Query,
        [Description("删除自定义套利")]
        Delete,
        [Description("编辑自定义套利")] Edit = Modify, // Flight.Product's order control
    }
}
