namespace Privotec.Core.Auth.V1
{
    /// <summary>
    /// A version-1 passport: its key=value pairs also as a dictionary, the form the operation
    /// server's login takes (OperationWeb.MapToJson).
    /// </summary>
    public class AuthPassportV1 : AuthReply
    {
        public AuthPassportV1(string text, int errorCode, string errorMessage) : base(text, errorCode, errorMessage)
        {
        }

        public Dictionary<string, string> PassportValueDictionary => new Dictionary<string, string>(_values, _values.Comparer);
    }
}
