using Privotec.Interface;

namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// A module of a product assembly: ModuleHost finds every concrete subclass in the loaded
    /// product assemblies and creates its object under WidgetKey (chart-group and component agents,
    /// screens). Holds no WPF type, so a module that creates no UI element loads without WPF.
    /// </summary>
    public abstract class ModuleBase : IModule
    {
        public abstract string WidgetKey { get; }

        /// <summary>
        /// Creates the module's object; owner is the window the object is made for, or null.
        /// </summary>
        public abstract object CreateObject(object owner);
    }
}
