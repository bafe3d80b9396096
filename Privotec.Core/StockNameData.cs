using Privotec.Core.Protocols;

namespace Privotec.Core
{
    /// <summary>
    /// One security-name table of the quote server, as ini text: one section per market (named
    /// like "name_64_67", the last part naming the market), code=name entries, and a ConfigVer
    /// entry with the table's version.
    /// </summary>
    public class StockNameData
    {
        public StockNameDataTag DataTag { get; set; }

        public StockNameSize DataSize { get; set; }

        public IniDictionary ini_dictionary { get; private set; } = new IniDictionary();

        /// <summary>
        /// The market of each section whose name has at least three parts (split on '_', '[' and
        /// ']'), in section order: the last part as an old market id when numeric, else as a
        /// market string.
        /// </summary>
        public List<Market> Markets { get; } = new List<Market>();

        public static StockNameData ParseFromIniString(string ini)
        {
            var data = new StockNameData { ini_dictionary = PrivotecHelper.ParseIniString(ini, ParseIniFlag.TrimSpace) };
            foreach (string section in data.ini_dictionary.Keys)
            {
                string[] parts = section.Split(new[] { '_', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3)
                    continue;
                string last = parts[parts.Length - 1];
                data.Markets.Add(int.TryParse(last, out int oldId) ? Market.ParseFromOldID(oldId) : Market.Parse(last));
            }
            return data;
        }
    }
}
