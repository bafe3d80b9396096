namespace PrivotecControl
{
    /// <summary>
    /// The product this installer sets up.
    /// </summary>
    public class ProductInfo
    {
        public static ProductInfo Current { get; } = new ProductInfo();

        /// <summary>
        /// Name of the shortcut, the uninstall entry and the autostart value.
        /// </summary>
        public string ProductName { get; } = "示例期货通";

        /// <summary>
        /// Default install folder, on the system drive outside Program Files. A folder the user
        /// chooses gets the same sub-path appended.
        /// </summary>
        public string DefaultInstallPath { get; } = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\PrivotecFuturePro";

        /// <summary>
        /// The licence agreement page; empty hides the agreement check on the welcome page.
        /// </summary>
        public string InstallProtocolsUrl { get; } = "https://futures.example/install/agreement.html";

        /// <summary>
        /// Name of the runtime archive (&lt;name&gt;.7z beside install.7z), unpacked into bin.
        /// </summary>
        public string RuntimeFolderName { get; } = "runtime";
    }
}
