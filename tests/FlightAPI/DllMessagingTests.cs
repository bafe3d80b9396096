/*
 * Tests the message round trip between the host and the trading module through the shared
 * ApiController instance, and the native layout of the copy-data structs. The first test sets the
 * host's reply callback and adds a module listener that answers at once. It then posts the start
 * message 601 and waits for the module's reply to reach the callback. The listener is removed
 * afterwards because the instance is shared with other tests.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Flight.API;
using Flight.Base;
using Xunit;

public class DllMessagingTests
{
    [Fact]
    public void HostStartMessageReachesModuleAndModuleReplyReachesHostCallback()
    {
        // As Product.Data's FutureOrderHelper.StartTradeMain: Init, set the callback, post 601 to the module.
        var api = ApiController.Instance;
        var replied = new ManualResetEventSlim();
        int replyType = 0; string replyMsg = null;
        MsgType seenType = MsgType.None; string seenMsg = null;
        api.Init(new[] { "Code=IF2406", "LoginType=1" });
        api.ReceiveDllMsgAction = (t, m) => { replyType = t; replyMsg = m; replied.Set(); };
        // The trading module listens like Flight.Product's widgets and answers through SendAsync.
        DelegateReceiveGolbal module = (t, m) => { seenType = t; seenMsg = m; api.SendAsync(MsgType.TradeConnected, "ok"); };
        api.OnApiControllerReceiveMsg += module;
        try
        {
            // The captured values are written inside the callbacks, so they are checked only after
            // replied is set.
            api.NotifyReciveDllMsgAsync(601, "Code=IF2406|LoginType=1");
            Assert.True(replied.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal(MsgType.StartTradeMain, seenType);
            Assert.Equal("Code=IF2406|LoginType=1", seenMsg);
            Assert.Equal((int)MsgType.TradeConnected, replyType);
            Assert.Equal("ok", replyMsg);
        }
        finally { api.OnApiControllerReceiveMsg -= module; }
    }

    [Fact]
    public void CopyDataStructsHaveTheNativeLayout()
    {
        // COPYDATASTRUCT as the host reads it: ULONG_PTR dwData, DWORD cbData, PVOID lpData.
        Assert.Equal(IntPtr.Size, (int)Marshal.OffsetOf(typeof(COPYDATASTRUCT_C), "cbData"));
        Assert.Equal(IntPtr.Size, (int)Marshal.OffsetOf(typeof(COPYDATASTRUCT_C_SHARP), "cbData"));
        // On 64-bit this is 8 for dwData, 4 for cbData, 4 of padding and 8 for lpData, which gives
        // 24. On 32-bit it is 4 + 4 + 4 = 12.
        Assert.Equal(3 * IntPtr.Size, Marshal.SizeOf(typeof(COPYDATASTRUCT_C_SHARP)));
    }
}
