// Stands in for the native host's DataAdaptor.CFunction: runs a Lua script's function (NLua) and
// names the running module.
using NLua;
using NLua.Exceptions;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace DataAdaptor
{
    public static class CFunction
    {
        /// <summary>
        /// Runs the script at sPath, then its global function sFuncName with sParam; its first
        /// result, as text, goes to sResult. False when the script or the function fails.
        /// </summary>
        public static bool CallLua(string sPath, string sFuncName, string sParam, ref string sResult)
        {
            using (Lua lua = new Lua())
            {
                try
                {
                    lua.DoFile(sPath);
                    LuaFunction function = lua[sFuncName] as LuaFunction;
                    if (function == null)
                    {
                        return false;
                    }
                    object[] results = function.Call(sParam);
                    sResult = results != null && results.Length > 0 ? System.Convert.ToString(results[0]) : "";
                    return true;
                }
                catch (LuaException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// File name of the running program.
        /// </summary>
        public static string GetModuleName()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return Path.GetFileName(entry != null ? entry.Location : Process.GetCurrentProcess().MainModule.FileName);
        }
    }
}
