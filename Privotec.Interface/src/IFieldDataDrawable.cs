/*
 * Contract for plotting data for a given list of fields.
 */
using Privotec.Core;

namespace Privotec.Interface
{
	public interface IFieldDataDrawable
	{
		void DoPlotFieldsData(List<Field> fields);
	}
}
