namespace Jalsavan.Sdk
{
    /// <summary>
    /// 内容加解密
    /// </summary>
    public interface IContentCrypto
    {
        /// <summary>
        /// 加密内容
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        string Encrypt(string content);

        /// <summary>
        /// 解密内容
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        string Decrypt(string content);
    }
}
