namespace Privotec.Sdk
{
    /// <summary>
    /// The user's settings folder as the program keeps it: the files (relative to the user's folder)
    /// changed this session, to be handed to the settings upload.
    /// </summary>
    public class UsersDirectoryManager
    {
        public static readonly UsersDirectoryManager instance = new UsersDirectoryManager();

        /// <summary>The changed files, each appended by the page that wrote it.</summary>
        public string uploadfiles { get; set; } = string.Empty;
    }
}
