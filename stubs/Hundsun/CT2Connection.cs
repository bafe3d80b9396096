// Stand-in for hundsun.t2sdk.CT2Connection (T2 SDK): a connection to the counter named by the
// settings' t2sdk/servers, here the in-memory UfxCounter of that address. Requests are answered
// synchronously (SendBizMsg keeps the answer under the returned handle, RecvBizMsg hands it out);
// pushes arrive through the callback's OnReceivedBizMsg.
using System;
using System.Collections.Concurrent;
using System.IO;

namespace hundsun.t2sdk
{
    public class CT2Connection : IDisposable
    {
        private readonly string _servers;
        private readonly string _licenseFile;
        private readonly ConcurrentDictionary<int, CT2BizMessage> _answers = new ConcurrentDictionary<int, CT2BizMessage>();
        private CT2CallbackInterface _callback;
        private UfxCounter _counter;
        private int _lastHandle;

        public CT2Connection(CT2Configinterface config)
        {
            _servers = config?.GetString("t2sdk", "servers", string.Empty) ?? string.Empty;
            _licenseFile = config?.GetString("t2sdk", "license_file", string.Empty) ?? string.Empty;
        }

        internal CT2CallbackInterface Callback => _callback;

        public int Create2BizMsg(CT2CallbackInterface lpCallback)
        {
            _callback = lpCallback;
            return 0;
        }

        /// <summary>0 when connected; -1 with no server address, -2 without the licence file.</summary>
        public int Connect(uint uiTimeout)
        {
            if (string.IsNullOrWhiteSpace(_servers))
                return -1;
            if (!File.Exists(_licenseFile))
                return -2;
            _counter = UfxCounter.At(_servers);
            _callback?.OnConnect(this);
            _callback?.OnRegister(this);
            return 0;
        }

        /// <summary>0 when closed; otherwise connected, safe-connected and registered (bits 1, 2, 4).</summary>
        public int GetStatus() { return _counter == null ? 0 : 7; }

        public string GetSelfMac() { return "00-00-00-00-00-00"; }

        public string GetRealAddress() { return _counter == null ? string.Empty : _servers; }

        public string GetErrorMsg(int errorNo)
        {
            switch (errorNo)
            {
                case -1: return "未配置服务器地址";
                case -2: return "许可证文件不存在";
                case -3: return "连接已关闭";
                case -4: return "等待应答超时";
                default: return errorNo == 0 ? string.Empty : "错误" + errorNo;
            }
        }

        /// <summary>
        /// Sends a message. In synchronous mode (0) the counter's answer is kept under the returned
        /// handle; in asynchronous mode (1, answers to the counter's heartbeats) nothing is kept.
        /// </summary>
        public int SendBizMsg(CT2BizMessage lpMsg, int nAsy)
        {
            if (_counter == null)
                return -3;
            var answer = UfxQuoteBoard.Handle(_servers, this, lpMsg) ?? _counter.Handle(this, lpMsg);
            if (nAsy != 0 || answer == null)
                return 0;
            var handle = System.Threading.Interlocked.Increment(ref _lastHandle);
            _answers[handle] = answer;
            return handle;
        }

        public int RecvBizMsg(int hSend, out CT2BizMessage lpMsg, int uiTimeout, uint uiFlag)
        {
            if (_answers.TryRemove(hSend, out lpMsg))
                return 0;
            lpMsg = null;
            return _counter == null ? -3 : -4;
        }

        public int Close()
        {
            var counter = _counter;
            _counter = null;
            if (counter != null)
            {
                counter.Detach(this);
                UfxQuoteBoard.Detach(_servers, this);
                _callback?.OnClose(this);
            }
            return 0;
        }

        public void Dispose() { Close(); }
    }
}
