namespace Privotec.Core.Protocols
{
    /// <summary>Reads of an INI file parsed by <see cref="PrivotecHelper"/>.</summary>
    public static class IniHelpers
    {
        /// <summary>
        /// The value of <paramref name="keyName"/> in section <paramref name="sectionName"/>, or
        /// <paramref name="default_value"/> when the file, the section or the key is missing.
        /// Names are matched as the dictionary holds them (case sensitive).
        /// </summary>
        public static string GetPrivateProfileString(IniDictionary file_param_dic, string sectionName, string keyName, string default_value)
        {
            if (file_param_dic != null && sectionName != null && keyName != null
                && file_param_dic.TryGetValue(sectionName, out IniSection section) && section != null
                && section.TryGetValue(keyName, out string keyValue))
            {
                return keyValue;
            }

            return default_value;
        }
    }
}
