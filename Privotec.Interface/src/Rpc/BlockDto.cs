/*
 * Protobuf contracts for a block and for a block sub-item that may stand for a board or an
 * industry; the sub-item carries its member securities as SecurityDto. The ProtoMember numbers are
 * the wire tags, so they must stay fixed for both sides to agree.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Privotec.Interface.Rpc
{
    [ProtoContract]
    public class BlockDto
    {
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }
    }

    /// <summary>
    /// 板块子条目（可能是板块或行业）
    /// </summary>
    [ProtoContract]
    public class BlockStockSubItemDto
    {
        /// <summary>
        /// 名称
        /// </summary>
        [ProtoMember(1)]
        public string Name { get; set; }
        
        /// <summary>
        /// Id
        /// </summary>
        [ProtoMember(2)]
        public int Id { get; set; }
        
        /// <summary>
        /// 下拉标识
        /// </summary>
        [ProtoMember(3)]
        public string Xn { get; set; }

        /// <summary>
        /// 个股
        /// </summary>
        [ProtoMember(4)]
        public List<SecurityDto> Securities { get; set; } = new List<SecurityDto>();

    }
}
