using System.IO;

namespace PrivotecControl
{
    /// <summary>
    /// Windows shortcut (.lnk) files, written through the WScript.Shell COM object.
    /// </summary>
    public static class Shortcut
    {
        /// <summary>
        /// Writes the shortcut linkFilePath to targetPath, started in workingDirectory, with the
        /// description as its tooltip and the first icon of iconPath. True when the file exists
        /// afterwards; a COM failure throws.
        /// </summary>
        public static bool CreateDesktopShortcut(string linkFilePath, string targetPath, string workingDirectory, string description, string iconPath)
        {
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));
            dynamic link = shell.CreateShortcut(linkFilePath);
            link.TargetPath = targetPath;
            link.WorkingDirectory = workingDirectory;
            link.Description = description;
            link.IconLocation = iconPath + ",0";
            link.Save();
            return File.Exists(linkFilePath);
        }
    }
}
