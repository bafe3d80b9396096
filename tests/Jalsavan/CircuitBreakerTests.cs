/*
 * Three errors within a second block execution; after the 200 ms pause the breaker reopens and one
 * new error does not block again, while two errors 200 ms apart never block under a 100 ms window.
 */
using Jalsavan.Sdk;
using Xunit;

namespace Tests.Jalsavan
{
    /// <summary>The breaker that stops the code DB download after repeated failures.</summary>
    public class CircuitBreakerTests
    {
        [Fact]
        public void FusesOnErrorsCloseTogetherAndReopensAfterRecovery()
        {
            var breaker = new CircuitBreaker(1000, 3, 200);
            breaker.SetErrorCount();
            breaker.SetErrorCount();
            Assert.True(breaker.IsAllowExecute);

            breaker.SetErrorCount();
            Assert.False(breaker.IsAllowExecute);

            Thread.Sleep(300);
            Assert.True(breaker.IsAllowExecute);
            // The count starts over after recovery, so this single error is far below the limit of
            // three.
            breaker.SetErrorCount();
            Assert.True(breaker.IsAllowExecute);
        }

        [Fact]
        public void ErrorsSpreadWiderThanTheWindowDoNotFuse()
        {
            var breaker = new CircuitBreaker(100, 2, 5000);
            breaker.SetErrorCount();
            Thread.Sleep(200);
            breaker.SetErrorCount();

            Assert.True(breaker.IsAllowExecute);
        }
    }
}
