namespace Privotec.Core.Auth.V1
{
    /// <summary>
    /// The passport of a session: what the user may use (the Level-2 quote rights, by exchange)
    /// and until when it is signed (<c>signvalid</c>, yyyyMMddHH).
    /// </summary>
    public class AuthPassport : AuthPassportV1
    {
        public AuthPassport(string text, int errorCode, string errorMessage) : base(text, errorCode, errorMessage)
        {
        }

        public string PassportValueString => OriginalString;

        public bool IsLevel2 => GetValue("level2", "0") == "1";

        public bool IsIndexFutureLevel2 => GetValue("indexfuturelevel2", "0") == "1";

        public bool IsDLFutureLevel2 => GetValue("dlfuturelevel2", "0") == "1";

        public bool IsZZFutureLevel2 => GetValue("zzfuturelevel2", "0") == "1";

        public bool IsGZFutureLevel2 => GetValue("gzfuturelevel2", "0") == "1";
    }
}
