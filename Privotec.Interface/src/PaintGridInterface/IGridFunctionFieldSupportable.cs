/*
 * Lets a grid function expose and replace the list of fields it supports.
 */
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface
{
	public interface IGridFunctionFieldSupportable
	{
		List<Field> SupportFieldList { get; set; }
	}
}
