/*
 * Declares grid callback signatures: paint-grid events with or without the sender, and vertical
 * scroll changes given as a position and a total size.
 */
using Privotec.Core;
using Privotec.UI.Controls;

namespace Privotec.Interface
{
    public delegate void GridNotifyEventHandler(PaintGridEventType type, DataGridBaseEventArgs e);
    public delegate void GridNotifyHostEventHandler(PaintGridEventType type, object sender, DataGridBaseEventArgs e);
    public delegate void GridVScrollChanged(int position, int total_size);
}
