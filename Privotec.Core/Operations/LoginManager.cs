/*
 * Reads and writes the automatic-login switch stored in a small ini file. GetAutoValue treats a
 * missing file, missing key or unparsable value as false; SetAutoValue replaces the whole file
 * with a single key line.
 */
using System.IO;

namespace Privotec.Core.Operations
{
    /// <summary>
    /// The automatic-login switch of the login box, kept as <c>AutoLogin=true|false</c> in
    /// users\Login.ini beside the program; off until set.
    /// </summary>
    public class LoginManager
    {
        public static readonly LoginManager instance = new LoginManager();

        public string FilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "Login.ini");

        private const string AutoKey = "AutoLogin=";

        public bool GetAutoValue()
        {
            if (!File.Exists(FilePath))
                return false;
            // Only the first line that starts with the key counts, and the match is
            // case-sensitive, so "autologin=true" is ignored.
            string line = File.ReadAllLines(FilePath).FirstOrDefault(l => l.StartsWith(AutoKey, StringComparison.Ordinal));
            return line != null && bool.TryParse(line.Substring(AutoKey.Length), out bool value) && value;
        }

        public void SetAutoValue(bool value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            // Rewrites the whole file, dropping any other lines; bool.ToString gives "True", which
            // is lower-cased to "true".
            File.WriteAllText(FilePath, AutoKey + value.ToString().ToLowerInvariant() + Environment.NewLine);
        }
    }
}
