namespace Privotec.Core.Protocols
{
    /// <summary>How <see cref="PrivotecHelper.ParseIniFile"/> reads a file.</summary>
    public enum ParseIniFlag
    {
        /// <summary>Values as written; a file that cannot be read in full gives no sections.</summary>
        Original,

        /// <summary>Values trimmed; a file that cannot be read in full gives no sections.</summary>
        TrimSpace,

        /// <summary>
        /// Values trimmed, and a file that may be only partly written keeps the sections read
        /// before the failure.
        /// </summary>
        FileNotAllContentExsit,
    }
}
