using ProtoBuf;
using System.Collections.Generic;

namespace Privotec.Interface.Rpc
{
    /// <summary>
    /// 市场INI配置快照
    /// </summary>
    [ProtoContract]
    public class MarketIniSnapshot
    {
        /// <summary>
        /// db_marketini.ini 的完整文本
        /// </summary>
        [ProtoMember(1)]
        public string MarketIniContent { get; set; }

        /// <summary>
        /// db_decimal_pricescale.ini 中 [Price] 节的 key-value 列表
        /// </summary>
        [ProtoMember(2)]
        public List<IniEntryDto> PriceDecimal { get; set; } = new List<IniEntryDto>();

        /// <summary>
        /// db_decimal_pricescale.ini 中 [Code] 节的 key-value 列表
        /// </summary>
        [ProtoMember(3)]
        public List<IniEntryDto> CodeDecimal { get; set; } = new List<IniEntryDto>();
    }

    /// <summary>
    /// INI 节中的一条 key-value 记录
    /// </summary>
    [ProtoContract]
    public class IniEntryDto
    {
        /// <summary>
        /// Field numbers form the wire contract with peers.
        /// </summary>
        [ProtoMember(1)]
        public string Key { get; set; }

        [ProtoMember(2)]
        public string Value { get; set; }

        /// <summary>
        /// Parameterless constructor kept for protobuf-net deserialisation.
        /// </summary>
        public IniEntryDto()
        {
        }

        public IniEntryDto(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
