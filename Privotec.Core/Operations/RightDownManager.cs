using System.IO;

namespace Privotec.Core.Operations
{
    /// <summary>
    /// The record of a lowering of the user's market rights (users\RightDown.ini beside the
    /// program, <c>AutoLogin=true|false</c>), read and removed after the next login.
    /// </summary>
    public class RightDownManager
    {
        public static RightDownManager Instance { get; } = new RightDownManager();

        public string FilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "RightDown.ini");

        private const string AutoKey = "AutoLogin=";

        /// <summary>The record, or null when the rights were not lowered.</summary>
        public ReduceLevelInfo GetReduceLevel()
        {
            if (!File.Exists(FilePath))
                return null;
            string line = File.ReadAllLines(FilePath).FirstOrDefault(l => l.StartsWith(AutoKey, StringComparison.Ordinal));
            return new ReduceLevelInfo { isAutoLogin = line != null && bool.TryParse(line.Substring(AutoKey.Length), out bool value) && value };
        }

        public void DeleteReduceLevel()
        {
            if (File.Exists(FilePath))
                File.Delete(FilePath);
        }
    }
}
