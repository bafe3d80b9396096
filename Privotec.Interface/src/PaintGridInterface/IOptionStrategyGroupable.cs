/*
 * Lets a grid toggle option-strategy grouping and hold each security's grouped member securities.
 */
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface
{
	public interface IOptionStrategyGroupable
	{
		bool IsOptionStrategyGroupEnable { get; set; }
		Dictionary<Security, List<Security>> SecurityGroupDic { get; set; }
	}
}
