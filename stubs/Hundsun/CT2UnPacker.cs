// Stand-in for hundsun.t2sdk.CT2UnPacker (T2 SDK): reads a packed dataset row by row, by column
// index or by column name.
using System;

namespace hundsun.t2sdk
{
    public unsafe class CT2UnPacker : IDisposable
    {
        private readonly T2DataSet _set;
        private int _row;

        public CT2UnPacker(void* lpBuffer, uint iLen)
        {
            _set = T2DataSet.FromPointer(lpBuffer, (int)iLen);
        }

        public int GetRowCount() { return _set.Rows.Count; }

        public int GetColCount() { return _set.Names.Count; }

        public string GetColName(int column) { return _set.Names[column]; }

        public sbyte GetColType(int column) { return _set.Types[column]; }

        public int IsEOF() { return _row >= _set.Rows.Count ? 1 : 0; }

        public void Next() { _row++; }

        private object Value(int column)
        {
            return column >= 0 && column < _set.Names.Count && _row < _set.Rows.Count ? _set.Rows[_row][column] : null;
        }

        private object Value(string name) { return Value(_set.Names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))); }

        public int GetIntByIndex(int column) { return Convert.ToInt32(Value(column) ?? 0); }

        public double GetDoubleByIndex(int column) { return Convert.ToDouble(Value(column) ?? 0.0); }

        public string GetStrByIndex(int column) { return AsString(Value(column)); }

        public byte[] GetRawByIndexEx(int column) { return Value(column) as byte[]; }

        public string GetStr(string name) { return AsString(Value(name)); }

        public sbyte GetChar(string name)
        {
            var v = Value(name);
            if (v is sbyte sb) return sb;
            var s = AsString(v);
            return s.Length > 0 ? (sbyte)s[0] : (sbyte)0;
        }

        private static string AsString(object v)
        {
            if (v == null) return string.Empty;
            if (v is sbyte sb) return ((char)sb).ToString();
            return v.ToString();
        }

        public void Dispose()
        {
        }
    }
}
