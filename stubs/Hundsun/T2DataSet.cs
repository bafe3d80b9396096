// Part of the hundsun.t2sdk stand-in: the packed form of a T2 dataset (columns with a name and a
// type 'S', 'C', 'I', 'F' or 'R', then the rows), which CT2Packer writes and CT2UnPacker reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace hundsun.t2sdk
{
    internal class T2DataSet
    {
        public readonly List<string> Names = new List<string>();
        public readonly List<sbyte> Types = new List<sbyte>();
        public readonly List<object[]> Rows = new List<object[]>();

        public static T2DataSet Of(IDictionary<string, object> row)
        {
            var set = new T2DataSet();
            if (row == null)
                return set;
            foreach (var kv in row)
            {
                set.Names.Add(kv.Key);
                set.Types.Add(TypeOf(kv.Value));
            }
            set.Rows.Add(new List<object>(row.Values).ToArray());
            return set;
        }

        public static T2DataSet Of(IEnumerable<IDictionary<string, object>> rows, params string[] emptyColumns)
        {
            T2DataSet set = null;
            foreach (var row in rows)
            {
                if (set == null)
                {
                    set = Of(row);
                    continue;
                }
                var values = new object[set.Names.Count];
                for (int i = 0; i < values.Length; i++)
                    row.TryGetValue(set.Names[i], out values[i]);
                set.Rows.Add(values);
            }
            if (set == null)
            {
                set = new T2DataSet();
                foreach (var c in emptyColumns)
                {
                    set.Names.Add(c);
                    set.Types.Add((sbyte)'S');
                }
            }
            return set;
        }

        private static sbyte TypeOf(object v)
        {
            if (v is int) return (sbyte)'I';
            if (v is double) return (sbyte)'F';
            if (v is char || v is sbyte) return (sbyte)'C';
            if (v is byte[]) return (sbyte)'R';
            return (sbyte)'S';
        }

        public Dictionary<string, object> Row(int index)
        {
            var d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < Names.Count; i++)
                d[Names[i]] = Rows[index][i];
            return d;
        }

        public byte[] ToBytes()
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms, Encoding.UTF8))
            {
                w.Write(Names.Count);
                for (int i = 0; i < Names.Count; i++)
                {
                    w.Write(Names[i]);
                    w.Write(Types[i]);
                }
                w.Write(Rows.Count);
                foreach (var row in Rows)
                {
                    for (int i = 0; i < Names.Count; i++)
                    {
                        var v = row[i];
                        switch ((char)Types[i])
                        {
                            case 'I': w.Write(Convert.ToInt32(v ?? 0)); break;
                            case 'F': w.Write(Convert.ToDouble(v ?? 0.0)); break;
                            case 'C': w.Write(v is sbyte sb ? sb : (sbyte)Convert.ToChar(v ?? ' ')); break;
                            case 'R':
                                var bytes = v as byte[] ?? new byte[0];
                                w.Write(bytes.Length);
                                w.Write(bytes);
                                break;
                            default: w.Write(v?.ToString() ?? string.Empty); break;
                        }
                    }
                }
                w.Flush();
                return ms.ToArray();
            }
        }

        public static T2DataSet FromBytes(byte[] data)
        {
            var set = new T2DataSet();
            using (var r = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                int cols = r.ReadInt32();
                for (int i = 0; i < cols; i++)
                {
                    set.Names.Add(r.ReadString());
                    set.Types.Add(r.ReadSByte());
                }
                int rows = r.ReadInt32();
                for (int n = 0; n < rows; n++)
                {
                    var row = new object[cols];
                    for (int i = 0; i < cols; i++)
                    {
                        switch ((char)set.Types[i])
                        {
                            case 'I': row[i] = r.ReadInt32(); break;
                            case 'F': row[i] = r.ReadDouble(); break;
                            case 'C': row[i] = r.ReadSByte(); break;
                            case 'R': row[i] = r.ReadBytes(r.ReadInt32()); break;
                            default: row[i] = r.ReadString(); break;
                        }
                    }
                    set.Rows.Add(row);
                }
            }
            return set;
        }

        public static unsafe T2DataSet FromPointer(void* p, int len)
        {
            if (p == null || len <= 0)
                return new T2DataSet();
            var bytes = new byte[len];
            Marshal.Copy((IntPtr)p, bytes, 0, len);
            return FromBytes(bytes);
        }
    }
}
