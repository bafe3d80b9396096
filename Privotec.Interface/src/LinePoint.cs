using System.Windows;

namespace Privotec.Interface
{
    /// <summary>
    /// One straight segment, from Start to End.
    /// </summary>
    public class LinePoint
    {
        public Point Start { get; set; }

        public Point End { get; set; }
    }
}
