using System.Windows;

namespace Privotec.Sdk
{
    /// <summary>
    /// Thicknesses used as margins and paddings.
    /// </summary>
    public static class ThickNessHelper
    {
        public static Thickness zero { get; } = new Thickness(0);
    }
}
