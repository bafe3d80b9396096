/*
 * Records one operation type and the set of drawing IDs it touched; adding an ID twice keeps one
 * entry.
 */
using Privotec.DrawLineTool.Graphics;
using Privotec.DrawLineTool.Util;
using System.Collections.Generic;

namespace Privotec.DrawLineTool.Model
{
    // 该类用于保存画线操作，仅保持一种操作
    public class OperationUnit
    {
        public OperationType OperationType { get; set; }

        public HashSet<long> DrawLineIDs { get; set; } = new HashSet<long>();
    }
}
