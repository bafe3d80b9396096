using System.Windows;
using System.Windows.Media;

namespace Privotec.UI
{
    /// <summary>
    /// The colours and brushes of one theme, as a resource dictionary that can be modified and
    /// applied (ResourcesManager.ApplyColorScheme).
    /// </summary>
    public class ColorScheme
    {
        public ColorScheme(string themeName, ResourceDictionary resources)
        {
            ThemeName = themeName;
            Resources = resources;
        }

        public string ThemeName { get; }

        public ResourceDictionary Resources { get; }

        public void ModifyColor(string colorKey, Color color)
        {
            Resources[colorKey] = color;
        }

        public void ModifyBrush(string brushKey, Brush brush)
        {
            Resources[brushKey] = brush;
        }
    }
}
