using System;

namespace Privotec.Util
{
    /// <summary>
    /// 单例基类: one instance of T per process, made on first use.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(() => new T());

        public static T getInstance()
        {
            return _instance.Value;
        }
    }
}
