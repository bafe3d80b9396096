namespace Privotec.BusinessModule.Recovery
{
    /// <summary>
    /// The file name is used under the application's base directory, for reading and writing.
    /// </summary>
    public static class Contract
    {
        public static string FileName { get; } = "Recovery.bin";
    }

    public class DataContract
    {
        /// <summary>
        /// BadValue is a shared instance that marks that no recovery data exists; EncodeToFile
        /// never writes a contract whose IsBad is true.
        /// </summary>
        public static DataContract BadValue { get; } = new DataContract { IsBad = true };

        public string ToPage { get; set; }
        public System.Exception Exception { get; set; }
        public bool IsBad { get; private set; }

        public string CBASPath { get; set; }
        public string Account { get; set; }
        public string SecurityPassword { get; set; }
    }
}
