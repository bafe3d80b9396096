using System.IO;

namespace Privotec.Sdk
{
    /// <summary>
    /// The user's folder beside the program (users\), made on first use, and the list of its files
    /// changed in this session that are to be uploaded (';'-separated relative paths).
    /// </summary>
    public class UsersDirectoryManager
    {
        public static readonly UsersDirectoryManager instance = new UsersDirectoryManager();

        public string UsersPath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users");

        public string uploadfiles = string.Empty;

        private UsersDirectoryManager()
        {
            Directory.CreateDirectory(UsersPath);
        }
    }
}
