/*
 * Contract for a grid context-menu entry, told the current selection and block as the menu opens.
 */
using System.Collections.Generic;
using Privotec.Core;

namespace Privotec.Interface.PaintGridInterface;

public interface IPaintGridMenuItem
{
    string HeaderTextKey { get; set; }
    void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block);
}
