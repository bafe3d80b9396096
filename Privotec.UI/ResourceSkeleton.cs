using System.Windows;

namespace Privotec.UI
{
    /// <summary>
    /// The loaded resource tree: ResourceDictionary holds the theme dictionary, whose first merged
    /// dictionary holds the icon geometries.
    /// </summary>
    public class ResourceSkeleton
    {
        public ResourceDictionary ResourceDictionary { get; } = new ResourceDictionary();
    }
}
