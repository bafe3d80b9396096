/*
 * Business event codes, each carrying display text that GetDescription reads.
 */
using System.ComponentModel;

namespace Privotec.WelnoLio
{
    public enum BusinessType
    {
        [Description("GMS认证失败")]
        GMSAuthFailed,
        [Description("通行证为空")]
        GMSPasswordIsNull,
    }
}
