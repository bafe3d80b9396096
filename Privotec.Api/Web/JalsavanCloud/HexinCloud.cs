namespace Privotec.Api.Web.JalsavanCloud
{
    /// <summary>
    /// The same Base64 text form as GarvitiaCloud, under the name the watch list uses; what it
    /// encodes GarvitiaCloud.GarviTiaBase64Decode reads back.
    /// </summary>
    public static class HexinCloud
    {
        public static string HeXinBase64Encode(byte[] data)
        {
            return GarvitiaCloud.GarviTiaBase64Encode(data);
        }
    }
}
