using System.ComponentModel;

namespace Privotec.WelnoLio
{
    /// <summary>
    /// HTTP verbs; the Description text holds the exact upper-case method name.
    /// </summary>
    internal enum Method
    {
        /// <summary>
        /// Get 请求
        /// </summary>
        [Description("GET")]
        GET,

        /// <summary>
        /// Post 请求
        /// </summary>
        [Description("POST")]
        POST,

        /// <summary>
        /// Patch 请求
        /// </summary>
        [Description("PATCH")]
        PATCH,
    }
}
