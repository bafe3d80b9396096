using ProtoBuf;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// Field numbers 1 to 5 are the wire contract; renumbering breaks peers that still use the old
    /// numbers.
    /// </summary>
    [ProtoContract]
    public class AdOperationInfo
    {
        // 内容Id，与业绩预告IDCard保持一致
        [ProtoMember(1)]
        public int Id { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        [ProtoMember(2)]
        public string Content { get; set; }

        /// <summary>
        /// 打开方式[0：不打开 , 1：系统浏览器 , 2：内置浏览器 ,3：http代理浏览器]
        /// </summary>
        [ProtoMember(3)]
        public int OpenType { get; set; }

        /// <summary>
        /// 内容跳转链接
        /// </summary>
        [ProtoMember(4)]
        public string LinkUrl { get; set; }

        /// <summary>
        /// 运营活动图片链接(本地不应该使用httpclient下载图片)
        /// </summary>
        [ProtoMember(5)]
        public string ImageUrl { get; set; }
    }
}
