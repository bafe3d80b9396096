/*
 * Enumerates the two tooltip elimination modes, left or right.
 */
using System.Windows;


namespace GalvoLin.Interactions
{
    public enum ToolTipBehavior { LeftEliminate, RightEliminate }
}
