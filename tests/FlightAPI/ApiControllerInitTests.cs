using System;
using Flight.API;
using Xunit;

public class ApiControllerInitTests
{
    [Fact]
    public void InitReadsParentWndAndSkipsOtherArguments()
    {
        // A fresh controller (the private constructor), so the shared Instance is left alone.
        var api = (ApiController)Activator.CreateInstance(typeof(ApiController), true);
        api.Init(new[] { "Code=IF2406", "NoValue", "ParentWnd=4660" });
        Assert.Equal((IntPtr)4660, (IntPtr)api.ParentIntPtr);
        // Only the first Init with arguments counts.
        api.Init(new[] { "ParentWnd=1" });
        Assert.Equal((IntPtr)4660, (IntPtr)api.ParentIntPtr);
    }

    [Fact]
    public void TheFlightProductTakesTheHostCallbackWithoutABridge()
    {
        // As FutureOrderHelper.StartTradeMain: Init, then the reply callback; Flight makes no bridge.
        var api = (ApiController)Activator.CreateInstance(typeof(ApiController), true);
        api.ProductType = ProductType.Flight;
        api.Init(new[] { "Code=IF2406" });
        api.ReceiveDllMsgAction = (t, m) => { };
        api.NotifyReciveDllMsg(601, "Code=IF2406");
    }
}
