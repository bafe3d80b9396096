using System.Windows;

namespace Privotec.UI.Controls
{
    /// <summary>
    /// An icon that shows one of two geometries (collapse/expand arrows); SwitchToGeometry shows
    /// the other.
    /// </summary>
    public class PrivotecSwitchIcon : PrivotecIcon
    {
        public PrivotecSwitchIcon(string geometryKey, string switchedGeometryKey) : base(geometryKey)
        {
            SwitchedGeometryKey = switchedGeometryKey;
        }

        public PrivotecSwitchIcon(string geometryKey, string switchedGeometryKey, Thickness margin) : this(geometryKey, switchedGeometryKey)
        {
            Margin = margin;
        }

        /// <summary>
        /// The geometry the icon can switch to.
        /// </summary>
        public string SwitchedGeometryKey { get; }

        public void SwitchToGeometry(string geometryKey)
        {
            SetResourceReference(IconGeometryProperty, geometryKey);
        }
    }
}
