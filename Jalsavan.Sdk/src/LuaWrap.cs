using NLua;
using System;
using System.Text;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// One Lua state (NLua) with a script loaded: CallFunction runs one of its global functions.
    /// Text passes in and out as UTF-8.
    /// </summary>
    public class LuaWrap : IDisposable
    {
        private Lua _lua;

        /// <summary>
        /// Loads and runs the script file; a missing file or a script error throws.
        /// </summary>
        public LuaWrap(string path)
        {
            _lua = new Lua();
            _lua.State.Encoding = Encoding.UTF8;
            _lua.DoFile(path);
        }

        /// <summary>
        /// Calls the global function and returns its results; null when the script has no such
        /// function. An error raised by the function throws.
        /// </summary>
        public object[] CallFunction(string name, params object[] args)
        {
            var function = _lua?[name] as LuaFunction;
            return function?.Call(args);
        }

        public void Dispose()
        {
            _lua?.Dispose();
            _lua = null;
        }
    }
}
