using System.IO;
using System.Reflection;
using System.Windows;
using Privotec.Util;

namespace Privotec.Sdk.ModuleModel
{
    /// <summary>
    /// Finds the modules of the product assemblies and creates their objects by widget key.
    /// Start loads the assemblies beside the program and registers every concrete ModuleBase
    /// subclass of each assembly that builds on Privotec.Sdk, and of those loaded later.
    /// </summary>
    public static class ModuleHost
    {
        private static readonly Dictionary<string, ModuleBase> Modules = new Dictionary<string, ModuleBase>();
        private static readonly HashSet<string> ScannedAssemblies = new HashSet<string>();
        private static bool _started;

        public static void Start()
        {
            lock (Modules)
            {
                if (!_started)
                {
                    _started = true;
                    AppDomain.CurrentDomain.AssemblyLoad += (sender, args) => Register(args.LoadedAssembly);
                }
            }
            LoadProductAssemblies(AppDomain.CurrentDomain.BaseDirectory);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Register(assembly);
            }
        }

        /// <summary>
        /// The object of the module registered under key, or null when no module has that key.
        /// </summary>
        public static object CreateObject(string key, object owner = null)
        {
            return FindModule(key)?.CreateObject(owner);
        }

        /// <summary>
        /// The layout widget of the module registered under key, marked with that key.
        /// </summary>
        public static Widget CreateWidget(string key, Window owner = null)
        {
            var widget = (FindModule(key) as ViewableModule)?.CreateWidget();
            if (widget != null)
            {
                widget.WidgetKey = key;
            }
            return widget;
        }

        /// <summary>
        /// The UI element of the trade module registered under key (its CreateUIElement).
        /// </summary>
        public static UIElement CreatTradeWidget(string key)
        {
            return (FindModule(key) as ViewableModule)?.CreateUIElement();
        }

        private static ModuleBase FindModule(string key)
        {
            lock (Modules)
            {
                if (key != null && Modules.TryGetValue(key, out var module))
                {
                    return module;
                }
            }
            LogHelper.Quote.LogError($"ModuleHost: no module for widget key '{key}'");
            return null;
        }

        private static void LoadProductAssemblies(string directory)
        {
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            foreach (var file in Directory.GetFiles(directory, "*.dll"))
            {
                if (loaded.Contains(Path.GetFileNameWithoutExtension(file)))
                {
                    continue;
                }
                try
                {
                    Assembly.LoadFrom(file);
                }
                catch (Exception ex) when (ex is BadImageFormatException || ex is FileLoadException || ex is FileNotFoundException)
                {
                    // A native library or an assembly of another runtime: not a product assembly.
                }
            }
        }

        private static void Register(Assembly assembly)
        {
            if (assembly.IsDynamic || !BuildsOnSdk(assembly))
            {
                return;
            }
            lock (Modules)
            {
                if (!ScannedAssemblies.Add(assembly.FullName))
                {
                    return;
                }
            }
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            foreach (var type in types)
            {
                try
                {
                    if (type.IsAbstract || !typeof(ModuleBase).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                    {
                        continue;
                    }
                    var module = (ModuleBase)Activator.CreateInstance(type);
                    lock (Modules)
                    {
                        if (Modules.ContainsKey(module.WidgetKey))
                        {
                            LogHelper.Quote.LogWarn($"ModuleHost: {type.FullName} repeats widget key '{module.WidgetKey}', kept {Modules[module.WidgetKey].GetType().FullName}");
                            continue;
                        }
                        Modules.Add(module.WidgetKey, module);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError($"ModuleHost: module {type.FullName} not loaded: {ex.Message}");
                }
            }
        }

        private static bool BuildsOnSdk(Assembly assembly)
        {
            var sdkName = typeof(ModuleBase).Assembly.GetName().Name;
            return assembly == typeof(ModuleBase).Assembly
                   || assembly.GetReferencedAssemblies().Any(name => name.Name == sdkName);
        }
    }
}
