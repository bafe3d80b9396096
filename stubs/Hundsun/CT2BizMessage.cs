// Stand-in for hundsun.t2sdk.CT2BizMessage (T2 SDK): one business message, request or answer,
// with its header (function, packet type, system node, issue type, error and return codes) and
// its content and key-info bodies held in unmanaged buffers. The in-memory counter reports its
// errors in the answer rows (error_no, error_info), so the header codes stay 0.
using System;
using System.Runtime.InteropServices;

namespace hundsun.t2sdk
{
    public unsafe class CT2BizMessage : IDisposable
    {
        private IntPtr _content;
        private int _contentLen;
        private IntPtr _keyInfo;
        private int _keyInfoLen;
        private int _function;
        private int _packetType;
        private int _systemNo;
        private int _issueType;
        private readonly int _errorNo = 0;
        private readonly string _errorInfo = string.Empty;
        private readonly int _returnCode = 0;

        public int SetFunction(int function) { _function = function; return 0; }

        public int GetFunction() { return _function; }

        public int SetPacketType(int packetType) { _packetType = packetType; return 0; }

        internal int GetPacketType() { return _packetType; }

        public int SetSystemNo(int systemNo) { _systemNo = systemNo; return 0; }

        internal int GetSystemNo() { return _systemNo; }

        public int SetIssueType(int issueType) { _issueType = issueType; return 0; }

        public int GetIssueType() { return _issueType; }

        public int GetErrorNo() { return _errorNo; }

        public string GetErrorInfo() { return _errorInfo; }

        public int GetReturnCode() { return _returnCode; }

        public int SetContent(void* lpContent, int iLen) { Copy(ref _content, ref _contentLen, lpContent, iLen); return 0; }

        public void* GetContent(int* iLen) { *iLen = _contentLen; return (void*)_content; }

        public int SetKeyInfo(void* lpKeyData, int iLen) { Copy(ref _keyInfo, ref _keyInfoLen, lpKeyData, iLen); return 0; }

        public void* GetKeyInfo(int* iLen) { *iLen = _keyInfoLen; return (void*)_keyInfo; }

        /// <summary>Turns a request into its answer: same header, packet type ANSWER_PACKET.</summary>
        public int ChangeReq2AnsMessage()
        {
            _packetType = CT2tag_def.ANSWER_PACKET;
            return 0;
        }

        internal T2DataSet ReadContent() { return T2DataSet.FromPointer((void*)_content, _contentLen); }

        internal T2DataSet ReadKeyInfo() { return T2DataSet.FromPointer((void*)_keyInfo, _keyInfoLen); }

        internal void SetContent(T2DataSet set) { SetBytes(ref _content, ref _contentLen, set.ToBytes()); }

        internal void SetKeyInfo(T2DataSet set) { SetBytes(ref _keyInfo, ref _keyInfoLen, set.ToBytes()); }

        private static void Copy(ref IntPtr target, ref int targetLen, void* source, int len)
        {
            var bytes = new byte[Math.Max(len, 0)];
            if (source != null && len > 0)
                Marshal.Copy((IntPtr)source, bytes, 0, len);
            SetBytes(ref target, ref targetLen, bytes);
        }

        private static void SetBytes(ref IntPtr target, ref int targetLen, byte[] bytes)
        {
            if (target != IntPtr.Zero)
                Marshal.FreeHGlobal(target);
            target = Marshal.AllocHGlobal(Math.Max(bytes.Length, 1));
            Marshal.Copy(bytes, 0, target, bytes.Length);
            targetLen = bytes.Length;
        }

        public void Dispose()
        {
            if (_content != IntPtr.Zero) Marshal.FreeHGlobal(_content);
            if (_keyInfo != IntPtr.Zero) Marshal.FreeHGlobal(_keyInfo);
            _content = _keyInfo = IntPtr.Zero;
            _contentLen = _keyInfoLen = 0;
        }
    }
}
