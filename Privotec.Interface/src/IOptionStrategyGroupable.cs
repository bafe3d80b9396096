/*
 * Holds whether option strategy grouping is enabled, and a map from each combined security to the
 * list of its member securities.
 */
using Privotec;
using Privotec.Core;
using System.Collections.Generic;
namespace Privotec.Interface
{
    /// <summary>
    /// 组合标的是否展开
    /// </summary>
    public interface IOptionStrategyGroupable
    {
        bool IsOptionStrategyGroupEnable { get; set; }
        /// <summary>
        /// 需要组合的标的分组字典<组合标的,组合每项标的集合>
        /// </summary>
        Dictionary<Security, List<Security>> SecurityGroupDic { get; set; }
    }
}
