/*
 * Exposes the kernel32 functions that read and write a value in an INI file by section name, key
 * name and file path.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Flight.Sdk
{
    /// <summary>
    /// GetPrivateProfileString copies at most nSize characters into lpReturnedString, or lpDefault
    /// when the key is missing, and returns the count copied; WritePrivateProfileString returns
    /// nonzero on success.
    /// </summary>
    public static class WindowsApi
    {
        //  INI文件操作API声明
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName,
                                                                      string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        /*保存Ini*/
        [DllImport("kernel32")]
        public static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName,
                                                                     string lpString,
                                                                      string lpFileName);

    }
}
