/*
 * Checks that Init reads the component map from a Lua config whose GetComponent function returns a
 * JSON object of component name to module file, and that a name missing from that map neither
 * resolves nor can be created.
 */
using System;
using System.IO;
using System.Reflection;
using CSharpAdaptor;
using DataAdaptor;
using Xunit;

public unsafe class ComponentMapTests
{
    [Fact]
    public void InitLoadsComponentMapFromLuaConfig()
    {
        string cfg = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lua");
        File.WriteAllText(cfg, "function GetComponent() return '{\"Echo\":\"Echo.dll\",\"Self\":\"qstudio.exe\"}' end");
        try
        {
            // A fresh adaptor (the private constructor), so the shared Instance is left alone.
            var adaptor = (Adator)Activator.CreateInstance(typeof(Adator), true);
            adaptor.SetComConfigPath(cfg);
            adaptor.Init();
            Assert.Equal("Echo.dll", ModuleOf(adaptor, "Echo"));
            // "qstudio.exe" names the running program.
            Assert.Equal(CFunction.GetModuleName(), ModuleOf(adaptor, "Self"));
            Assert.Null(ModuleOf(adaptor, "Other"));
            Assert.Equal(ComDefine.CORE_CALL_ERR_COMPONENT_NOTFIND, adaptor.Create("Other", "other1", "{}", null));
        }
        finally { File.Delete(cfg); }
    }

    private static string ModuleOf(AdaptorBase adaptor, string comName)
    {
        var args = new object[] { comName, "" };
        // GetModuleInfo is non-public on AdaptorBase, so it is reached by reflection; its module
        // result comes back in args[1], which reflection fills for an out or ref parameter.
        bool found = (bool)typeof(AdaptorBase).GetMethod("GetModuleInfo", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(adaptor, args);
        return found ? (string)args[1] : null;
    }
}
