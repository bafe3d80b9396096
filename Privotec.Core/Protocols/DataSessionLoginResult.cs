namespace Privotec.Core.Protocols
{
    /// <summary>The outcome of logging a session in to a quote server.</summary>
    public class DataSessionLoginResult
    {
        public bool IsSuccess { get; set; }

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; } = string.Empty;

        /// <summary>The server's login answer (key=value text), empty on failure.</summary>
        public string Text { get; set; } = string.Empty;
    }
}
