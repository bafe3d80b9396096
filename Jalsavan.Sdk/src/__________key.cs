/**
 * 从文件服务器获取到的文件的md5和key
 * **/
namespace Jalsavan.Sdk
{
    /// <summary>
    /// Unlike the list envelopes in the other files, data here holds a single file record.
    /// </summary>
    public class FutureWebFileRsp
    {
        public FutureWebFileInfo data { get; set; }
        public string code { get; set; }
        public string msg { get; set; }
    }

    /// <summary>
    /// The file name, md5 and key are all kept as strings exactly as received.
    /// </summary>
    public class FutureWebFileInfo
    {
        public string file_name { get; set; }
        public string file_md5 { get; set; }
        public string file_key { get; set; }
    }
}
