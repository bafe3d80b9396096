/*
 * Implementers set frozen column count, sorting and width-change switches, and headers from a
 * field list with a save flag.
 */
using Privotec.Core;
using System.Collections.Generic;

namespace Privotec.Interface.PaintGridInterface
{
    public interface ISecurityGridColumnInterface
    {
        int FrozenColumnCount { get; set; }
        bool ColumnSortable { get; set; }
        bool ColumnWidthChangeable { get; set; }
        void SetGridColumnHeader(List<Privotec.Core.Field> headerFields, bool needSave);
    }

}
