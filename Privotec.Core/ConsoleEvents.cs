namespace Privotec.Core
{
    /// <summary>
    /// Events of the terminal that any part may raise or listen to: the server's code-table
    /// updates (raised by the data centre) and the security the user turned to.
    /// </summary>
    public static class ConsoleEvents
    {
        /// <summary>The code table changed at the server; the text is the update's json.</summary>
        public static event Action<string> CodeUpdatePushEvent;

        public static void InvokeCodeUpdatePushEvent(string data) => CodeUpdatePushEvent?.Invoke(data);

        /// <summary>The user turned to another security.</summary>
        public static event Action<Security> QuoteSecurityChanged;

        public static void InvokeQuoteSecurityChanged(Security security) => QuoteSecurityChanged?.Invoke(security);
    }
}
