/*
 * Settings for an option grid: latest price, row height, a trade flag, and a call assigning
 * securities their OptionType.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface;

public interface ISecurityOptionInterface
{
    double LatestPrice { get; set; }
    double RowHeight { get; set; }
    bool IsGridSecurityTradeEnable { get; set; }

    /// <summary>
    /// 设置期权类型
    /// </summary>
    void SetSecuritiesType(Dictionary<Security, OptionType> securityTypeDic);
}
