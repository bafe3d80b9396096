using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>
    /// The tests that point the process-wide HttpManager.HttpReplaceConfig at their own web stand-in
    /// run alone, so no other test's override redirects them midway.
    /// </summary>
    [CollectionDefinition("Jalsavan web", DisableParallelization = true)]
    public class WebCollection
    {
    }
}
