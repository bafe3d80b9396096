namespace Privotec.Api.Web.JalsavanCloud
{
    /// <summary>
    /// The Base64 text form in which file contents and store paths travel to the cloud storage.
    /// </summary>
    public static class GarvitiaCloud
    {
        public static string GarviTiaBase64Encode(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        public static byte[] GarviTiaBase64Decode(string text)
        {
            return Convert.FromBase64String(text);
        }
    }
}
