namespace Privotec.Util
{
    /// <summary>The authentication secret of a broker counter: the app id and the auth code.</summary>
    public class CounterAuthSecret
    {
        public string AppID { get; set; }

        public string AuthCode { get; set; }
    }
}
