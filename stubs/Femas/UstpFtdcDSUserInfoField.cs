// Stand-in for Femas.UstpFtdcDSUserInfoField (Femas trading API wrapper): the fields the adapter reads and sets.
namespace Femas
{
    public class UstpFtdcDSUserInfoField
    {
        public string AppID { get; set; }
        public string AuthCode { get; set; }
        public int EncryptType { get; set; }
    }
}
