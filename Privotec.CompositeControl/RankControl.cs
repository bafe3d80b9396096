using System.Windows.Controls;

namespace Privotec.CompositeControl
{
    /// <summary>
    /// A ranking list shown in a small popup window beside the point it was asked for.
    /// </summary>
    public class RankControl : UserControl
    {
    }
}
