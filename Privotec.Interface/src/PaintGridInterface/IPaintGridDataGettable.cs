/*
 * Returns cell models mapped to their securities for a given field list.
 */
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface
{
	public interface IPaintGridDataGettable
	{
		Dictionary<IPaintGridCellModel, Security> GetCellModels(List<Field> fieldList);
	}
}
