namespace Jalsavan.Sdk
{
    /// <summary>
    /// The outcome of a check or request with the value it gives: success, a message for the user
    /// when it failed, and the value.
    /// </summary>
    public class ResultModel<T>
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }
    }
}
