// Stand-in for hundsun.t2sdk.CT2Packer (T2 SDK): packs a dataset field by field (AddField for
// each column, then the values row after row) into an unmanaged buffer for CT2BizMessage.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace hundsun.t2sdk
{
    public unsafe class CT2Packer : IDisposable
    {
        private readonly T2DataSet _set = new T2DataSet();
        private readonly List<object> _values = new List<object>();
        private IntPtr _buffer;
        private int _length;

        public CT2Packer(int version)
        {
        }

        public void BeginPack()
        {
            _set.Names.Clear();
            _set.Types.Clear();
            _set.Rows.Clear();
            _values.Clear();
        }

        public int AddField(string name, sbyte type, int width, int scale)
        {
            _set.Names.Add(name);
            _set.Types.Add(type);
            return 0;
        }

        public int AddStr(string value) { _values.Add(value ?? string.Empty); return 0; }

        public int AddChar(sbyte value) { _values.Add(value); return 0; }

        public int AddInt(int value) { _values.Add(value); return 0; }

        public int AddDouble(double value) { _values.Add(value); return 0; }

        public int AddRawEx(byte[] value) { _values.Add(value ?? new byte[0]); return 0; }

        public void EndPack()
        {
            int cols = _set.Names.Count;
            for (int i = 0; cols > 0 && i + cols <= _values.Count; i += cols)
                _set.Rows.Add(_values.GetRange(i, cols).ToArray());
            Free();
            var bytes = _set.ToBytes();
            _buffer = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, _buffer, bytes.Length);
            _length = bytes.Length;
        }

        public void* GetPackBuf() { return (void*)_buffer; }

        public int GetPackLen() { return _length; }

        private void Free()
        {
            if (_buffer != IntPtr.Zero)
                Marshal.FreeHGlobal(_buffer);
            _buffer = IntPtr.Zero;
            _length = 0;
        }

        public void Dispose() { Free(); }
    }
}
