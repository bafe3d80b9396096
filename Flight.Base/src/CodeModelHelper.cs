namespace Flight.Base
{
    /// <summary>
    /// Lets code that cannot reach the code database look a contract up by symbol: the code-DB
    /// manager of the process sets GetCodeModel; it stays null until then.
    /// </summary>
    public static class CodeModelHelper
    {
        public static Func<string, CodeModel> GetCodeModel { get; set; }
    }
}
