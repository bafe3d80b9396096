using System.Windows;
using System.Windows.Media;

namespace Privotec.UI
{
    /// <summary>
    /// Theme brushes by key, from the resources of the running application.
    /// </summary>
    public class SourceBrush
    {
        internal static SourceBrush Current { get; } = new SourceBrush();

        /// <summary>
        /// An empty key gives Transparent; an unknown key, or no running application, gives null.
        /// </summary>
        public Brush this[string brushkey]
        {
            get
            {
                if (string.IsNullOrEmpty(brushkey))
                {
                    return System.Windows.Media.Brushes.Transparent;
                }
                return Application.Current?.TryFindResource(brushkey) as Brush;
            }
        }
    }
}
