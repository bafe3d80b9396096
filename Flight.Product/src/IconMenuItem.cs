/*
 * Builds a menu item from a header, an optional tag and an optional icon. Its look and its icon
 * both come from application resources. The icon geometry goes into the IconMenuItemGeometry
 * dependency property, and the style can draw it from there.
 */
using Privotec.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Flight.Product
{
    public class IconMenuItem : MenuItem
    {
        public Geometry IconMenuItemGeometry
        {
            get { return (Geometry)GetValue(IconMenuItemGeometryProperty); }
            set { SetValue(IconMenuItemGeometryProperty, value); }
        }
        public static readonly DependencyProperty IconMenuItemGeometryProperty = DependencyProperty.Register("IconMenuItemGeometry", typeof(Geometry), typeof(IconMenuItem), new FrameworkPropertyMetadata(null));
        public IconMenuItem(string header, string geometry_key, object tag = null)
        {
            // The shared style is stored under the MenuItem type key in the item's own resources
            // and then referenced dynamically. The item therefore gets it through resource lookup
            // instead of a direct Style assignment.
            Style trans_style = ResourcesManager.Current.TradeResources["IconMenuItemStyle"] as Style;
            Resources.Add(typeof(MenuItem), trans_style);
            this.SetResourceReference(StyleProperty, typeof(MenuItem));

            Header = header;
            // A null or empty key leaves IconMenuItemGeometry at its null default. Otherwise the
            // resource reference keeps the geometry in step if the resource under that key is
            // replaced.
            if (!string.IsNullOrEmpty(geometry_key))
            {
                SetResourceReference(IconMenuItemGeometryProperty, geometry_key);
            }
            Tag = tag;
        }
    }
}
