// Stand-in for CefSharp's FrameLoadEndEventArgs: raised when a frame has loaded.
using System;

namespace CefSharp
{
    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            HttpStatusCode = httpStatusCode;
            // Url is read even from an invalid frame here. CefSharp reads it only when
            // frame.IsValid.
            Url = frame.Url;
        }

        public IBrowser Browser { get; }

        public IFrame Frame { get; }

        public string Url { get; }

        public int HttpStatusCode { get; }
    }
}
