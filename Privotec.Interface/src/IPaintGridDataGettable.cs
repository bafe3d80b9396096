/*
 * Returns cell models for a list of fields, each mapped to its security, or a single cell looked
 * up by security and field.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface
{
    /// <summary>
    /// 表格有数据能力
    /// </summary>
    public interface IPaintGridDataGettable
    {
        Dictionary<IPaintGridCellModel,Security> GetCellModels(List<Field> fieldList);
        IPaintGridCellModel GetCellModelByField(Security sec, Field field);
    }
}
