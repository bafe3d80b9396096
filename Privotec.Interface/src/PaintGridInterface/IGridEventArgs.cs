/*
 * Declares two grid notification delegate types; the host variant also passes the sending object.
 */
using Privotec.Core;
using Flight.Base;

namespace Privotec.Interface.PaintGridInterface
{
    public delegate void GridNotifyEvent(PaintGridEventType type, DataGridBaseEventArgs e);
    public delegate void GridNotifyHostEvent(PaintGridEventType type, object sender, DataGridBaseEventArgs e);

}
