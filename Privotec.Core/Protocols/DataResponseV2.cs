namespace Privotec.Core.Protocols
{
    /// <summary>
    /// A reply of the version-2 quote protocol: a table of records (security snapshots, or the
    /// time points of one security's series) in the order the server sent them, the total count of
    /// a paged list, and a text body for replies that carry a file (ini, xml, json).
    /// </summary>
    public class DataResponseV2 : DataResponse
    {
        public DataResponseV2()
        {
        }

        public List<DataRecord> Records { get; set; } = new List<DataRecord>();

        /// <summary>The number of records of the whole list when only a page was sent; -1 when unknown.</summary>
        public int TotalCount { get; set; } = -1;

        /// <summary>The text body; empty when the reply carries none.</summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>The info tree, for a reply to the info-tree request; null otherwise.</summary>
        public InfoTree InfoTree { get; set; }

        /// <summary>The security the request was made for, set by the requester.</summary>
        public Security requestSecurity { get; set; } = Security.BadSecurity;

        /// <summary>For a push: the fields that changed, by security.</summary>
        public Dictionary<Security, List<Field>> Changed { get; set; } = new Dictionary<Security, List<Field>>();

        /// <summary>The raw bytes of a reply that carries a binary file (stock names); empty otherwise.</summary>
        public byte[] DecompressedBytes { get; set; } = new byte[0];

        /// <summary>What the request was made for (a market, ...), set by the requester to tell replies apart.</summary>
        public object requestInfo { get; set; }

        public string AsString() => Text ?? string.Empty;

        /// <summary>Drops the content once it has been read, to free it early.</summary>
        public void Reset()
        {
            Records = new List<DataRecord>();
            Changed = new Dictionary<Security, List<Field>>();
            Text = string.Empty;
        }

        /// <summary>
        /// The securities a push changed, with their changed fields. A push that lists no changes
        /// counts every record's fields as changed.
        /// </summary>
        public Dictionary<Security, List<Field>> AsPushChanged()
        {
            if (Changed != null && Changed.Count > 0)
                return Changed;
            var result = new Dictionary<Security, List<Field>>();
            foreach (DataRecord record in Records)
            {
                if (Security.IsNullOrBad(record.Security))
                    continue;
                if (!result.TryGetValue(record.Security, out List<Field> fields))
                    result[record.Security] = fields = new List<Field>();
                fields.AddRange(record.Values.Keys.Where(f => !fields.Contains(f)));
            }
            return result;
        }

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write(TotalCount);
            writer.Write(Text ?? string.Empty);
            writer.Write(DecompressedBytes?.Length ?? 0);
            writer.Write(DecompressedBytes ?? new byte[0]);
            writer.Write(Records.Count);
            foreach (DataRecord record in Records)
            {
                writer.Write(record.Security.Market.ToString());
                writer.Write(record.Security.Code.ToString());
                writer.Write(record.Time.Ticks);
                writer.Write(record.Values.Count);
                foreach (var pair in record.Values)
                {
                    writer.Write(pair.Key.FieldID);
                    WriteValue(writer, pair.Value);
                }
            }
        }

        protected override void ReadBody(BinaryReader reader)
        {
            TotalCount = reader.ReadInt32();
            Text = reader.ReadString();
            DecompressedBytes = reader.ReadBytes(reader.ReadInt32());
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                var record = new DataRecord
                {
                    Security = new Security(reader.ReadString(), reader.ReadString()),
                    Time = new DateTime(reader.ReadInt64()),
                };
                for (int values = reader.ReadInt32(); values > 0; values--)
                {
                    var field = new Field(reader.ReadUInt32(), string.Empty, FieldDataType.Double);
                    switch (reader.ReadByte())
                    {
                        case 1: record.Values[field] = reader.ReadDouble(); break;
                        case 2: record.Values[field] = reader.ReadInt64(); break;
                        case 3: record.Values[field] = reader.ReadString(); break;
                        default: record.Values[field] = null; break;
                    }
                }
                Records.Add(record);
            }
        }

        private static void WriteValue(BinaryWriter writer, object value)
        {
            switch (value is FieldValue fv ? fv.Value : value)
            {
                case null: writer.Write((byte)0); break;
                case string s: writer.Write((byte)3); writer.Write(s); break;
                case long l: writer.Write((byte)2); writer.Write(l); break;
                case int i: writer.Write((byte)2); writer.Write((long)i); break;
                case uint u: writer.Write((byte)2); writer.Write((long)u); break;
                case object o: writer.Write((byte)1); writer.Write(o.ValueAsDouble()); break;
            }
        }
    }
}
