namespace Tests.Jalsavan
{
    /// <summary>
    /// Why the tests of jobs that go through AppService are skipped for now: its static constructor
    /// registers 017's Flight.Product.StopInteractHelper by name in every process and throws while
    /// that class is not built. They pass once it is (remove the Skip then).
    /// </summary>
    internal static class AppServiceStart
    {
        public const string Waits = "AppService cannot start until 017's StopInteractHelper builds";
    }
}
